/*
 * Runs a team robot that swaps between an attacking behaviour and a low-energy behaviour, and
 * keeps a name-keyed table of robot records that its aiming and movement helpers read. Each turn
 * of the main loop picks the behaviour from the current energy, lets it queue actions, commits
 * them with Execute, then stores and broadcasts this robot's own record. Scans and teammate
 * messages fill the table before the active behaviour handles the event, so the helpers see fresh
 * positions. All other Robocode events are passed on to the active behaviour object.
 */
namespace WELTENO.Student
{
    using WELTENO.Student.States;
    using Robocode;
    using Robocode.Util;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public class BlanchBot : TeamRobot
    {
        /// <summary>
        /// Active behaviour; every event handler forwards to it, and Run assigns it before entering
        /// the loop.
        /// </summary>
        internal IState State { get; set; }

        internal Vector2 Position => new Vector2(X, Y);

        /// <summary>
        /// Keyed by robot name and holding allies and this robot's own record as well as opponents;
        /// entries are never removed, death only clears IsAlive, and teammate messages replace
        /// whole entries.
        /// </summary>
        internal Dictionary<string, Enemy> Enemies = new Dictionary<string, Enemy>();

        /// <summary>
        /// Sign of travel (+1 or -1), flipped by CloseIn and read by Coward to offset its turn
        /// angle.
        /// </summary>
        public int movementDirection = 1;
        private int turnDirection = 1;
        /// <summary>
        /// Divisor of the CloseIn turn offset; CloseIn alternates it between 5 and 6.
        /// </summary>
        private int turnFactor = 5;
        /// <summary>
        /// Leg length CloseIn queues on each reversal; RandomizeMovement keeps it within 50 to 400.
        /// </summary>
        public double randomDistance = 200;
        /// <summary>
        /// Gun sweep sign that Coward flips on every scan.
        /// </summary>
        public int gunDirection = 1;

        public override void Run()
        {
            SetColors(Color.Maroon, Color.AntiqueWhite, Color.Maroon, Color.AntiqueWhite, Color.Maroon);
            State = new Commando(this);
            State.Init();

            while (true)
            {
                // Both checks use the same 9.99 threshold, so energy of exactly 9.99 means Coward.
                // Swapping only when the state's type does not already match makes Init run once
                // per switch, and Clear drops events queued under the old state.
                if (Energy <= 9.99 && State is Commando)
                {
                    State.Clear();
                    State = new Coward(this);
                    State.Init();
                }
                else if (Energy > 9.99 && State is Coward)
                {
                    State.Clear();
                    State = new Commando(this);
                    State.Init();
                }

                State.Run();
                // Commits the Set* actions queued by the state during this turn.
                this.Execute();
                // Runs after Execute so the stored and broadcast own record reflects the turn just
                // taken.
                RecordSelf();
            }
        }

        public override void OnScannedRobot(ScannedRobotEvent e)
        {
            // Updating the table first lets the state's FindClosestEnemy see this scan's position.
            UpdateRecords(e);
            State.OnScannedRobot(e);
        }

        /** PRIVATE METHODS **/
        // Update info about enemies that we have scanned
        private void UpdateRecords(ScannedRobotEvent e)
        {
            if (!Enemies.ContainsKey(e.Name))
            {
                Enemies.Add(e.Name, new Enemy());
                Out.WriteLine("Added: " + e.Name);
            }

            //calculate enemy x and y coords
            double absoluteBearing = (HeadingRadians + e.BearingRadians) % (2 * Math.PI);
            var enemyCoords = new Vector2(X + Math.Sin(absoluteBearing) * e.Distance, Y + Math.Cos(absoluteBearing) * e.Distance);

            Enemies[e.Name].Name = e.Name;
            Enemies[e.Name].Position = enemyCoords;
            Enemies[e.Name].Distance = e.Distance;
            // Last scan's energy and heading are saved before being overwritten; CircularTargeting
            // compares against PreviousHeading.
            Enemies[e.Name].PreviousEnergy = Enemies[e.Name].Energy;
            Enemies[e.Name].Energy = e.Energy;
            Enemies[e.Name].Velocity = e.Velocity;
            Enemies[e.Name].PreviousHeading = Enemies[e.Name].HeadingRadians;
            Enemies[e.Name].HeadingRadians = e.HeadingRadians;
            Enemies[e.Name].HeadingDegrees = e.Heading;
            Enemies[e.Name].BearingRadians = e.BearingRadians;
            Enemies[e.Name].BearingDegrees = e.Bearing;
            Enemies[e.Name].IsAlive = true;
            // Teammates that are scanned also get records, flagged here so targeting can skip
            // them.
            Enemies[e.Name].IsAlly = IsTeammate(e.Name);

            // Broadcast this enemy record to teammates
            if (Teammates.Length != 0)
            {
                BroadcastMessage(Enemies[e.Name]);
            }
        }

        /// <summary>
        /// Stores this robot's own state under its own name with zero distance and bearing, so
        /// teammates receiving the broadcast can treat it like any other record.
        /// </summary>
        private void RecordSelf()
        {
            if (!Enemies.ContainsKey(Name))
            {
                Enemies.Add(Name, new Enemy());
                Out.WriteLine("Added: " + Name);
            }

            Enemies[Name].Name = Name;
            Enemies[Name].Position = new Vector2(X, Y);
            Enemies[Name].Distance = 0;
            Enemies[Name].PreviousEnergy = Enemies[Name].Energy;
            Enemies[Name].Energy = Energy;
            Enemies[Name].Velocity = Velocity;
            Enemies[Name].PreviousHeading = Enemies[Name].HeadingRadians;
            Enemies[Name].HeadingRadians = HeadingRadians;
            Enemies[Name].HeadingDegrees = Heading;
            Enemies[Name].BearingRadians = 0;
            Enemies[Name].BearingDegrees = 0;
            Enemies[Name].IsAlive = true;
            Enemies[Name].IsAlly = IsTeammate(Name);

            // Broadcast this enemy record to teammates
            if (Teammates.Length != 0)
            {
                BroadcastMessage(Enemies[Name]);
            }
        }

        /// <summary>
        /// Teammate records overwrite the local entry with the received object, so a teammate's
        /// view of a robot replaces this robot's own scan of it. Records about this robot are
        /// ignored so its entry comes only from RecordSelf; other message types fall through.
        /// </summary>
        public override void OnMessageReceived(MessageEvent e)
        {
            switch (e.Message)
            {
                case Enemy message:
                {
                    if (!message.Name.Equals(Name))
                    {
                        Enemies[message.Name] = message;

                        State.OnEnemyMessage(message);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Unknown names are ignored; known records stay in the table but are skipped by the
        /// IsAlive checks.
        /// </summary>
        public override void OnRobotDeath(RobotDeathEvent e)
        {
			if(Enemies.ContainsKey(e.Name))
            Enemies[e.Name].IsAlive = false;
        }

        public override void OnHitRobot(HitRobotEvent e)
        {
            State.OnHitRobot(e);
        }

        public override void OnHitByBullet(HitByBulletEvent e)
        {
            State.OnHitByBullet(e);
        }

        public override void OnPaint(IGraphics graphics)
        {

            // The state draws first, then the base class paints.
            State.OnPaint(graphics);
            base.OnPaint(graphics);
        }

		public override void OnBulletHit(BulletHitEvent e)
		{
            State.OnBulletHit(e);
		}

		public override void OnHitWall(HitWallEvent e)
		{
            State.OnHitWall(e);
		}

		/// <summary>
		/// Turns toward the target and queues a 20-unit step, made negative when TurnDegrees
		/// decides that reversing reaches the point with less turning. Only queues actions; Execute
		/// must run afterward.
		/// </summary>
		internal void MoveToPoint(Vector2 targetPosition)
        {
            // moves the robot in the direction of target point

			double walkDist = 20;

			double heading = Vector2.GetAbsBearing(this.Position, targetPosition);
			int n = TurnDegrees(heading);

            this.SetAhead(walkDist * n);
		}

		/// <summary>
		/// Turns the body at most 90 degrees toward an absolute heading and returns 1 to drive
		/// forward or -1 to drive backward. Example: heading 0 and target 150 give relative -150,
		/// shifted to 30 with d = -1, so the robot turns left 30 to heading 330 and backing up
		/// travels along 150.
		/// </summary>
		internal int TurnDegrees(double angle)
		{
            // turn robot to angle 

			int d;
			double relative = Utils.NormalRelativeAngleDegrees(this.Heading - angle);

			if (relative > 90)
			{
				relative -= 180;
				d = -1;
			}
			else if (relative < -90)
			{
				relative += 180;
				d = -1;
			}
			else
			{
				d = 1;
			}

			this.SetTurnRight(-relative);
            return d;
		}

		/// <summary>
		/// Counts living records by their IsAlly flag over a copy of the table; the robot's own
		/// record counts too, in whichever bucket its flag puts it.
		/// </summary>
		internal void CountFactions(out int EnemyCount, out int AllyCount)
		{
            // get the number of each type of faction

			EnemyCount = 0;
			AllyCount = 0;

			foreach (KeyValuePair<string, Enemy> e in this.Enemies.ToList())
			{
				if (e.Value.IsAlive)
				{
					if (e.Value.IsAlly)
					{
						AllyCount++;
					}
					else
					{
						EnemyCount++;
					}
				}
			}
		}

		/// <summary>
		/// Returns the living non-ally record nearest to the current position, using stored,
		/// possibly stale positions. Only records closer than 1000 units qualify, so the result is
		/// null when none is that close or the table is empty; on ties the first found is kept.
		/// Each record is logged on every call.
		/// </summary>
		internal Enemy FindClosestEnemy()
		{
            // Search enemy dictionary to find closest enemy

			this.Out.WriteLine("Searching: ");

			Enemy closestEnemy = null;
			double minDist = 1000;

			foreach (KeyValuePair<string, Enemy> e in Enemies.ToList())
			{
				Out.WriteLine("Found: " + e.Key);

				if (e.Value.IsAlive && !e.Value.IsAlly)
				{
					double dist = Vector2.Distance(this.Position, e.Value.Position);
					if (dist < minDist)
					{
						minDist = dist;
						closestEnemy = e.Value;
					}
				}
			}

			return closestEnemy;
		}

		/// <summary>
		/// Blends a distance-based power, whose input passes 1 beyond 1200 units, with an
		/// energy-based power, weighting them 0.75 and 0.25. At zero distance and 100 energy both
		/// terms are 3, so the result is 3. Distance comes from stored positions, not the scan
		/// event.
		/// </summary>
		internal double GetFirePower(Enemy closestEnemy)
		{
            // Determines power level for a shot

			// close => 3, far => 0.1 (distance)
			double distval = Vector2.Distance(this.Position, closestEnemy.Position) / 1200;
			double firepower_distance = MathStuff.Lerp(3, 0.10, distval); 

			// low energy => 0.7, full energy => 3 (energy)
			double firepower_energy = MathStuff.Lerp(0.7, 3, this.Energy / 100f); 

			// weighted mean of the distance and energy based powers
			double w = 0.75;
			double wi = 1 - w;
			double CombinedPower = w * firepower_distance + wi * firepower_energy;
			return CombinedPower;
		}

		/// <summary>
		/// Estimates flight time as stored distance divided by bullet speed (20 - 3 * power),
		/// extrapolates the target along a straight line, and turns the gun to that point in
		/// degrees. Example: power 2 gives speed 14, so 280 units takes 20 ticks and a target
		/// moving at 8 is led by 160 units.
		/// </summary>
		internal void TargetedAttack(ScannedRobotEvent e, Enemy enemy)
		{
            // use physics to detemine gun angle given an enemy

			double fp = GetFirePower(enemy);

			double guessFactor = enemy.Distance / Rules.GetBulletSpeed(fp);

			Vector2 targetPos = PredictPosition(enemy, guessFactor);

			double a = Vector2.GetAbsBearing(new Vector2(X, Y), targetPos);
			SetTurnGunRight(Utils.NormalRelativeAngleDegrees(a - GunHeading));
		
			SetFire(fp);
		}

		/// <summary>
		/// Straight-line extrapolation: time ticks along the stored heading at the stored velocity.
		/// </summary>
		internal Vector2 PredictPosition(Enemy enemy, double time)
		{
			double x = enemy.Position.x + Math.Sin(enemy.HeadingRadians) * enemy.Velocity * time;
			double y = enemy.Position.y + Math.Cos(enemy.HeadingRadians) * enemy.Velocity * time;
			return new Vector2(x, y);
		}

		/// <summary>
		/// Fires only when the scanned robot is the nearest record. The gun is set to the absolute
		/// bearing plus lateral velocity divided by bullet speed, in radians: at lateral speed 8
		/// and power 3 (speed 11) the lead is about 0.73 rad.
		/// </summary>
		internal void LinearTargeting(ScannedRobotEvent e)
		{
			// another targeting system for the commanding robot to use

			Enemy closestEnemy = FindClosestEnemy();

			if (closestEnemy == null || closestEnemy.Name != e.Name)
				return;

			double firePower = GetFirePower(closestEnemy);
			double absoluteBearing = HeadingRadians + e.BearingRadians;

			SetTurnGunRightRadians(Utils.NormalRelativeAngle(absoluteBearing - GunHeadingRadians +
				e.Velocity * Math.Sin(e.HeadingRadians - absoluteBearing) / Rules.GetBulletSpeed(firePower)));
			SetFire(firePower);
		}

		/// <summary>
		/// The absBearing argument is overwritten from the event. Starting from the scanned
		/// position, it steps the enemy forward one tick at a time along a heading that keeps
		/// turning by the change since the last call, clamped 18 units inside the walls. It stops
		/// once a power-3 bullet (speed 11) would have travelled as far as the gap to the predicted
		/// point. Fire power is 400 / distance, so 2 at 200 units, and the radar is turned twice
		/// its offset so the sweep overshoots the target.
		/// </summary>
		internal void CircularTargeting(ScannedRobotEvent e, double absBearing)
		{
            // Use physics to predict a collision point using circular motion equations
            // and aim to that point!

            // get closest enemy
			Enemy closestEnemy = FindClosestEnemy();

			if (closestEnemy == null || closestEnemy.Name != e.Name)
				return;

			absBearing = e.BearingRadians + HeadingRadians;

			// enemy
			double enemyHeading = e.HeadingRadians;
			double enemyHeadingChange = enemyHeading - closestEnemy.PreviousHeading;
			// Saving the heading here means the next call measures the turn since this call.
			closestEnemy.PreviousHeading = enemyHeading;

			double time = 0;

			double enemyX = X + e.Distance * Math.Sin(absBearing);
			double enemyY = Y + e.Distance * Math.Cos(absBearing);

			// predicted points
			Vector2 pred = new Vector2(X, Y);
			Vector2 enemyPredPos = new Vector2(enemyX, enemyY);

			while ((++time) * Rules.GetBulletSpeed(3) < Vector2.Distance(enemyPredPos, pred))
			{
				enemyX += Math.Sin(enemyHeading) * e.Velocity;
				enemyY += Math.Cos(enemyHeading) * e.Velocity;

				enemyHeading += enemyHeadingChange;

				// restrict to battlefield
				enemyX = Math.Max(Math.Min(enemyX, BattleFieldWidth - 18), 18);
				enemyY = Math.Max(Math.Min(enemyY, BattleFieldHeight - 18), 18);
			}

			double bulletPower = 400 / e.Distance;

			double angle = Utils.NormalAbsoluteAngle(Math.Atan2(enemyX - X, enemyY - Y));

			SetTurnGunRightRadians(Utils.NormalRelativeAngle(angle - GunHeadingRadians));
			SetFire(bulletPower);

			// lock onto curr enemy
			SetTurnRadarRightRadians(Utils.NormalRelativeAngle(absBearing - RadarHeadingRadians) * 2);
		}

		/// <summary>
		/// angle is relative to the current heading. A point 100 units away is probed and rotated
		/// clockwise in 0.1 rad steps until it falls inside the field inset by 18. Atan(Tan(x))
		/// folds the turn into (-pi/2, pi/2), and a turn of more than 90 degrees drives backward
		/// instead: a relative turn of 2.5 rad becomes -0.64 with ahead negated. An ahead of 0 only
		/// turns.
		/// </summary>
		internal void TurnMoveAndAvoidWallsRadians(double angle, double ahead)
		{
			// will turn and move the robot while always avoiding a wall

			double desiredAngle = Utils.NormalAbsoluteAngle(HeadingRadians + angle); // where to go!
			double wallDist = 100;
			double testAngle = desiredAngle; // can go this way

			var playableArea = new Rectangle(18, 18, (int)BattleFieldWidth - 36, (int)BattleFieldHeight - 36);

			while (!playableArea.Contains((int)(X + Math.Sin(testAngle) * wallDist), (int)(Y + Math.Cos(testAngle) * wallDist)))
			{
				testAngle += 0.1;
			}

			double relativeTurn = Utils.NormalRelativeAngle(testAngle - HeadingRadians);

			int facingFwd = Math.Abs(relativeTurn) > Math.PI / 2 ? -1 : 1;

			if (relativeTurn != 0)
			{
				SetTurnRightRadians(Math.Atan(Math.Tan(relativeTurn)));
			}

			if (ahead != 0)
			{
				SetAhead(facingFwd * ahead);
			}
		}

		/// <summary>
		/// Acts only on the nearest record. When the previous leg has finished, it reverses
		/// direction and queues a new leg of randomDistance.
		/// </summary>
		internal void CloseIn(ScannedRobotEvent e)
		{
            // use bearing and turning to try to orbit the target.
            // once it is within a certain radius, begin changing the turn direction
            // to create a window for the robot to shoot
            
			Enemy closestEnemy = FindClosestEnemy();

			if (closestEnemy == null || e.Name != closestEnemy.Name)
				return;
			if (DistanceRemaining == 0)
			{
				movementDirection = -movementDirection;
				turnDirection = -turnDirection;
				SetAhead((randomDistance * movementDirection));
			}

			// Sets the course perpendicular to the enemy, then angles it off by pi/5 or pi/6.
			// Example: enemy dead ahead at 200 units, forward travel, factor 5 gives a right turn
			// of pi/2 - pi/5, about 54 degrees, spiralling inward; within 50 units the sign flips
			// and the path bends outward.
			double moveAngle = e.BearingRadians + (Math.PI / 2);
			double change = Math.PI / (turnFactor);

			turnFactor++;
			// Incrementing, then resetting at 7, makes the factor alternate 5, 6, 5, 6 on
			// successive calls.
			turnFactor = turnFactor >= 7 ? 5 : turnFactor;

			change *= movementDirection ;
			change *= e.Distance > 50 ? 1 : -1;

			SetTurnRightRadians((moveAngle - (change)));
		}

		internal void AdjustRadar(ScannedRobotEvent e)
		{
			// keep the radar pointed at the scanned robot

			SetTurnRadarRightRadians(Utils.NormalRelativeAngle(HeadingRadians - RadarHeadingRadians + e.BearingRadians));
		}

		/// <summary>
		/// Drifts randomDistance by 0 to 10 units in the sign of turnDirection, which CloseIn flips
		/// on every reversal.
		/// </summary>
		internal void RandomizeMovement()
		{
			// vary the travel distance a little, kept between 50 and 400

			randomDistance += new Random().NextDouble() * 10 * turnDirection;
			randomDistance = randomDistance <= 50 ? 50 : randomDistance;
			randomDistance = randomDistance >= 400 ? 400 : randomDistance;
		}
}
}
