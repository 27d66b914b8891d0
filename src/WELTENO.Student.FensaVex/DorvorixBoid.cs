/*
 * Drives a team robot whose loop projects every scanned robot to the current tick, targets the
 * nearest non-teammate, leads the gun to where a bullet would meet it, and moves by summing
 * weighted steering vectors. Scans enter through OnScannedRobot into two-scan buffers per name.
 * Each scan also re-projects all robots and points the radar at the robot seen longest ago. A
 * three-state mode picks the weights for both movement and firing eagerness. MoveGun must run
 * before FireIfReady, because aiming sets EstimatedDeltaT, which the hit estimate reads; firing
 * sets LastFiredTime, which the mode switch reads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Robocode;
using Robocode.Util;

namespace WELTENO.Student
{
    public class DorvorixBoid : TeamRobot
    {

        /// <summary>
        /// Movement and firing mode; TransitionState moves between these once per loop pass.
        /// </summary>
        enum State
        {
            HealthyState,
            WoundedState,
            LonelyState,
        }

        /// <summary>
        /// One weight set per mode: the first five scale the steering vectors in BoidMove, and
        /// TriggerHappyFactor multiplies the weighted hit chance in ShouldFire.
        /// </summary>
        class StateVals
        {
            public double SeperationFactor;
            public double MomentumFactor;
            public double PerpendicularFactor;
            public double RandomFactor;
            public double AggressiveFactor;
            public double TriggerHappyFactor;
        }

        /// <summary>
        /// Fixed-capacity buffer that drops its oldest item once full; enumeration follows
        /// insertion order, oldest first, so callers wanting the newest item sort by ScanTime
        /// instead.
        /// </summary>
        class SlidingBuffer<T> : IEnumerable<T>
        {
            private readonly Queue<T> _queue;
            private readonly int _maxCount;

            public SlidingBuffer(int maxCount)
            {
                _maxCount = maxCount;
                _queue = new Queue<T>(maxCount);
            }

            public void Add(T item)
            {
                // Dequeuing before enqueuing keeps the count at most _maxCount; with capacity 2,
                // adding a third scan discards the first.
                if (_queue.Count == _maxCount) _queue.Dequeue();
                _queue.Enqueue(item);
            }

            public IEnumerator<T> GetEnumerator()
            {
                return _queue.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// A mutable reference type, so instances passed to AdvanceEst are changed in place.
        /// </summary>
        class Vector2
        {
            public double X;
            public double Y;
        }

        /// <summary>
        /// One sighting in absolute battlefield coordinates and radians, stamped with the tick it
        /// was taken.
        /// </summary>
        class RobotScan
        {
            public Vector2 Pos;
            public double Heading;
            public double Velocity;
            public double Energy;
            public long ScanTime;
        }

        /// <summary>
        /// Baseline weights: no pull toward the target and moderate separation.
        /// </summary>
        StateVals HealthyState = new StateVals()
        {
            SeperationFactor = 0.7,
            MomentumFactor = 1.5,
            PerpendicularFactor = 1,
            RandomFactor = 1,
            AggressiveFactor = 0,
            TriggerHappyFactor = 1,
        };
        /// <summary>
        /// Favours spreading out and keeping momentum, pushes away from the target through the
        /// negative aggressive factor, and fires reluctantly.
        /// </summary>
        StateVals WoundedState = new StateVals()
        {
            SeperationFactor = 2.5,
            MomentumFactor = 3,
            PerpendicularFactor = 1,
            RandomFactor = 1.5,
            AggressiveFactor = -1,
            TriggerHappyFactor = 0.1,
        };
        /// <summary>
        /// Closes in on the target, wanders more and fires eagerly.
        /// </summary>
        StateVals LonelyState = new StateVals()
        {
            SeperationFactor = 0.5,
            MomentumFactor = 1,
            PerpendicularFactor = 1.5,
            RandomFactor = 2,
            AggressiveFactor = 3,
            TriggerHappyFactor = 2.5,
        };
        /// <summary>
        /// Null until the first TransitionState call, which Run makes before any read of it.
        /// </summary>
        StateVals CurrentStateVals;

        State CurrentState = State.HealthyState;
        /// <summary>
        /// Two scans are enough to derive a turn rate from consecutive headings.
        /// </summary>
        const int SCAN_BUFFER_SIZE = 2;
        /// <summary>
        /// Keyed by robot name and including teammates; OnRobotDeath removes dead robots.
        /// </summary>
        Dictionary<string, SlidingBuffer<RobotScan>> RobotScans = new Dictionary<string, SlidingBuffer<RobotScan>>();
        /// <summary>
        /// Rebuilt from RobotScans as a fresh dictionary on each update, so right after an update
        /// its keys match those in RobotScans.
        /// </summary>
        Dictionary<string, Vector2> ProjectedPositions = new Dictionary<string, Vector2>();

        /// <summary>
        /// Spin direction of the radar; SetOldestScanRadar turns it toward the chosen robot.
        /// </summary>
        bool RadarTurnRight = true;
        string RadarTargetingBot;
        string TargetBot;
        /// <summary>
        /// Ticks until a bullet reaches the target, computed in GetProjectedPosAtBulletHit and read
        /// by HitProbability.
        /// </summary>
        long EstimatedDeltaT;
        /// <summary>
        /// Tick of the last shot; TransitionState uses its age to enter and leave the lonely mode.
        /// </summary>
        long LastFiredTime = 0;

        #region Helper functions and classes
        double Distance(Vector2 pointA, Vector2 pointB)
        {
            return Math.Sqrt((pointA.X - pointB.X) * (pointA.X - pointB.X) + (pointA.Y - pointB.Y) * (pointA.Y - pointB.Y));
        }

        /// <summary>
        /// Orders by ScanTime descending, so n = 0 gives the newest scan and n = 1 the one before;
        /// returns null when fewer than n + 1 scans exist.
        /// </summary>
        RobotScan GetScanN(IEnumerable<RobotScan> scans, int n = 0)
        {
            return scans
                .OrderByDescending((x) => x.ScanTime)
                .Skip(n)
                .FirstOrDefault();
        }

        /// <summary>
        /// Uses the Robocode compass convention: Atan2(X, Y) makes 0 north with angles growing
        /// clockwise, so (1, 0) gives π/2 (east); the result is normalised to [0, 2π).
        /// </summary>
        double VectorToHeading(Vector2 vector)
        {
            return Utils.NormalAbsoluteAngle(
                Math.Atan2(vector.X, vector.Y)
            );
        }

        double VectorMagnitude(Vector2 vector)
        {
            return Distance(vector, new Vector2()
            {
                X = 0,
                Y = 0,
            });
        }

        /// <summary>
        /// Inverse of VectorToHeading; a negative radius yields a vector pointing the opposite way,
        /// which ScaleVector relies on for negative factors.
        /// </summary>
        Vector2 HeadingToVector(double heading, double radius = 1)
        {
            return new Vector2()
            {
                X = Math.Sin(heading) * radius,
                Y = Math.Cos(heading) * radius
            };
        }

        /// <summary>
        /// Picks whichever candidate lies closer in angle to heading after wrapping the
        /// differences; ties go to headingB. Example: candidates 0.1 and 3.0 against heading 0 give
        /// 0.1.
        /// </summary>
        double MinHeadingOffset(double headingA, double headingB, double heading)
        {
            return Math.Abs(
                Utils.NormalRelativeAngle(headingA - heading)
            ) < Math.Abs(
                Utils.NormalRelativeAngle(headingB - heading)
            ) ? headingA : headingB;
        }

        /// <summary>
        /// Returns the direction of vectorA or vectorB, whichever points closer to vector, rebuilt
        /// at the given radius rather than at the chosen vector's own length.
        /// </summary>
        Vector2 MinVectorHeadingOffset(Vector2 vectorA, Vector2 vectorB, Vector2 vector, double radius)
        {
            double headingA = VectorToHeading(vectorA);
            double headingB = VectorToHeading(vectorB);
            double heading = VectorToHeading(vector);
            double normalHeading = MinHeadingOffset(headingA, headingB, heading);
            Vector2 normalVector = HeadingToVector(normalHeading, radius);
            return normalVector;
        }

        /// <summary>
        /// Rebuilds the vector from its heading and scaled length; a factor of -1 on (0, 3) gives
        /// length -3 at heading 0, which is (0, -3).
        /// </summary>
        Vector2 ScaleVector(Vector2 vector, double factor)
        {
            double magnitude = VectorMagnitude(vector) * factor;
            double heading = VectorToHeading(vector);
            return HeadingToVector(heading, magnitude);
        }

        /// <summary>
        /// CurrentStateVals is taken from the state in force when the call starts, so a switch made
        /// here only changes the weights on the next call.
        /// </summary>
        void TransitionState()
        {
            switch (CurrentState)
            {
                case State.HealthyState:
                    CurrentStateVals = HealthyState;
                    // Wounded is entered at 20 energy or less but left only above 30, so energy
                    // between the two keeps the current mode.
                    if (Energy <= 20)
                    {
                        CurrentState = State.WoundedState;
                    }
                    else if (Time - LastFiredTime > 40)
                    {
                        // More than 40 ticks without firing counts as lonely.
                        CurrentState = State.LonelyState;
                    }
                    break;
                case State.WoundedState:
                    CurrentStateVals = WoundedState;
                    if (Energy > 30)
                    {
                        CurrentState = State.HealthyState;
                    }
                    break;
                case State.LonelyState:
                    CurrentStateVals = LonelyState;
                    // Firing within the last 10 ticks ends the lonely mode, and energy then
                    // decides between healthy and wounded.
                    if (Time - LastFiredTime < 10)
                    {
                        if (Energy > 20)
                        {
                            CurrentState = State.HealthyState;
                        }
                        else
                        {
                            CurrentState = State.WoundedState;
                        }
                    }
                    break;
            }
        }
        #endregion

        #region Predictive gun and movement
        /// <summary>
        /// Moves est one tick along heading at velocity, changing est in place, then turns heading
        /// by the per-tick rate for the next step.
        /// </summary>
        void AdvanceEst(Vector2 est, ref double heading, double velocity, double deltaHeading)
        {
            est.X += Math.Sin(heading) * velocity;
            est.Y += Math.Cos(heading) * velocity;
            heading = heading + deltaHeading;
        }

        // Doesn't check for wall smoothing
        Vector2 EstimateLocation(IEnumerable<RobotScan> scans, long time)
        {
            // Needs at least one scan; buffers are only created in HandleNewScan, which adds a
            // scan at once, so RobotScans entries hold at least one.
            RobotScan scan = GetScanN(scans);
            RobotScan prevScan = GetScanN(scans, 1);
            Vector2 est = new Vector2() { X = scan.Pos.X, Y = scan.Pos.Y };

            // Simple linear estimation for now
            if (prevScan != null)
            {
                double heading = scan.Heading;
                // Turn rate per tick is the wrapped heading change between the two newest scans
                // divided by the ticks between them; 0.1 rad over 2 ticks gives 0.05.
                double deltaHeading = Utils.NormalRelativeAngle(heading - prevScan.Heading) / (scan.ScanTime - prevScan.ScanTime);
                double velocity = scan.Velocity;
                // Takes time minus ScanTime steps at constant speed and turn rate, and none when
                // the scan is from the current tick.
                for (long i = scan.ScanTime; i < time; i++)
                {
                    AdvanceEst(est, ref heading, velocity, deltaHeading);
                }
            }
            return est;
        }

        // Update all predictions
        void UpdateProjectedPositions()
        {
            // Replaces the whole dictionary, so robots removed by OnRobotDeath drop out of the
            // projections on the next call.
            ProjectedPositions = RobotScans.ToDictionary(x => x.Key, x => EstimateLocation(x.Value, Time));
        }
        #endregion

        #region Lock, track and aim
        /// <summary>
        /// Forgets a dead robot's scans and clears the target if it was that robot;
        /// ProjectedPositions keeps the entry until the next update.
        /// </summary>
        public override void OnRobotDeath(RobotDeathEvent e)
        {
            RobotScans.Remove(e.Name);
            if (TargetBot == e.Name)
            {
                TargetBot = null;
            }
        }

        /// <summary>
        /// Reduces each robot's buffer to its newest scan, then picks the non-teammate whose newest
        /// scan is oldest, so the radar turns toward the enemy seen least recently.
        /// </summary>
        void SetOldestScanRadar()
        {
            // Target the most infrequently tracked enemy
            string newRadarTargetingBot = RobotScans
                .Select((x) =>
                    x.Value
                    .Select((y) => (x.Key, y))
                    .OrderByDescending((z) => z.Item2.ScanTime)
                    .First()
                )
                .OrderBy((x) => x.Item2.ScanTime)
                .Where((x) => !IsTeammate(x.Item1))
                .Select((x) => x.Item1)
                .FirstOrDefault();

            // The direction is re-chosen only once every other robot has been scanned
            // (RobotScans.Count equals Others) and the choice has changed; against a single
            // opponent it is re-chosen on every scan, so the radar reverses across it.
            if ((newRadarTargetingBot != RadarTargetingBot
                || Others == 1)
                && newRadarTargetingBot != null
                && RobotScans.Count == Others)
            {
                RadarTargetingBot = newRadarTargetingBot;
                // The key exists because HandleNewScan rebuilds the projections from RobotScans
                // just before this call.
                Vector2 pos = ProjectedPositions[newRadarTargetingBot];
                // Converts the math angle from Atan2(dy, dx) into a compass heading: a robot due
                // north (dx 0, dy 1) gives -π/2 + π/2 = 0.
                double angleToEnemy = -Math.Atan2(pos.Y - Y, pos.X - X) + Math.PI / 2;
                double turnDirection = Utils.NormalRelativeAngle(angleToEnemy - RadarHeadingRadians);
                RadarTurnRight = turnDirection > 0;
            }

            if (RadarTurnRight)
            {
                // An infinite turn keeps the radar spinning until the direction is next changed.
                SetTurnRadarRightRadians(Double.PositiveInfinity);
            }
            else
            {
                SetTurnRadarLeftRadians(Double.PositiveInfinity);
            }
        }

        /// <summary>
        /// The scan is stored before the projections are rebuilt, and the radar choice reads those
        /// fresh projections.
        /// </summary>
        void HandleNewScan(RobotScan scan, string name)
        {
            // Initialize robot scans sliding buffer for robot if necessary
            if (!RobotScans.ContainsKey(name))
            {
                RobotScans[name] = new SlidingBuffer<RobotScan>(SCAN_BUFFER_SIZE);
            }
            RobotScans[name].Add(scan);

            UpdateProjectedPositions();

            SetOldestScanRadar();
        }

        public override void OnScannedRobot(ScannedRobotEvent e)
        {
            // The absolute bearing is own heading plus relative bearing; with heading 0, bearing
            // π/2 and distance 100, the robot is placed 100 units east.
            RobotScan scan = new RobotScan()
            {
                Pos = new Vector2()
                {
                    X = X + Math.Sin(e.BearingRadians + HeadingRadians) * e.Distance,
                    Y = Y + Math.Cos(e.BearingRadians + HeadingRadians) * e.Distance,
                },
                Heading = e.HeadingRadians,
                Energy = e.Energy,
                Velocity = e.Velocity,
                ScanTime = Time,
            };

            HandleNewScan(scan, e.Name);
        }

        /// <summary>
        /// The factor from own energy is the same for every candidate, so the order is by distance
        /// alone; teammates are filtered after sorting, leaving the nearest non-teammate or null.
        /// </summary>
        void SelectTarget()
        {
            TargetBot = ProjectedPositions
                // sort by distance to self
                .OrderBy((x) => Distance(x.Value, new Vector2()
                {
                    X = X,
                    Y = Y,
                }) * Math.Max(5, (30 - Energy)))
                .Select((x) => x.Key)
                .Where((x) => !IsTeammate(x))
                .FirstOrDefault();
        }

        /// <summary>
        /// Steps the target forward one tick at a time from its newest scanned position until a
        /// bullet fired now would have covered the distance to the predicted spot.
        /// </summary>
        Vector2 GetProjectedPosAtBulletHit(double power)
        {
            // Estimate location at future time
            long dT = 0;
            double predTravelDist;
            double deltaDist;
            SlidingBuffer<RobotScan> robotScans = RobotScans[TargetBot];
            RobotScan scan = GetScanN(robotScans);
            RobotScan prevScan = GetScanN(robotScans, 1);
            Vector2 est = new Vector2() { X = scan.Pos.X, Y = scan.Pos.Y };

            // Simple linear estimation for now
            if (prevScan != null)
            {
                double heading = scan.Heading;
                double deltaHeading = Utils.NormalRelativeAngle(heading - prevScan.Heading) / (scan.ScanTime - prevScan.ScanTime);
                double velocity = scan.Velocity;
                do
                {
                    AdvanceEst(est, ref heading, velocity, deltaHeading);
                    // Bullet speed is 20 - 3 × power; travel uses dT before the increment, so the
                    // first pass compares 0 and the do-while takes at least one step.
                    predTravelDist = Rules.GetBulletSpeed(power) * dT;
                    deltaDist = Distance(est, new Vector2()
                    {
                        X = X,
                        Y = Y
                    });
                    dT++;
                } while (predTravelDist < deltaDist);

                // Example: a stationary target 110 away at power 3 (11 per tick) stops when 11 ×
                // 10 reaches 110, after dT has become 11. With a single scan the loop is skipped
                // and the previous value is kept.
                EstimatedDeltaT = dT;
            }
            return est;
        }

        void MoveGun()
        {
            if (TargetBot != null)
            {
                // TargetBot comes from ProjectedPositions, rebuilt from RobotScans earlier in the
                // same loop pass, so the lookup inside GetProjectedPosAtBulletHit finds it.
                Vector2 projPos = GetProjectedPosAtBulletHit(ChooseBulletPower());
                // Absolute compass bearing from self to the predicted point; the relative turn
                // then takes the shorter way round.
                double angleToEnemy = Utils.NormalAbsoluteAngle(Math.Atan2(projPos.X - X, projPos.Y - Y));
                SetTurnGunRightRadians(Utils.NormalRelativeAngle(angleToEnemy - GunHeadingRadians));
            }
        }

        /// <summary>
        /// Estimated probability of hitting target based on angle and distance.
        /// </summary>
        double HitProbability(string target)
        {
            if (target == null) return 0;

            Vector2 relPos = ProjectedPositions[target];
            SlidingBuffer<RobotScan> robotScans = RobotScans[target];

            // Atan2(X - relPos.X, Y - relPos.Y) is the bearing from the target to this robot,
            // subtracted from own body heading in degrees.
            double firingAngle = Utils.NormalRelativeAngleDegrees(Heading - Utils.ToDegrees(Math.Atan2(X - relPos.X, Y - relPos.Y)));
            double estVelocity = Math.Abs(GetScanN(robotScans).Velocity);

            // Zero when that angle is 90 degrees to either side, and 90 when it is 0 or 180.
            double absFiringAngle = Math.Abs(Math.Abs(firingAngle) - 90);

            // Check for wall smoothing maybe later
            double effEscapeAngle = 0;
            // For each tick of bullet flight, speed grows by 1 up to 8 and the angle shrinks by 10
            // degrees toward 0, adding the cosine-weighted speed; a longer flight gives a larger
            // sum.
            for (long i = 0; i < EstimatedDeltaT; i++)
            {
                estVelocity = Math.Min(estVelocity + 1, 8);
                absFiringAngle = Math.Max(0, absFiringAngle - 10);
                effEscapeAngle += Math.Cos(Utils.ToRadians(absFiringAngle)) * estVelocity;
            }

            // Escape sum is at least 36 which gives us at least a 0% chance.
            // 36 * 2 - 36 = 36 which gives us a 100% chance.
            double distProb = Math.Max(36, effEscapeAngle) * 2 - 36;

            // Limit distince probability contribution to [0, 100]
            double distProbLimit = Math.Min(100, 36 / distProb * 100);

            // The result is 36 / (2 × max(36, sum) - 36) × 100: any sum up to 36 gives 100, and a
            // sum of 72 gives 36 / 108 × 100 ≈ 33.3.
            return distProbLimit;
        }

        double ChooseBulletPower()
        {
            // Full power 3 unless energy is low: at 2 energy the shot uses 1.9, leaving 0.1.
            return Math.Min(Energy - .1, 3.0);
        }

        bool ShouldFire(double triggerHappyFactor)
        {
            // Hit probability of how informed we are
            double targetHitProb = HitProbability(TargetBot);
            // Maximum energy lost of an enemy times the probability
            double informedBonus = Math.Max(5, (30 - GetScanN(RobotScans[TargetBot]).Energy));
            // The bonus is 5 for targets at 25 energy or more and grows as the target weakens; the
            // product is capped at 100.
            double weightedHitProb = Math.Min(100, targetHitProb * informedBonus * triggerHappyFactor);

            // The bar falls as own energy rises and bottoms out at 13 from about 38.6 energy.
            // Example: hit chance 33.3, a target at 100 energy and factor 0.1 give 16.7, which
            // fails the bar of 29.5 at 15 own energy.
            double FinalHitBar = Math.Max(13, (40 - .7 * Energy));

            return weightedHitProb > FinalHitBar;
        }

        void FireIfReady(double triggerHappyFactor)
        {
            // GunTurnRemaining is in degrees, so the gun must be within 10 degrees of its aim; the
            // null check comes before ShouldFire, which indexes RobotScans by TargetBot.
            if (GunHeat == 0 &&
                Math.Abs(GunTurnRemaining) < 10 &&
                TargetBot != null &&
                ShouldFire(triggerHappyFactor))
            {
                // Recording the shot time here is what lets TransitionState leave or avoid the
                // lonely mode.
                LastFiredTime = Time;
                SetFire(ChooseBulletPower());
            }
        }
        #endregion

        #region Movement functions
        Vector2 SeperationMove()
        {
            var move = new Vector2()
            {
                X = 0,
                Y = 0
            };

            // Uses the newest scanned position of every tracked robot, teammates included, not the
            // projections.
            IEnumerable<Vector2> robotPositions = RobotScans
                .Select((x) => GetScanN(x.Value).Pos);

            // Robot avoidence vector
            Vector2 robotAvoidence = new Vector2()
            {
                X = 0,
                Y = 0
            };
            foreach (Vector2 pos in robotPositions)
            {
                // Magnitude of 1/D^2 where D is distance to enemy
                double distance = Distance(pos, new Vector2()
                {
                    X = X,
                    Y = Y
                });
                // Inverse-square weight: a robot 100 away contributes 1/10000, which the 100000
                // factor below turns into 10 units pointing away from it.
                double magnitude = 1 / (distance * distance);
                // Relative angle from enemy to self
                double angleToEnemy = Utils.NormalAbsoluteAngle(Math.Atan2(X - pos.X, Y - pos.Y));
                // Add the individual angle
                robotAvoidence.X += Math.Sin(angleToEnemy) * magnitude;
                robotAvoidence.Y += Math.Cos(angleToEnemy) * magnitude;
            }
            move.X += robotAvoidence.X * 100000;
            move.Y += robotAvoidence.Y * 100000;

            return move;
        }

        Vector2 MomentumMove()
        {
            var move = new Vector2()
            {
                X = 0,
                Y = 0
            };

            // Velocity is negative when reversing, which makes this vector point opposite the body
            // heading.
            double velocity = Velocity;
            double heading = HeadingRadians;
            move.X += Math.Sin(heading) * velocity;
            move.Y += Math.Cos(heading) * velocity;

            return move;
        }

        /// <summary>
        /// Jitter state persists across calls, so the same offset is reused between refreshes.
        /// </summary>
        long lastJitterTime = 0;
        Vector2 JitterVec = new Vector2()
        {
            X = 0,
            Y = 0
        };
        Random rnd = new Random();
        Vector2 RandomMove()
        {
            var move = new Vector2()
            {
                X = 0,
                Y = 0
            };

            // Every 30 frames move at most 5 units in a random direction
            if (Time > lastJitterTime + 30)
            {
                // A new offset is drawn once more than 30 ticks have passed; both components lie
                // in [0, 5), so each offset points between north and east.
                lastJitterTime = Time;
                JitterVec = new Vector2()
                {
                    X = rnd.NextDouble() * 5,
                    Y = rnd.NextDouble() * 5,
                };
            }
            move.X += JitterVec.X;
            move.Y += JitterVec.Y;

            return move;
        }

        // Closing distince or patroling scanning vibes (Gather ourselves)
        Vector2 AggresiveMove()
        {
            // Returns length 3 toward the projected target, or length 1 toward the battlefield
            // centre when there is none; a negative factor in BoidMove turns either into a push
            // away.
            if (TargetBot != null)
            {
                Vector2 enemy = ProjectedPositions[TargetBot];
                // angle to target
                double angleToTarget = VectorToHeading(new Vector2()
                {
                    X = enemy.X - X,
                    Y = enemy.Y - Y
                });
                return HeadingToVector(angleToTarget, 3);
            }
            else
            {
                Vector2 achorPoint = new Vector2()
                {
                    X = BattleFieldWidth / 2,
                    Y = BattleFieldHeight / 2,
                };
                // angle to anchor
                double angleToTarget = VectorToHeading(new Vector2()
                {
                    X = achorPoint.X - X,
                    Y = achorPoint.Y - Y
                });
                return HeadingToVector(angleToTarget, 1);
            }
        }

        Vector2 PerpendicularMove()
        {
            // Start at the origin (heading north)
            var move = new Vector2()
            {
                X = 0,
                Y = 0
            };
            Vector2 perpVec = new Vector2()
            {
                X = 0,
                Y = 0
            };

            // Vector towards farthest robot
            IEnumerable<Vector2> robotPositions = RobotScans
                .Select((x) => GetScanN(x.Value).Pos);
            // Farthest newest scanned position, teammates included; null when nothing has been
            // scanned, which leaves the zero vector.
            Vector2 perpEnemy = robotPositions
                .OrderByDescending((x) => Distance(x, new Vector2()
                {
                    X = X,
                    Y = Y
                }))
                .FirstOrDefault();
            if (perpEnemy != null)
            {
                double distToPerpEnemy = Distance(perpEnemy, new Vector2()
                {
                    X = X,
                    Y = Y
                });
                double mag = 1 / distToPerpEnemy;
                // Takes the bearing from that robot to self plus π/2, a quarter turn clockwise, so
                // the vector runs sideways to the line between them.
                double angle = Utils.NormalAbsoluteAngle(Math.Atan2(X - perpEnemy.X, Y - perpEnemy.Y) + Math.PI / 2);
                perpVec = HeadingToVector(angle, mag);
            }
            // The length is 250 / distance, so a robot 500 away gives a sideways push of 0.5.
            move.X += perpVec.X * 250;
            move.Y += perpVec.Y * 250;

            return move;
        }

        /// <summary>
        /// The 18-unit inset keeps the robot's centre off the walls, and the point 150 ahead must
        /// fall inside it. A heading that already passes skips both loops and comes back unchanged;
        /// otherwise it is rotated in 0.1-radian steps each way and the result nearer the original
        /// wins.
        /// </summary>
        double SmoothedHeading(double heading)
        {
            // Wall avoidence
            var playableArea = new Rectangle(18, 18, (int)BattleFieldWidth - 36, (int)BattleFieldHeight - 36);
            double radialTestDist = 150;
            double newHeading = heading;
            // Loop clockwise
            while (!playableArea.Contains((int)(X + Math.Sin(newHeading) * radialTestDist), (int)(Y + Math.Cos(newHeading) * radialTestDist)))
            {
                newHeading += .1;
            }
            double newHeadingOtherWay = heading;
            // Loop counter clockwise
            while (!playableArea.Contains((int)(X + Math.Sin(newHeadingOtherWay) * radialTestDist), (int)(Y + Math.Cos(newHeadingOtherWay) * radialTestDist)))
            {
                newHeadingOtherWay -= .1;
            }

            double normalHeading = MinHeadingOffset(newHeading, newHeadingOtherWay, heading);
            return normalHeading;
        }

        // Given a heading, set the robot to move towards that heading in the least amount of turning
        void SetQuickestMoveHeading(double heading)
        {
            double offset = Utils.NormalRelativeAngle(heading - HeadingRadians);

            // While moving within a quarter turn, the robot turns by the offset and drives
            // forward; beyond that, while moving, it turns by offset + π and backs up so its rear
            // faces the heading. Example: an offset of 150 degrees becomes a 30-degree left turn
            // with reverse.
            if (Math.Abs(offset) < Math.PI / 2)
            {
                // Which pair of turn and drive commands is used also depends on Velocity being
                // exactly zero.
                if (Velocity != 0)
                {
                    SetTurnRightRadians(offset);
                    SetAhead(Double.PositiveInfinity);
                }
                else
                {
                    SetTurnLeftRadians(offset);
                    SetBack(Double.PositiveInfinity);
                }
            }
            else
            {
                if (Velocity != 0)
                {
                    SetTurnRightRadians(Utils.NormalRelativeAngle(offset + Math.PI));
                    SetBack(Double.PositiveInfinity);
                }
                else
                {
                    SetTurnRightRadians(offset);
                    SetAhead(Double.PositiveInfinity);
                }
            }
        }

        // Boid movement
        void BoidMove(double seperationFactor, double momentumFactor, double perpendicularFactor, double randomFactor, double aggressiveFactor)
        {
            Vector2 seperation = ScaleVector(SeperationMove(), seperationFactor);
            Vector2 momentum = ScaleVector(MomentumMove(), momentumFactor);

            // Compute perpendicular vector pair and scale it for current heading
            Vector2 perp1 = PerpendicularMove();
            Vector2 perp2 = new Vector2()
            {
                X = -perp1.X,
                Y = -perp1.Y
            };
            Vector2 sum = new Vector2()
            {
                X = seperation.X + momentum.X,
                Y = seperation.Y + momentum.Y
            };
            // Of the two sideways directions, keeps the one nearer the separation-plus-momentum
            // heading, so the robot keeps circling the way it already moves; the length stays that
            // of perp1.
            Vector2 perpendicular = MinVectorHeadingOffset(perp1, perp2, sum, VectorMagnitude(perp1));
            Vector2 perpendicularScaled = ScaleVector(perpendicular, perpendicularFactor);

            Vector2 random = ScaleVector(RandomMove(), randomFactor);

            Vector2 aggressiveMove = ScaleVector(AggresiveMove(), aggressiveFactor);

            // Sum everything
            Vector2 forceSum = new Vector2()
            {
                X = seperation.X + momentum.X + perpendicularScaled.X + random.X + aggressiveMove.X,
                Y = seperation.Y + momentum.Y + perpendicularScaled.Y + random.Y + aggressiveMove.Y
            };
            // Only the direction of the sum is used, and its length is discarded.
            double normAngle = VectorToHeading(forceSum);

            double smoothedAngle = SmoothedHeading(normAngle);

            // Drives an infinite distance, so speed is capped by MaxVelocity and the heading is
            // set again on every loop pass.
            SetQuickestMoveHeading(smoothedAngle);
        }
        #endregion

        public override void Run()
        {
            // Set colors
            SetColors(Color.Maroon, Color.AntiqueWhite, Color.Maroon, Color.AntiqueWhite, Color.Maroon);

            // Decouples the gun from the body and the radar from the gun, so each can be aimed
            // independently.
            IsAdjustGunForRobotTurn = true;
            IsAdjustRadarForGunTurn = true;

            // Start radar moving
            SetTurnRadarRightRadians(Double.PositiveInfinity);

            MaxVelocity = 8;

            // Robot loop
            while (true)
            {
                // Projections come first because target choice and aiming read them, and
                // TransitionState runs before the calls that read CurrentStateVals.
                UpdateProjectedPositions();
                SelectTarget();
                MoveGun();

                TransitionState();

                Out.WriteLine("State: " + CurrentState.ToString());
                Out.WriteLine($"Seperation: {CurrentStateVals.SeperationFactor}");

                FireIfReady(CurrentStateVals.TriggerHappyFactor);

                BoidMove(CurrentStateVals.SeperationFactor, CurrentStateVals.MomentumFactor, CurrentStateVals.PerpendicularFactor, CurrentStateVals.RandomFactor, CurrentStateVals.AggressiveFactor);

                // Sends all queued Set commands and waits for the next tick.
                Execute();
            }
        }
    }
}
