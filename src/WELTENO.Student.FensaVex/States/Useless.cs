/*
 * Moves by summing pushes from points of interest, then heads for the resulting point. Each turn
 * GetActiveForces gathers a ForceVector2 for every other living record, with allies weaker, for
 * recent hit positions, and for the nearest point on each wall. MotionPlanning applies them one
 * after another to the current position, clamps the result and steps toward it. Scans fire with
 * linear lead only at the nearest record. Run calls Execute itself after queuing movement and a
 * radar sweep.
 */
using System.Collections.Generic;
using System.Drawing;
using Robocode;
using Robocode.Util;
using Color = System.Drawing.Color;

namespace WELTENO.Student.States
{
    internal class Useless : BaseState, IState
    {
        private List<ForceVector2> activeForces = new List<ForceVector2>();

        public List<ForceVector2> ShotForces = new List<ForceVector2>();

        public Useless(BlanchBot baseBot)
        {
            MyRobot = baseBot;
        }

        public override void Init()
        {
            MyRobot.IsAdjustGunForRobotTurn = true;
            MyRobot.IsAdjustRadarForGunTurn = true;
            MyRobot.TurnRadarRight(360);
        }


        public override void OnHitByBullet(HitByBulletEvent e)
        {
            // Marks the spot where the hit landed with power 5000 for 30 calls of GetActiveForces.
            ShotForces.Add(new ForceVector2(MyRobot.Position.x, MyRobot.Position.y, 5000) { AffectTurn = 30 });
        }

        public override void OnScannedRobot(ScannedRobotEvent e)
        {
            Enemy closestEnemy = MyRobot.FindClosestEnemy();
            if (closestEnemy == null)
                return;

            if(closestEnemy.Name == e.Name)
            {
                MyRobot.LinearTargeting(e);
            }
        }

        public override void Run()
        {
            MotionPlanning();

            MyRobot.SetTurnRadarLeft(360);

            MyRobot.Execute();
        }

        private const double wallMargin = 19;

        internal virtual List<ForceVector2> GetActiveForces()
        {
            var forces = new List<ForceVector2>();

            // ENEMY FORCES
            foreach (Enemy enemy in MyRobot.Enemies.Values)
            {
                // The robot's own record is excluded by name; allies push with 2750 and all others
                // with 5250.
                if (enemy.IsAlive && enemy.Name != MyRobot.Name)
                {
                    var f = new ForceVector2(enemy.Position.x, enemy.Position.y, enemy.IsAlly? 2750 : 5250);
                    forces.Add(f);
                }
            }

            // SHOT FORCES
            if (ShotForces.Count > 0)
            {
                foreach (ForceVector2 shotForce in ShotForces)
                {
                    forces.Add(shotForce);
                    // Each call counts a shot force down once, and FindAll keeps only those still
                    // positive, so AffectTurn 30 lasts 30 calls. Only the objects change during
                    // the loop, not the list itself.
                    shotForce.AffectTurn--;
                }

                ShotForces = ShotForces.FindAll(b => b.AffectTurn > 0);
            }


            // WALL FORCES
            int wallForce = 6000;
            // Each wall source sits at the wall point nearest the robot, so it pushes only
            // perpendicular to that wall. At x = 100 in an 800-wide field, the left wall gives 0.6
            // and the right wall about 0.012.
            var wallRight = new ForceVector2(MyRobot.BattleFieldWidth, MyRobot.Y, wallForce);
            var wallLeft = new ForceVector2(0, MyRobot.Y, wallForce);
            var wallTop = new ForceVector2(MyRobot.X, MyRobot.BattleFieldHeight, wallForce);
            var wallBottom = new ForceVector2(MyRobot.X, 0, wallForce);

            forces.Add(wallRight);
            forces.Add(wallLeft);
            forces.Add(wallTop);
            forces.Add(wallBottom);


            return forces;
        }

		

		private void MotionPlanning()
		{


            // Position builds a new Vector2, so Force changing nextPos in place never touches the
            // robot's coordinates.
            Vector2 nextPos = MyRobot.Position;
            activeForces.Clear();
            activeForces = GetActiveForces();


            // The forces are applied in sequence, each to the point already shifted by the ones
            // before it.
            foreach (var force in activeForces)
                nextPos = force.Force(force, nextPos);

            preventWall(ref nextPos);

            MyRobot.MoveToPoint(nextPos);
		}

		/// <summary>
		/// Clamps the target to between 19 and 981 on both axes; the upper bound is fixed and does
		/// not depend on BattleFieldWidth or BattleFieldHeight.
		/// </summary>
		private void preventWall(ref Vector2 nextPos)
		{
			//assuming robot's height/width ~ 40       
            if (nextPos.x <= wallMargin)
                nextPos.x = wallMargin;
            if (nextPos.x >= 981)
                nextPos.x = 981;

            if (nextPos.y <= wallMargin)
                nextPos.y = wallMargin;
            if (nextPos.y >= 981)
                nextPos.y = 981;
		}

	}
}
