using System;

namespace QUARONEX.LibGo.Helpers
{
    public readonly struct DegreeMinuteSecond
    {
        public readonly int Sign;
        public readonly int AbsDegrees;
        public readonly int Minutes;
        public readonly double Seconds;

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

        public DegreeMinuteSecond(double decimalDegree, int roundSeconds = -1)
        {
            // As in DegreeMinute, rounding is done in seconds before the split, so 59.9995
            // seconds rounded to 3 digits carry over into the next minute and degree.
            double sec = decimalDegree * 3600;
            if (roundSeconds > -1) sec = Math.Round(sec, roundSeconds);
            Sign = Math.Sign(sec);
            sec = Math.Abs(sec);

            AbsDegrees = ((int)sec) / 3600;
            Minutes = (((int)sec) - AbsDegrees * 3600) / 60;
            Seconds = sec - AbsDegrees * 3600 - Minutes * 60;
        }
    }
}
