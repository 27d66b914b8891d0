using System;
using System.IO;
using System.Linq;
using Robocode;
using Robocode.Util;
using Xunit;

namespace WELTENO.Student.Tests
{
    public class DorvorixBoidTests
    {
        private static DorvorixBoid Boid(int turns, StringWriter log, double energy = 100, int others = 1)
        {
            var boid = Host.Place<DorvorixBoid>("Boid", turns, energy, others);
            boid.Out = log;
            return boid;
        }

        private static string[] States(StringWriter log)
        {
            // Keeps the lines that start with "State: " and strips that seven-character prefix, so
            // the names come back in logged order.
            return log.ToString().Split('\n').Where(l => l.StartsWith("State: ")).Select(l => l.Trim().Substring(7)).ToArray();
        }

        // The boid backs 8 before its first scan, so a scan at turn 1 puts Foe at (600, 292)
        private static void ScanFoe(DorvorixBoid boid)
        {
            boid.Schedule(1, Host.Scan("Foe", 90, 200));
        }

        [Fact]
        public void BattleLoopAimsAtTheTargetFiresAndSteers()
        {
            var log = new StringWriter();
            var boid = Boid(30, log);
            ScanFoe(boid);
            boid.RunRound();

            // Gun heading plus its pending turn is where the gun will point; it must lie within 3
            // degrees of the compass bearing to Foe, as Atan2(dx, dy) measures clockwise from
            // north.
            double aim = boid.GunHeading + boid.GunTurnRemaining;
            double expected = MathStuff.RadiansToDegrees(Utils.NormalAbsoluteAngle(Math.Atan2(600 - boid.X, 292 - boid.Y)));
            Assert.InRange(Utils.NormalRelativeAngleDegrees(aim - expected), -3, 3);
            // The first shot must be at power 3, the boid must have moved off y 300, and every
            // logged state must be Healthy.
            Assert.Equal(3, boid.Shots.First());
            Assert.NotEqual(300, boid.Y);
            Assert.All(States(log), s => Assert.Equal("HealthyState", s));

            // Foe turned right 40 over the 10 turns between its scans: projected on at 4 a turn it curves
            // right and the gun leads it; taken as 40 a turn it would circle close to where it was seen
            var turning = Boid(11, new StringWriter());
            turning.Schedule(1, Host.Scan("Foe", 90, 200, headingDegrees: 90, velocity: 8));
            turning.Schedule(11, Host.Scan("Foe", 90, 200, headingDegrees: 130, velocity: 8));
            turning.RunRound();
            // The lead is the final aim measured from 90 right of the boid's heading, the bearing
            // Foe was scanned at.
            double lead = Utils.NormalRelativeAngleDegrees(turning.GunHeading + turning.GunTurnRemaining - turning.Heading - 90);
            Assert.InRange(lead, 15, 60);

            // Nothing scanned: momentum alone keeps it backing straight down the field
            var alone = Boid(12, new StringWriter(), others: 0);
            alone.RunRound();
            Assert.Equal(0, alone.Heading);
            Assert.Equal(400, alone.X, 6);
        }

        [Fact]
        public void StatesFollowEnergyAndFiring()
        {
            var woundedLog = new StringWriter();
            var wounded = Boid(6, woundedLog, energy: 20);
            wounded.Schedule(3, new EnergyChange(30.5));
            wounded.RunRound();
            // Energy 20 logs Wounded for three turns; the change to 30.5 at turn 3 shows first in
            // the fourth logged state.
            Assert.Equal(new[] { "WoundedState", "WoundedState", "WoundedState", "HealthyState" }, States(woundedLog).Take(4));

            var lonelyLog = new StringWriter();
            var lonely = Boid(60, lonelyLog);
            lonely.Schedule(42, Host.Scan("Foe", 90, 200));
            lonely.RunRound();
            string[] states = States(lonelyLog);
            // Indexes count from zero: the 41st logged state is still Healthy and the 42nd Lonely;
            // after the scan it must fire and end Healthy.
            Assert.Equal("HealthyState", states[40]);
            Assert.Equal("LonelyState", states[41]);
            Assert.NotEmpty(lonely.Shots);
            Assert.Equal("HealthyState", states.Last());
        }

        [Fact]
        public void ScanningTurnsTheRadarTowardsTheEnemyScannedLongestAgo()
        {
            var boid = Boid(3, new StringWriter(), others: 2);
            boid.Schedule(1, Host.Scan("Old", -45, 200));
            boid.Schedule(2, Host.Scan("New", 135, 200));
            boid.RunRound();

            // right 45 a turn until the turn-2 scan, then left towards Old
            Assert.Equal(45, MathStuff.RadiansToDegrees(boid.RadarHeadingRadians), 6);
        }

        [Fact]
        public void RobotDeathDropsTheTarget()
        {
            var boid = Boid(30, new StringWriter());
            ScanFoe(boid);
            boid.Schedule(2, new RobotDeathEvent("Foe"));
            boid.RunRound();

            // Foe dies at turn 2, one turn after its only scan, so no shot must follow in the 30
            // turns.
            Assert.Empty(boid.Shots);
        }
    }
}
