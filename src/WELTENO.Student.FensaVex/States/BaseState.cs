/*
 * Supplies default behaviour that the concrete states override selectively: most hooks do nothing,
 * while collisions, wall hits and idle turns get shared reactions. Subclass constructors must set
 * MyRobot before any hook runs, and Clear discards the robot's pending events when BlanchBot
 * switches states.
 */
using System;
using Robocode.Util;
using Robocode;
using WELTENO.Student.States;

namespace WELTENO.Student
{
	public abstract class BaseState : IState
	{
        private Random rand = new Random();
		public virtual BlanchBot MyRobot { get; set; }

		public void Clear()
		{
			MyRobot.ClearAllEvents();
		}

		public virtual void Init()
		{
		}

		public virtual void OnBulletHit(BulletHitEvent e)
		{
		}

		public virtual void OnEnemyMessage(Enemy e)
		{
		}

		public virtual void OnHitByBullet(HitByBulletEvent e)
		{
		}

		/// <summary>
		/// Against a non-teammate, aims at the collision bearing and queues a power-3 shot. If the
		/// rammed robot has 3.6 energy or less, the blocking Back and Ahead calls bump it and also
		/// carry out the queued turn and fire.
		/// </summary>
		public virtual void OnHitRobot(HitRobotEvent e)
		{
            if(!MyRobot.IsTeammate(e.Name))
            {
                double angle = MyRobot.HeadingRadians + e.BearingRadians;
                MyRobot.SetTurnGunRightRadians(
                        Utils.NormalRelativeAngle(angle - MyRobot.GunHeadingRadians)
                        );
                MyRobot.SetFire(3);
                if(e.Energy <= 3.6)
                {
                    MyRobot.Back(25);
                    MyRobot.Ahead(25);
                }
            }
		}

		/// <summary>
		/// Acts only when the nearest record is within 100 units and no move is pending. Turning by
		/// the negated wall bearing puts a wall at bearing 90 directly behind, then a leg of 300 to
		/// 600 units is queued.
		/// </summary>
		public virtual void OnHitWall(HitWallEvent e)
		{
            Enemy closestEnemy = MyRobot.FindClosestEnemy();
            if(closestEnemy != null && closestEnemy.Distance < 100 && MyRobot.DistanceRemaining == 0)
            {
                MyRobot.SetTurnRight(-e.Bearing);
                MyRobot.SetAhead((rand.NextDouble() + 1) * 300);
            }
		}

		public virtual void OnPaint(IGraphics graphics)
		{
		}

		public virtual void OnScannedRobot(ScannedRobotEvent e)
		{
		}

		/// <summary>
		/// When idle, moves forward or backward at random: a quarter of the nearest record's
		/// distance plus 25 (125 at 400 units), or 25 to 325 units with no record in range.
		/// </summary>
		public virtual void Run()
		{
			if (MyRobot.DistanceRemaining == 0)
			{
                // Move a distance based on the closest enemy, if no enemies, wander
				Enemy e = MyRobot.FindClosestEnemy();
                double val = e == null ? rand.NextDouble() * 1200 / 4 + 25f : e.Distance / 4 + 25f;
                int sign = rand.NextDouble() > 0.5 ? 1 : -1;
                MyRobot.SetAhead(val * sign);
			}
		}
	}
}
