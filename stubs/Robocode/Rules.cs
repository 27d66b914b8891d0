// Stand-in for Robocode's robocode.dll: the rules and angle helpers the robots call.
using System;

namespace Robocode
{
    public static class Rules
    {
        /// <summary>
        /// Power goes in unclamped in this stub, unlike Robocode, which first clamps it to 0.1
        /// through 3.
        /// </summary>
        public static double GetBulletSpeed(double power) => 20 - 3 * power;
    }
}

namespace Robocode.Util
{
    public static class Utils
    {
        private const double TwoPi = 2 * Math.PI;

        // to [0, 2pi)
        public static double NormalAbsoluteAngle(double angle)
        {
            angle %= TwoPi;
            return angle < 0 ? angle + TwoPi : angle;
        }

        // to [-pi, pi)
        public static double NormalRelativeAngle(double angle)
        {
            angle = NormalAbsoluteAngle(angle);
            return angle >= Math.PI ? angle - TwoPi : angle;
        }

        // to [-180, 180)
        public static double NormalRelativeAngleDegrees(double angle) => ToDegrees(NormalRelativeAngle(ToRadians(angle)));

        public static double ToRadians(double degrees) => degrees * Math.PI / 180;

        public static double ToDegrees(double radians) => radians * 180 / Math.PI;
    }
}
