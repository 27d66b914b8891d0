// Stand-in for Robocode's robocode.dll: a plain TeamRobot that plays one robot's part of a round.
// The host sets the scene through the settable members, schedules events and calls RunRound.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Robocode.Util;

namespace Robocode
{
    public class TeamRobot
    {
        private readonly List<Event> events = new List<Event>();
        private List<TeamRobot> team = new List<TeamRobot>();
        private double bodyTurnRemaining, gunTurnRemaining, radarTurnRemaining, firePower;

        // Scene, set by the host
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Energy { get; set; } = 100;
        public double HeadingRadians { get; set; }
        public double GunHeadingRadians { get; set; }
        public double RadarHeadingRadians { get; set; }
        public double BattleFieldWidth { get; set; } = 800;
        public double BattleFieldHeight { get; set; } = 600;
        public int Others { get; set; }
        public int Turns { get; set; }

        // What the robot reads
        public double Heading => Utils.ToDegrees(HeadingRadians);
        public double GunHeading => Utils.ToDegrees(GunHeadingRadians);
        public double GunTurnRemaining => Utils.ToDegrees(gunTurnRemaining);
        public double DistanceRemaining { get; private set; }
        public double Velocity { get; private set; }
        /// <summary>
        /// Starts at 0 here, so a shot can go out on the first turn; Robocode starts each round
        /// with gun heat 3.
        /// </summary>
        public double GunHeat { get; private set; }
        public long Time { get; private set; }
        public double MaxVelocity { get; set; } = 8;
        public bool IsAdjustGunForRobotTurn { get; set; }
        public bool IsAdjustRadarForGunTurn { get; set; }
        public TextWriter Out { get; set; } = Console.Out;
        public string[] Teammates => team.Where(r => r != this).Select(r => r.Name).ToArray();

        // The power of each shot fired, for the host to read
        public List<double> Shots { get; } = new List<double>();

        public static void MakeTeam(params TeamRobot[] members)
        {
            foreach (TeamRobot member in members)
                member.team = members.ToList();
        }

        public void Schedule(long time, Event e)
        {
            e.Time = time;
            events.Add(e);
        }

        // Runs the robot until the round's turns are over
        public void RunRound()
        {
            try
            {
                Run();
            }
            catch (RoundEndedException)
            {
            }
        }

        public bool IsTeammate(string name) => name == Name || Teammates.Contains(name);

        public void BroadcastMessage(object message)
        {
            foreach (TeamRobot mate in team.Where(r => r != this))
                mate.Schedule(Time + 1, new MessageEvent(Name, message));
        }

        public void ClearAllEvents() => events.RemoveAll(e => e.Time <= Time);

        public void SetColors(Color body, Color gun, Color radar, Color bullet, Color scan)
        {
        }

        public virtual void Run()
        {
        }

        public virtual void OnScannedRobot(ScannedRobotEvent e) { }
        public virtual void OnHitByBullet(HitByBulletEvent e) { }
        public virtual void OnHitRobot(HitRobotEvent e) { }
        public virtual void OnHitWall(HitWallEvent e) { }
        public virtual void OnBulletHit(BulletHitEvent e) { }
        public virtual void OnRobotDeath(RobotDeathEvent e) { }
        public virtual void OnMessageReceived(MessageEvent e) { }
        public virtual void OnPaint(IGraphics graphics) { }

        public void SetAhead(double distance) => DistanceRemaining = distance;
        public void SetBack(double distance) => DistanceRemaining = -distance;
        public void SetTurnRight(double degrees) => bodyTurnRemaining = Utils.ToRadians(degrees);
        public void SetTurnRightRadians(double radians) => bodyTurnRemaining = radians;
        public void SetTurnLeftRadians(double radians) => bodyTurnRemaining = -radians;
        public void SetTurnGunRight(double degrees) => gunTurnRemaining = Utils.ToRadians(degrees);
        public void SetTurnGunRightRadians(double radians) => gunTurnRemaining = radians;
        public void SetTurnRadarRightRadians(double radians) => radarTurnRemaining = radians;
        public void SetTurnRadarLeftRadians(double radians) => radarTurnRemaining = -radians;
        public void SetTurnRadarLeft(double degrees) => radarTurnRemaining = -Utils.ToRadians(degrees);
        public void SetFire(double power) => firePower = power;

        public void Ahead(double distance)
        {
            SetAhead(distance);
            while (DistanceRemaining != 0)
                Execute();
        }

        public void Back(double distance) => Ahead(-distance);

        public void TurnRadarRight(double degrees) => TurnRadarRightRadians(Utils.ToRadians(degrees));

        public void TurnRadarRightRadians(double radians)
        {
            SetTurnRadarRightRadians(radians);
            while (radarTurnRemaining != 0)
                Execute();
        }

        // Carries out one turn, then hands the events due to the handlers
        public void Execute()
        {
            if (Time >= Turns)
                throw new RoundEndedException();

            // Power is neither capped at 3 nor checked against Energy here, as Robocode does.
            if (firePower >= 0.1 && GunHeat == 0)
            {
                Energy -= firePower;
                GunHeat = 1 + firePower / 5;
                Shots.Add(firePower);
            }
            firePower = 0;

            HeadingRadians = Turn(HeadingRadians, ref bodyTurnRemaining, 10 - 0.75 * Math.Abs(Velocity));
            // The gun and radar never turn with the body in this stub, whatever the two adjust
            // flags say; in Robocode they do unless those flags are set.
            GunHeadingRadians = Turn(GunHeadingRadians, ref gunTurnRemaining, 20);
            RadarHeadingRadians = Turn(RadarHeadingRadians, ref radarTurnRemaining, 45);

            // Velocity jumps straight to its target here; Robocode accelerates by 1 and brakes by
            // 2 per turn.
            Velocity = Math.Max(-MaxVelocity, Math.Min(MaxVelocity, DistanceRemaining));
            DistanceRemaining -= Velocity;
            // A wall only clamps the position here; unlike Robocode, no damage is taken and no
            // HitWallEvent is raised.
            X = Math.Max(18, Math.Min(BattleFieldWidth - 18, X + Math.Sin(HeadingRadians) * Velocity));
            Y = Math.Max(18, Math.Min(BattleFieldHeight - 18, Y + Math.Cos(HeadingRadians) * Velocity));

            GunHeat = Math.Max(0, GunHeat - 0.1);
            Time++;

            List<Event> due = events.Where(e => e.Time <= Time).OrderBy(e => e.Time).ToList();
            events.RemoveAll(due.Contains);
            foreach (Event e in due)
                e.Dispatch(this);
        }

        private static double Turn(double heading, ref double remaining, double maxDegrees)
        {
            double max = Utils.ToRadians(maxDegrees);
            double step = Math.Max(-max, Math.Min(max, remaining));
            remaining -= step;
            return Utils.NormalAbsoluteAngle(heading + step);
        }
    }

    // Thrown by the Execute() that passes the round's last turn, which ends Run()
    public class RoundEndedException : Exception
    {
    }
}
