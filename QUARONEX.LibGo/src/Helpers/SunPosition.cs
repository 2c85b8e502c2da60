using System;

namespace QUARONEX.LibGo.Helpers
{
    public static class SunPosition
    {
        private const double Deg2Rad = Math.PI / 180.0;
        private const double Rad2Deg = 1.0 / Deg2Rad;

        /// <summary>
        /// Calculates the sun's azimuth and altitude based on date and time in utc time zone.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="azimuth"></param>
        /// <param name="altitude"></param>
        public static void CalculateSunPosition(DateTime dateTime,
                                                double latitude,
                                                double longitude,
                                                out double azimuth,
                                                out double altitude)
        {
            // Days elapsed since 2000-01-01 12:00:00 Greenwich Mean Time (GMT) and calculate timeOfDay
            var days = 367 * dateTime.Year - (int) (1.75 * (dateTime.Year +
                                                            (int) ((dateTime.Month + 9.0) / 12.0))) +
                       (int) (275.0 * dateTime.Month / 9.0) + dateTime.Day - 730531.5; // 730531.5 = 367 * 2000 - (int) (1.75 * (2000 + (int)((1 + 9.0)/12.0))) + (int) (275.0 * 1 / 9.0) + 1 - 0.5
            // Hours since midnight of the given date, including fractions. The code does not
            // convert the time, so it must already be UTC.
            var timeOfDay = dateTime.TimeOfDay.TotalHours;
            var f = days / (365.25 * 100); // centuries since start if 01.01.2000

            // calculate degree of sidereal time measured along the equator from Greenwich hour circle
            var theta = (6.6974 + 2400.0513 * f + 1.0027379092558308 * timeOfDay) * 15 + longitude;

            // average longitude of the sun, corrected for the aberration of light
            var tao = (days + timeOfDay / 24.0) / 36525.0; // days from 01.01.2000 12:00 to 01.01.2100; 36525.0 = 365.25 * 100
            // L and G are normalized into 0..2π by CorrectAngle, so a large tao (many centuries
            // away) still gives a valid angle.
            var L = CorrectAngle(Deg2Rad * (280.466 + 36000.77 * tao));
            // average anomaly of the sun
            var G = CorrectAngle(Deg2Rad * (357.529 + +35999.05 * tao));

            // calculate sunLongitude on the elliptic path of the sun
            var sigma = Deg2Rad *
                        ((1.915 - 0.005 * tao) * Math.Sin(G) + 0.02 * Math.Sin(2.0 * G));
            
            // ecliptic longitude of sun which is a corrected longitude of real sun position under pure elliptic hypothesis
            var lambda = CorrectAngle(L + sigma); // unit: radians; range:  0~2PI

            // True obliquity of the ecliptic (corrected Earth's axis angle)
            var e = (23.439 - 0.013 * tao) * Deg2Rad;

            // declination
            var alpha = Math.Atan2(Math.Cos(e) * Math.Sin(lambda), Math.Cos(lambda));
            // Declination from the ecliptic longitude lambda and the obliquity e, both in radians.
            var delta = Math.Asin(Math.Sin(lambda) * Math.Sin(e));

            // hour angle
            var angleH = CorrectAngle(theta * Deg2Rad) - alpha;
            // Puts the hour angle into the range -π..π so that cos and sin below use the short way
            // round the circle.
            if (angleH > Math.PI)
            {
                angleH -= 2 * Math.PI;
            }

            // final results
            altitude = Math.Asin(Math.Sin(latitude * Deg2Rad) * Math.Sin(delta) +
                                 Math.Cos(latitude * Deg2Rad) * Math.Cos(delta) * Math.Cos(angleH));
            var az1 = -Math.Sin(angleH);
            var az2 = Math.Tan(delta) * Math.Cos(latitude * Deg2Rad) - Math.Sin(latitude * Deg2Rad) * Math.Cos(angleH);
            // Atan only gives -π/2..π/2. The quadrant checks below use the signs of az1 and az2 to
            // move the result into 0..2π. If az2 is 0, the division gives ±infinity and Atan
            // returns ±π/2.
            azimuth = Math.Atan(az1 / az2);
            if (az2 < 0)
            {
                azimuth += Math.PI;
            }
            else if (az1 < 0)
            {
                azimuth += 2 * Math.PI;
            }

            // Both outputs are returned in degrees. Altitude lies in -90..90, and azimuth normally
            // lies in 0..360.
            altitude *= Rad2Deg;
            azimuth *= Rad2Deg;
        }

        /// <summary>
        /// Maps a radian angle into 0..2π. Example: -π/2 gives 2π - π/2 = 3π/2. An angle of exactly
        /// 2π is returned unchanged. A negative exact multiple of 2π gives 2π, not 0.
        /// </summary>
        private static double CorrectAngle(double angleInRadians)
        {
            if (angleInRadians < 0)
            {
                return 2 * Math.PI - Math.Abs(angleInRadians) % (2 * Math.PI);
            }
            else if (angleInRadians > 2 * Math.PI)
            {
                return angleInRadians % (2 * Math.PI);
            }

            return angleInRadians;
        }
    }
}
