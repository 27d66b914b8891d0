/*
 * Treats a point as a source of push whose strength falls with the square of distance. Force moves
 * the given point by Power divided by the squared distance, opposite the direction of the
 * normalized bearing from the source to the point. It changes that point in place and returns the
 * same object.
 */
using System;
using Robocode;
using Robocode.Util;

namespace WELTENO.Student
{
    public class ForceVector2 : Vector2
    {
		public double Power { get; set; }

		public int AffectTurn { get; set; }

		public ForceVector2(double x, double y, double power) : base(x, y)
		{
			this.x = x;
			this.y = y;
			this.Power = power;
		}

		/// <summary>
		/// With forceReducer 2, a power of 5000 at 100 units gives 0.5; at distance 0 the result is
		/// infinite.
		/// </summary>
		private double GetForce (Vector2 self, Vector2 other, double forceReducer)
        {
            double force = Power / Math.Pow(Vector2.Distance(self, other), forceReducer);

            return force;
        }

    public Vector2 Force (Vector2 self, Vector2 other)
        {
            double forceReducer = 2.0;
            double force = GetForce(self, other, forceReducer);
            double angle = MathStuff.NormalizeBearing(Vector2.GetBearingRadians(self, other));


		
            // The second argument is modified in place, so the caller's object changes as well as
            // the returned reference.
            other.x -= Math.Sin(angle) * force;
            other.y -= Math.Cos(angle) * force;

            return other;
        }
    }
}
