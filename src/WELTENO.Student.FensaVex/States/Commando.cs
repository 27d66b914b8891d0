/*
 * Attacks while energy is above 9.99. Each turn it sweeps the radar through a full blocking
 * circle. For each non-teammate scan it orbits the target, points the radar at it and fires with
 * linear lead. Getting hit or ramming varies the orbit leg length.
 */
using System;
using Robocode;
using Robocode.Util;


namespace WELTENO.Student.States
{
	internal class Commando : BaseState, IState
    {
        public Commando(BlanchBot robot)
        {
            MyRobot = robot;
        }

		public override void Init()
		{
            // Keeps the gun's heading independent of body turns so that CloseIn's turning does not
            // disturb the aim.
            MyRobot.IsAdjustGunForRobotTurn = true;
		}

		public override void Run()
		{
            // Blocking call: the whole 2 pi sweep completes inside Run, before BlanchBot's loop
            // calls Execute.
            MyRobot.TurnRadarRightRadians(2 * Math.PI);
		}

        public override void OnScannedRobot(ScannedRobotEvent e)
        {
            if(MyRobot.IsTeammate(e.Name))
            {
                // dont shoot teammates
                return;
            }

            MyRobot.CloseIn(e);
            MyRobot.AdjustRadar(e);

				AimAndFire(e);

            // At 6 energy or less, CloseIn runs a second time for the same scan, which advances
            // turnFactor again and replaces the queued body turn.
            if(e.Energy <= 6)
            {
				MyRobot.CloseIn(e);
				return;
			}
        }

        public override void OnHitByBullet(HitByBulletEvent e)
        {
            MyRobot.RandomizeMovement();
        }

        public override void OnHitRobot(HitRobotEvent e)
        {
            MyRobot.RandomizeMovement();
            base.OnHitRobot(e);
        }

        private void AimAndFire(ScannedRobotEvent e)
		{
            MyRobot.LinearTargeting(e);
		}

		private void AimAndFire(ScannedRobotEvent e, double absoluteBearing)
		{
            MyRobot.CircularTargeting(e, absoluteBearing);
		}



	}
}
