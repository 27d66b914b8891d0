/*
 * Defines the hooks BlanchBot calls on its active behaviour: Init after a switch, Clear before
 * leaving, Run every turn, and the forwarded events and teammate records.
 */
using Robocode;

namespace WELTENO.Student.States
{
    public interface IState
    {
        BlanchBot MyRobot { get; set; }
        void Init();
        void Clear();
        void Run();
        void OnScannedRobot(ScannedRobotEvent e);
        void OnEnemyMessage(Enemy e);
        void OnHitByBullet(HitByBulletEvent e);
        void OnPaint(IGraphics graphics);
        void OnHitRobot(HitRobotEvent e);
        void OnBulletHit(BulletHitEvent e);
        void OnHitWall(HitWallEvent e);
    }
}
