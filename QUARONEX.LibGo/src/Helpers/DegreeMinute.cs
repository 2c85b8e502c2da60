/*
 * Splits a decimal angle into a sign, whole degrees and leftover minutes; Degrees gives the whole
 * degrees as text with a leading minus for negatives.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    public readonly struct DegreeMinute
    {
        public readonly int Sign;
        public readonly int AbsDegrees;
        public readonly double Minutes;

        public string Degrees
        {
            get
            {
                if (Sign < 0)                
                    return "-" + AbsDegrees.ToString();                
                else                 
                    return AbsDegrees.ToString();                
            }
        }

        public DegreeMinute(int sign, int absDegrees, double minutes)
        {
            this.Sign = sign;
            this.AbsDegrees = absDegrees;
            this.Minutes = minutes;
        }

        /// <summary>
        /// Works in minutes so that rounding applies to them. For -12.5 with roundMinutes 0, min is
        /// -750, Sign -1, AbsDegrees 12 and Minutes 30. Sign becomes 0 when the rounded minutes are
        /// zero.
        /// </summary>
        public DegreeMinute(double decimalDegree, int roundMinutes=-1)
        {
            double min = decimalDegree * 60;
            if(roundMinutes>-1) min = Math.Round(min,roundMinutes);
            Sign = Math.Sign(min);
            min = Math.Abs(min);

            AbsDegrees = ((int) (min)) / 60;
            Minutes = min - (AbsDegrees * 60);
        }
    }
}
