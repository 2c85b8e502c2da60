/*
 * Moves a DateTime by a signed count of one chosen unit, dispatching to the matching DateTime Add
 * method.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    public static class IntervalUnitExtensions
    {
        public static DateTime AddInterval(this DateTime dateTime, int interval, TimeIntervalUnit unit)
        {
            switch (unit)
            {
                case TimeIntervalUnit.Year:
                    // AddYears and AddMonths clamp the day to the target month's length, so Feb 29
                    // plus one year gives Feb 28, and Jan 31 plus one month gives Feb 28 or 29.
                    return dateTime.AddYears(interval);
                case TimeIntervalUnit.Month:
                    return dateTime.AddMonths(interval);
                case TimeIntervalUnit.Day:
                    return dateTime.AddDays(interval);
                case TimeIntervalUnit.Hour:
                    return dateTime.AddHours(interval);
                case TimeIntervalUnit.Minute:
                    return dateTime.AddMinutes(interval);
                case TimeIntervalUnit.Second:
                    return dateTime.AddSeconds(interval);
                // Any unit not matched by a case above ends up here and is treated as
                // milliseconds.
                default: // milli-seconds
                    return dateTime.AddMilliseconds(interval);
            }
        }
    }
}
