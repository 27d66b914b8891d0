using System.IO;
using Robocode;
using Robocode.Util;

namespace WELTENO.Student.Tests
{
    // The host's part: sets the scene on the stand-in and builds the events it hands over
    internal static class Host
    {
        // A robot at (400, 300) facing north on an 800 x 600 field
        public static T Place<T>(string name, int turns, double energy = 100, int others = 1) where T : TeamRobot, new()
        {
            // Robots log nothing unless a test sets Out itself.
            return new T { Name = name, X = 400, Y = 300, Energy = energy, Turns = turns, Others = others, Out = TextWriter.Null };
        }

        public static ScannedRobotEvent Scan(string name, double bearingDegrees, double distance, double energy = 100, double headingDegrees = 0, double velocity = 0)
        {
            // Tests give angles in degrees, which this converts to the radians the event takes.
            // The bearing is relative to the robot's heading.
            return new ScannedRobotEvent(name, energy, Utils.ToRadians(bearingDegrees), distance, Utils.ToRadians(headingDegrees), velocity);
        }
    }

    // The engine changing a robot's energy at a turn, as bullets do
    internal class EnergyChange : Event
    {
        private readonly double energy;

        public EnergyChange(double energy)
        {
            this.energy = energy;
        }

        protected override void Dispatch(TeamRobot robot)
        {
            // Sets the energy outright rather than adding to it: EnergyChange(50) leaves 50.
            robot.Energy = energy;
        }
    }
}
