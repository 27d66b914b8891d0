// Does the Robocode host's part on the stand-in in stubs/Robocode: sets the scene, hands each robot
// the scans of the others, runs each robot's Run() for a number of turns and prints what it did.
using System;
using System.IO;
using System.Linq;
using Robocode;
using Robocode.Util;
using WELTENO.Student;

// Every robot gets this turn count, and the summary below reports it.
const int Turns = 100;

var commando = new BlanchBot { Name = "Blanch1", X = 200, Y = 150, Energy = 100 };
// Same class as Blanch1, set apart only by its low energy.
var coward = new BlanchBot { Name = "Blanch2", X = 200, Y = 450, HeadingRadians = Math.PI / 2, Energy = 8 };
var boid = new DorvorixBoid { Name = "Dorvorix", X = 400, Y = 500, HeadingRadians = Math.PI, Energy = 100 };
// Foe is only placed: it is not a robot of this project
var foe = new TeamRobot { Name = "Foe", X = 600, Y = 300, HeadingRadians = Math.PI / 2, Energy = 100 };

TeamRobot[] team = { commando, coward, boid };
TeamRobot.MakeTeam(team);

foreach (TeamRobot robot in team)
{
    robot.Turns = Turns;
    // The three robots each one sees: its two teammates and Foe.
    robot.Others = 3;
    // Discards the robots' own logs so that only the summary below is printed.
    robot.Out = TextWriter.Null;

    // Scans worked out from the positions set above, handed in turn 1 before any robot has turned or moved
    foreach (TeamRobot other in team.Append(foe).Where(r => r != robot))
    {
        double dx = other.X - robot.X, dy = other.Y - robot.Y;
        // Atan2(dx, dy) measures clockwise from north, as headings do. Subtracting the robot's
        // heading makes it a bearing in [-pi, pi).
        double bearing = Utils.NormalRelativeAngle(Math.Atan2(dx, dy) - robot.HeadingRadians);
        // Velocity 0 because no robot has moved yet.
        robot.Schedule(1, new ScannedRobotEvent(other.Name, other.Energy, bearing, Math.Sqrt(dx * dx + dy * dy), other.HeadingRadians, 0));
    }
}

// One robot after another; a BlanchBot's broadcasts reach the teammates that run after it
foreach (TeamRobot robot in team)
    robot.RunRound();

Console.WriteLine($"After {Turns} turns on an 800 x 600 field, Foe placed at ({foe.X}, {foe.Y}):");
foreach (TeamRobot robot in team)
{
    string shots = string.Join(", ", robot.Shots.Select(p => p.ToString("0.####")));
    Console.WriteLine($"{robot.Name} ({robot.GetType().Name}): fired {robot.Shots.Count} shot(s) [{shots}], " +
        $"ended at ({robot.X:0}, {robot.Y:0}) facing {robot.Heading:0}, gun {robot.GunHeading:0}, energy {robot.Energy:0.##}");

    if (robot is BlanchBot bot)
    {
        Console.WriteLine($"  state {bot.State.GetType().Name}; records:");
        foreach (Enemy e in bot.Enemies.Values)
            Console.WriteLine($"    {e.Name} at ({e.Position.x:0}, {e.Position.y:0}), {(e.IsAlly ? "ally" : "enemy")}");
    }
}
