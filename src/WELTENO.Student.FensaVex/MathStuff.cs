/*
 * Static angle and interpolation helpers in radians, whose normalisation relies on the remainder
 * operator keeping the dividend's sign.
 */
using System;
using Robocode;

namespace WELTENO.Student
{
    public class MathStuff
    {
        public static readonly double two_PI = 2 * Math.PI;
        public static double Lerp(double a, double b, double t)
        {
            // Equal to a + (b - a) × t: t = 0 gives a and t = 1 gives b.
            return a + b * t - a * t;
        }

        public static double normalAbsoluteAngle(double angle)
        {
            // The remainder keeps the sign of angle, so negatives get one 2π added: -π/2 becomes
            // 3π/2.
            return (angle %= two_PI) >= 0 ? angle : (angle + two_PI);
        }

        public static double normalRelativeAngle(double angle)
        {
            // Maps into [-π, π): 3π/2 becomes -π/2.
            if ((angle %= two_PI) >= 0)
            {
                return (angle < Math.PI) ? angle : angle - two_PI;
            }
            return

                (angle >= -Math.PI) ? angle : angle + two_PI;
        }

        public static double RadiansToDegrees(double radians)
        {
            return (180 / Math.PI) * radians;
        }

        public static double DegreesToRadians(double degrees)
        {
            return (Math.PI /180) * degrees;
        }

        public static double NormalizeBearing(double angle)
        // converts the angle to normalized angle
        {
            // Any angle other than exactly π is shifted by one full turn, down when above π and up
            // otherwise.
            if (angle != Math.PI)
            {
                angle += (angle > Math.PI) ? (-1 * two_PI) : two_PI;
            }

            return angle;
        }


    }
}
