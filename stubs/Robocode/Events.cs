// Stand-in for Robocode's robocode.dll: the events a host hands to a robot, with what the robots read.
using Robocode.Util;

namespace Robocode
{
    public abstract class Event
    {
        // The turn the host hands the event over
        public long Time { get; internal set; }

        protected internal abstract void Dispatch(TeamRobot robot);
    }

    public class ScannedRobotEvent : Event
    {
        public ScannedRobotEvent(string name, double energy, double bearingRadians, double distance, double headingRadians, double velocity)
        {
            Name = name;
            Energy = energy;
            BearingRadians = bearingRadians;
            Distance = distance;
            HeadingRadians = headingRadians;
            Velocity = velocity;
        }

        public string Name { get; }
        public double Energy { get; }
        public double BearingRadians { get; }
        public double Bearing => Utils.ToDegrees(BearingRadians);
        public double Distance { get; }
        public double HeadingRadians { get; }
        public double Heading => Utils.ToDegrees(HeadingRadians);
        public double Velocity { get; }

        protected internal override void Dispatch(TeamRobot robot) => robot.OnScannedRobot(this);
    }

    public class HitByBulletEvent : Event
    {
        public HitByBulletEvent(double bearingRadians)
        {
            Bearing = Utils.ToDegrees(bearingRadians);
        }

        /// <summary>
        /// Only the bearing in degrees is kept here; Robocode's HitByBulletEvent also gives the
        /// bullet, its power, the shooter's name and the bearing in radians.
        /// </summary>
        public double Bearing { get; }

        protected internal override void Dispatch(TeamRobot robot) => robot.OnHitByBullet(this);
    }

    public class HitRobotEvent : Event
    {
        public HitRobotEvent(string name, double bearingRadians, double energy)
        {
            Name = name;
            BearingRadians = bearingRadians;
            Energy = energy;
        }

        public string Name { get; }
        public double BearingRadians { get; }
        public double Energy { get; }

        protected internal override void Dispatch(TeamRobot robot) => robot.OnHitRobot(this);
    }

    public class HitWallEvent : Event
    {
        public HitWallEvent(double bearingRadians)
        {
            Bearing = Utils.ToDegrees(bearingRadians);
        }

        public double Bearing { get; }

        protected internal override void Dispatch(TeamRobot robot) => robot.OnHitWall(this);
    }

    public class BulletHitEvent : Event
    {
        /// <summary>
        /// Carries no data in this stub, whereas Robocode's BulletHitEvent names the robot hit and
        /// gives its energy and the bullet.
        /// </summary>
        protected internal override void Dispatch(TeamRobot robot) => robot.OnBulletHit(this);
    }

    public class RobotDeathEvent : Event
    {
        public RobotDeathEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }

        protected internal override void Dispatch(TeamRobot robot) => robot.OnRobotDeath(this);
    }

    public class MessageEvent : Event
    {
        public MessageEvent(string sender, object message)
        {
            Sender = sender;
            Message = message;
        }

        public string Sender { get; }
        public object Message { get; }

        protected internal override void Dispatch(TeamRobot robot) => robot.OnMessageReceived(this);
    }

    // Nothing is painted here; the robots only pass it on
    public interface IGraphics
    {
    }
}
