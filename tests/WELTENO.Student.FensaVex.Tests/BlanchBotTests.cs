using System;
using Robocode;
using Robocode.Util;
using WELTENO.Student.States;
using Xunit;

namespace WELTENO.Student.Tests
{
    public class BlanchBotTests
    {
        [Fact]
        public void BattleLoopTurnsCowardAtLowEnergyAndCommandoAboveIt()
        {
            // Energy 9.99 must give Coward, and a scan scheduled for turn 0 must leave no Foe
            // record.
            var bot = Host.Place<BlanchBot>("Blanch", 4, energy: 9.99);
            bot.Schedule(0, Host.Scan("Foe", 90, 200));
            bot.RunRound();

            Assert.IsType<Coward>(bot.State);
            Assert.False(bot.IsAdjustGunForRobotTurn);
            Assert.False(bot.IsAdjustRadarForGunTurn);
            Assert.True(bot.GunTurnRemaining > 99000);
            Assert.False(bot.Enemies.ContainsKey("Foe"));
            // The bot's record of itself sits under its own name, at its own x.
            Assert.Equal(bot.X, bot.Enemies["Blanch"].Position.x);

            var healed = Host.Place<BlanchBot>("Healed", 20, energy: 5);
            var mate = Host.Place<BlanchBot>("Mate", 3);
            // Set from 5 to 50 at turn 3, healed must end in Commando; it runs first so that mate
            // gets its record as an ally.
            TeamRobot.MakeTeam(healed, mate);
            healed.Schedule(3, new EnergyChange(50));
            healed.RunRound();
            mate.RunRound();

            Assert.IsType<Commando>(healed.State);
            Assert.True(healed.IsAdjustGunForRobotTurn);
            Assert.True(mate.Enemies["Healed"].IsAlly);
        }

        [Fact]
        public void ScanningAnEnemyRecordsBroadcastsClosesInAndFires()
        {
            var bot = Host.Place<BlanchBot>("Blanch", 10);
            var mate = Host.Place<BlanchBot>("Mate", 3);
            TeamRobot.MakeTeam(bot, mate);
            bot.Schedule(1, Host.Scan("Mate", -90, 100));
            // Bearing 90 at 200 from a north-facing bot at (400, 300) gives x = 400 + 200 sin 90 =
            // 600 and y = 300 + 200 cos 90 = 300.
            bot.Schedule(2, Host.Scan("Foe", 90, 200, energy: 80));
            bot.RunRound();
            mate.RunRound();

            Enemy foe = bot.Enemies["Foe"];
            Assert.Equal(600, foe.Position.x, 6);
            Assert.Equal(300, foe.Position.y, 6);
            Assert.Equal(80, foe.Energy);
            Assert.False(foe.IsAlly);
            Assert.True(bot.Enemies["Mate"].IsAlly);
            Assert.Equal(2.6375, Assert.Single(bot.Shots), 6);
            Assert.Equal(90, bot.GunHeading, 6);
            Assert.NotEqual(0, bot.Velocity);
            Assert.Equal(80, mate.Enemies["Foe"].Energy);
        }

        [Fact]
        public void CowardSidestepsWhenTheNearestEnemyFires()
        {
            var fired = Host.Place<BlanchBot>("Fired", 6, energy: 5);
            fired.Schedule(1, Host.Scan("Foe", 0, 200, energy: 100));
            // Foe's energy falls by 2, a drop a bullet can cost, so Fired sidesteps; Hit's fall of
            // 10 is more than any bullet costs and must leave it at y 300.
            fired.Schedule(2, Host.Scan("Foe", 0, 200, energy: 98));
            var hit = Host.Place<BlanchBot>("Hit", 6, energy: 5);
            hit.Schedule(1, Host.Scan("Foe", 0, 200, energy: 100));
            hit.Schedule(2, Host.Scan("Foe", 0, 200, energy: 90));
            fired.RunRound();
            hit.RunRound();

            // Foe dead ahead: it turns right, the short way to 60 off Foe's bearing
            Assert.InRange(fired.Heading, 1, 60);
            Assert.NotEqual(300, fired.Y, 6);
            Assert.Single(fired.Shots);
            Assert.NotEqual(0, fired.GunTurnRemaining);
            Assert.Equal(300, hit.Y, 6);
        }

        [Fact]
        public void TeamMessageReplacesTheRecordButNotItsOwn()
        {
            var bot = Host.Place<BlanchBot>("Blanch", 3);
            var foe = new Enemy { Name = "Foe", Position = new Vector2(100, 100), IsAlive = true };
            var self = new Enemy { Name = "Blanch", Position = new Vector2(0, 0), IsAlive = true };
            bot.Schedule(1, Host.Scan("Foe", 90, 200));
            // The Foe record sent by Mate must replace the bot's own as that same object; one
            // under the bot's own name must not.
            bot.Schedule(2, new MessageEvent("Mate", foe));
            bot.Schedule(2, new MessageEvent("Mate", self));
            bot.RunRound();

            Assert.Same(foe, bot.Enemies["Foe"]);
            Assert.NotSame(self, bot.Enemies["Blanch"]);
        }

        [Fact]
        public void RobotDeathMarksTheRecordDeadAndIgnoresUnknownRobots()
        {
            var bot = Host.Place<BlanchBot>("Blanch", 4);
            bot.Schedule(1, Host.Scan("Foe", 90, 200));
            bot.Schedule(2, new RobotDeathEvent("Foe"));
            bot.Schedule(2, new RobotDeathEvent("Ghost"));
            bot.RunRound();

            Assert.False(bot.Enemies["Foe"].IsAlive);
            // With its only enemy dead the closest search finds none, and the death of an unseen
            // robot adds no record.
            Assert.Null(bot.FindClosestEnemy());
            Assert.False(bot.Enemies.ContainsKey("Ghost"));
        }

        [Fact]
        public void HittingARobotFiresAtEnemiesAndRamsWeakOnes()
        {
            // Hits a bot at y 20 with a robot dead ahead of the given name and energy; each hit
            // must change randomDistance from 200.
            BlanchBot Hit(string name, double energy)
            {
                var bot = Host.Place<BlanchBot>("Blanch", 12);
                bot.Y = 20;
                bot.Schedule(1, new HitRobotEvent(name, 0, energy));
                bot.RunRound();
                Assert.NotEqual(200, bot.randomDistance);
                return bot;
            }

            BlanchBot rammed = Hit("Foe", 3.6);
            // At 3.6 energy the enemy is rammed: one shot at power 3 and a move from y 20 to 43.
            Assert.Equal(3, Assert.Single(rammed.Shots));
            Assert.Equal(43, rammed.Y, 6);

            BlanchBot strong = Hit("Foe", 50);
            Assert.Single(strong.Shots);
            // At 50 the enemy gets one shot but no ram; a robot bearing the bot's own name draws
            // no shot.
            Assert.Equal(20, strong.Y, 6);

            Assert.Empty(Hit("Blanch", 1).Shots);
        }

        [Fact]
        public void HitByBulletVariesTravelOrTurnsTheIdleGunToTheShooter()
        {
            var commando = Host.Place<BlanchBot>("Commando", 3);
            commando.Schedule(1, new HitByBulletEvent(0));
            commando.RunRound();
            Assert.NotEqual(200, commando.randomDistance);

            var coward = Host.Place<BlanchBot>("Coward", 40, energy: 5);
            coward.Schedule(1, Host.Scan("Foe", 90, 200));
            coward.Schedule(30, new HitByBulletEvent(Utils.ToRadians(-90)));
            coward.RunRound();
            // Hit at turn 30 from 90 to the left, the coward's gun must end at its heading minus
            // 90, in radians within [0, 2pi).
            Assert.Equal(Utils.NormalAbsoluteAngle(Utils.ToRadians(coward.Heading - 90)), coward.GunHeadingRadians, 6);
        }

        [Fact]
        public void HittingAWallRunsOnlyFromACloseEnemy()
        {
            BlanchBot Wall(double enemyDistance)
            {
                var bot = Host.Place<BlanchBot>("Blanch", 45);
                bot.Schedule(1, Host.Scan("Foe", 90, enemyDistance));
                bot.Schedule(40, new HitWallEvent(Math.PI));
                bot.RunRound();
                return bot;
            }

            Assert.True(Wall(80).DistanceRemaining > 250);
            // A wall hit must start a run past 250 with Foe 80 away but leave no movement with Foe
            // 150 away.
            Assert.Equal(0, Wall(150).DistanceRemaining);
        }
    }
}
