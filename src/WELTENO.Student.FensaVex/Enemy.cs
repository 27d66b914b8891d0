/*
 * Holds per-robot tracking data as a serializable record of settable properties, using the
 * System.Numerics Vector2 for position; only DeltaEnergy is computed.
 */
using System;
using System.Numerics;
using Robocode;
using Robocode.Util;

namespace WELTENO.Student
{
    [Serializable]
    public class Enemy
    {
        public string Name { get; set; }

        public Vector2 Position { get; set; }

        public double Distance { get; set; }


        public bool IsAlly { get; set; }



        public double Energy { get; set; }

        public double Velocity { get; set; }


        public double PreviousEnergy { get; set; }


        /// <summary>
        /// Previous minus current, so a drop from 100 to 97 gives 3, and a gain gives a negative
        /// value.
        /// </summary>
        public double DeltaEnergy { get { return PreviousEnergy - Energy; } }


        public double HeadingRadians { get; set; }

        public double HeadingDegrees { get; set; }

        public double PreviousHeading { get; set; }

        public double BearingRadians { get; set; }

        public double BearingDegrees { get; set; }

        public bool IsAlive { get; set; }

    }
}
