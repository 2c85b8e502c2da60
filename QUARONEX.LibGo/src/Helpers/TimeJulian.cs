using System;

namespace QUARONEX.LibGo.Helpers
{
    public class TimeJulian
    {
        public readonly double JulianDays;

        private Cached<DateTime>? cachedTime;

        public static DateTime GetCalendarDate(double julianDays)
        {
            //Julian date represents the decimal day fraction since January 1, 4713 BC Greenwich noon
            //The (+0.5) is added to accommodate fractional dates that start at 0.5.
            var julian = julianDays + 0.5;
            int A, B, C, D, E;
            int Z;
            double F, alpha;

            // Z is the integer day and F is the fraction of the day in hours.
            Z = (int) Math.Floor(julian);
            F = (julian - Z) * 24;
            // 2299161 is the Gregorian switchover day. Before it, no century correction is
            // applied.
            if (Z < 2299161)
            {
                A = Z;
            }
            else
            {
                alpha = Math.Floor(((Z - 1867216.25)) / 36524.25);
                A = Z + 1 + (int) alpha - (int) Math.Floor(alpha / 4);
            }

            var B1 = A + 1524;
            C = (int) Math.Floor((B1 - 122.1) / 365.25);
            D = (int) Math.Floor(365.25 * C);
            E = (int) Math.Floor((B1 - D) / 30.6001);
            A = B1 - D - (int) Math.Floor(30.6001 * E);
            B = E < 14 ? E - 1 : E - 13;

            // B is the month 1..12 and C becomes the year. Months 1 and 2 belong to the following
            // year in this scheme.
            C = B < 3 ? C - 4715 : C - 4716;

            var hour = (int) Math.Floor(F);
            var fmin = (F - hour) * 60;
            var min = (int) Math.Floor(fmin);
            var sec = (fmin - min) * 60;

            var days = DateTime.DaysInMonth(C, B);
            var dateTime =
                (new DateTime(C, B, A, hour, min, 0, DateTimeKind.Utc))
                .AddSeconds(sec);
            return dateTime;
        }

        /// <summary>
        /// See <see cref="TimeJulian"/> for a class that wraps the result of this function.
        /// Uses the convention where the 4 digits in the year are used to identify the beginning of the year,
        /// e.g. January 1, 2012 would be 2012 + 1 day of year.  The fractional part of the day are found by adding
        /// the hour+minutes+seconds.
        /// </summary>
        /// <param name="year">year</param>
        /// <returns>Julian date</returns>
        public static double GetJulianDateOfYear(double year)
        {
            // The Julian date of day 0 of the year, i.e. Dec 31 of the year before, 0h. Adding a
            // day-of-year of 1 then gives Jan 1.
            year--;

            //Determine if the year is in the Julian or Gregorian calendar
            long A, B;
            var tmp = (long) Math.Floor(year / 100.0);
            A = tmp;
            tmp = A / 4;
            // Gregorian century correction, B = 2 - A + A/4. It is applied for every year,
            // including Julian-calendar ones.
            B = 2 - A + tmp;

            var julian = Math.Floor(365.25 * year);
            julian = julian + 428 + 1720994.5 + B;

            return julian;
        }

        public static double GetJulianDateOfEpoch(double epoch)
        {
            //Retrieve the epoch year and day (epoch year is stored in 
            //the 1000's, so divide by 1000 to get it back in normal time)
            var decimalEpoch = Math.Floor(epoch * 0.001);

            //Retrieve day number as a prefraction from the full epoch
            //(day number is stored as the non-decimal part)
            var totalDays = (epoch * 0.001 - decimalEpoch) * (double) 1e3;

            //Now determine the actual year (epochs before 57 are in the next century).
            if (decimalEpoch < 57)
            {
                //2000s
                decimalEpoch = decimalEpoch + 2000;
            }
            else
            {
                //1900s
                decimalEpoch = decimalEpoch + 1900;
            }

            //Set the Julian day
            var julian = GetJulianDateOfYear(decimalEpoch) + totalDays;

            return julian;
        }

        /// <summary>
        /// DayOfYear is 1-based, which pairs with GetJulianDateOfYear returning day 0. The DateTime
        /// Kind is ignored.
        /// </summary>
        public static TimeJulian FromDateTime(DateTime time)
        {
            var days = (time.DayOfYear) +
                       (time.Hour + (time.Minute + (time.Second + (time.Millisecond / (double) 1000)) / 60) /
                        60) / 24;
            var jd = GetJulianDateOfYear(time.Year) + days;
            return new TimeJulian(jd);
        }

        public static TimeJulian FromEpoch(double epoch)
        {
            var jd = GetJulianDateOfEpoch(epoch);
            return new TimeJulian(jd);
        }

        public static TimeJulian FromJulianSecond(double julianSecond)
        {
            return new TimeJulian(julianSecond / (24 * 60 * 60));
        }

        public TimeJulian(double julianDays)
        {
            this.JulianDays = julianDays;
        }

        public double GetJulianDateInSecond()
        {
            return JulianDays * 24 * 60 * 60;
        }

        public DateTime Time
        {
            get
            {
                if (cachedTime == null)
                {
                    // The converted date is computed on first access and cached. Concurrent first
                    // reads may each compute it, but they give the same value.
                    cachedTime = GetCalendarDate(JulianDays);
                }

                return cachedTime.Value;
            }
        }
    }
}
