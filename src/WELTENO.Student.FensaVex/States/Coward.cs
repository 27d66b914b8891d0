/*
 * Evades while energy is 9.99 or below. Init lets the gun and radar turn with the body and starts
 * a long gun spin that carries the radar. On each scan it turns roughly side-on to the nearest
 * record and dodges when that record's DeltaEnergy is in (0, 3]. It then fires with linear lead
 * and reverses the gun sweep. When hit with the gun idle, it swings the gun toward the shot's
 * bearing.
 */
using System;
using Robocode;
using Robocode.Util;

namespace WELTENO.Student.States
{
	public class Coward : BaseState, IState
    {
        private Random rand = new Random();


        public Coward(BlanchBot robot)
        {
            MyRobot = robot;
        }

        public override void Init()
        {
            MyRobot.IsAdjustGunForRobotTurn = false;
            MyRobot.IsAdjustRadarForGunTurn = false;
            MyRobot.SetTurnGunRight(99999);
        }

        public override void Run()
        {
        }

        public override void OnScannedRobot(ScannedRobotEvent e)
        {
            Enemy closestEnemy = MyRobot.FindClosestEnemy();
            MyRobot.Out.WriteLine("Closest: " + closestEnemy?.Name);
            if (closestEnemy == null)
            {
                MyRobot.SetTurnGunRight(360);
            }
            else
            {
                // Example: a bearing of 30 with movementDirection 1 gives 30 + 90 - 30 = 90
                // degrees; ahead is 0, so the robot only turns.
                double angle = MathStuff.DegreesToRadians(closestEnemy.BearingDegrees + 90 - 30 * MyRobot.movementDirection);
                MyRobot.TurnMoveAndAvoidWallsRadians(angle, 0);

                if (closestEnemy.DeltaEnergy > 0 && closestEnemy.DeltaEnergy <= 3)
                {
                    double val = rand.NextDouble() > .5 ? 1 : -1;
                    // Moves a quarter of the distance plus 25 (100 at 300 units) forward or back
                    // at random, through the wall-avoiding helper.
                    MyRobot.TurnMoveAndAvoidWallsRadians(0, (closestEnemy.Distance / 4 + 25f) * val);

            
                }

                MyRobot.LinearTargeting(e);

                // Alternating the sign makes each full-circle gun sweep reverse across the last
                // target.
                MyRobot.gunDirection = -MyRobot.gunDirection;

                MyRobot.SetTurnGunRight(360 * MyRobot.gunDirection);
            }
        }

        public override void OnHitByBullet(HitByBulletEvent e)
        {
            if(MyRobot.GunTurnRemaining == 0)
            {
                // Converts the bullet's body-relative bearing into a gun turn: body heading minus
                // gun heading plus bearing, normalized to at most 180 degrees.
                double bearing = Utils.NormalRelativeAngleDegrees(MyRobot.Heading - MyRobot.GunHeading + e.Bearing);

                MyRobot.SetTurnGunRight(bearing);
            }
        }
    }
}
