/*
 * Represents a 2D point or offset with public mutable fields, supporting distance and subtraction.
 * Its bearings follow Robocode's convention: 0 points along +y and angles grow toward +x.
 */
using System;


namespace WELTENO.Student
{
    // Serializable so that records holding positions can be broadcast to teammates
    [Serializable]
    public class Vector2
    {

		public double magnitude 
		{ 
			get
			{
				return Math.Sqrt(x * x + y * y);
			}
		} 

		public double x = 0f;
		public double y = 0f;

		public Vector2(double x, double y)
		{
			this.x = x;
			this.y = y;
		}

		public static double Distance (Vector2 a, Vector2 b)
		{
			return (a - b).magnitude;
		}



        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
			return new Vector2(a.x - b.x, a.y - b.y);
        }

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.x, -a.y);
		}

		/// <summary>
		/// Returns a compass bearing in degrees from the arcsine of the x offset over the distance,
		/// corrected per quadrant. (1,1) gives 45 and (-1,1) gives 360 - 45 = 315. When either
		/// offset is exactly zero no branch matches and the result is 0.
		/// </summary>
		public static double GetAbsBearing(Vector2 self, Vector2 other)
		{
			Vector2 p = other - self;
			double hyp = Distance(self, other);

			double a = MathStuff.RadiansToDegrees(Math.Asin(p.x / hyp));

			double abs = 0;

			//q1
			if (p.x > 0 && p.y > 0)
				abs = a;
			//q2
			else if (p.x < 0 && p.y > 0)
				abs = 360 + a;

			//q3
			else if (p.x > 0 && p.y < 0)
				abs = 180 - a;

			//Q4
			else if (p.x < 0 && p.y < 0)
				abs = 180 - a;


			return abs;
		}

		public static double GetBearingRadians(Vector2 self, Vector2 other)
		{
            // Converts the math angle, counterclockwise from +x, to a clockwise-from-north one. An
            // offset of (0,1) gives 0 and (1,0) gives pi/2; results lie in (-pi/2, 3pi/2].
            double angle = Math.PI/2 - Math.Atan2(other.y - self.y, other.x - self.x);
			return angle;
		}
    }
}
