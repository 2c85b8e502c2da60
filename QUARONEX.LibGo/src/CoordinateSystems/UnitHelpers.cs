/*
 * Classifies length and area units as metric or degree-based, and formats a length or area as text
 * in a chosen unit. Each method switches on the unit enum. The formatters take metres or square
 * metres for the metric units, rescale to the target unit and throw for any unit they do not list.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public static class UnitHelpers
    {
        public static bool IsMetricMeasure(this UnitLengthAbbr unit)
        {
            switch (unit)
            {
                // Degree-based units are non-metric. Any unlisted unit falls to default and counts
                // as metric.
                case UnitLengthAbbr.DD:
                case UnitLengthAbbr.DM:
                case UnitLengthAbbr.DMS:
                    return false;
                case UnitLengthAbbr.mm:
                case UnitLengthAbbr.cm:
                case UnitLengthAbbr.m:
                case UnitLengthAbbr.km:
                default:
                    return true;
            }
        }

        public static bool IsMetricMeasure(this UnitAreaAbbr unit)
        {
            // Only DD2 counts as non-metric. Any other area unit, listed or not, returns true.
            switch (unit)
            {
                case UnitAreaAbbr.DD2:
                    return false;
                case UnitAreaAbbr.m2:
                case UnitAreaAbbr.ha:
                case UnitAreaAbbr.km2:
                default:
                    return true;
            }
        }

        /// <summary>
        /// mm, cm and km divide the metre value by the unit's size in metres, so 0.0123 as mm
        /// prints "12.3". The degree units take the value as decimal degrees.
        /// </summary>
        public static string GetLengthString(double value, UnitLengthAbbr unit)
        {
            // Sign is dropped, so only magnitudes are formatted. Formatting uses the current
            // culture's decimal separator.
            value = Math.Abs(value);

            switch (unit)
            {
                case UnitLengthAbbr.mm:
                    return (value / 0.001).ToString("0.###");
                case UnitLengthAbbr.cm:
                    return (value / 0.01).ToString("0.##");
                case UnitLengthAbbr.m:
                    return value.ToString("0.##");
                case UnitLengthAbbr.km:
                    return (value / 1000).ToString("0.##");
                case UnitLengthAbbr.DD:
                    // Rounds to three significant digits through GetNiceNumber. The long format
                    // string avoids showing trailing zeros or switching to exponent notation for
                    // small angles.
                    return value.GetNiceNumber(3).ToString("0.##########################");
                case UnitLengthAbbr.DM:
                    {
                        DegreeMinute value2 = new(value, 3);
                        // Degrees print as stored and minutes with up to three decimals.
                        return $"{value2.Degrees}° {value2.Minutes:0.###}'";
                    }
                case UnitLengthAbbr.DMS:
                    {
                        DegreeMinuteSecond value2 = new(value, 3);
                        return $"{value2.Degrees}° {value2.Minutes}' {value2.Seconds:0.###}\"";
                    }
                default:
                    // Unlike IsMetricMeasure, which accepts any unit, an unlisted unit here
                    // throws.
                    throw new Exception($"Invalid unit {unit}");
            }
        }

        public static string GetAreaString(double value, UnitAreaAbbr unit)
        {
            // As with lengths, only the magnitude is formatted.
            value = Math.Abs(value);

            switch (unit)
            {
                case UnitAreaAbbr.m2:
                    return value.ToString("0.##");
                case UnitAreaAbbr.ha:
                    // One hectare is 10,000 m². Example: 25,000 m² prints as "2.5".
                    return (value / 10000).ToString("0.##");
                case UnitAreaAbbr.km2:
                    // One square kilometre is 1,000,000 m², so 2,500,000 m² prints as "2.5".
                    return (value / 1000000).ToString("0.##");
                case UnitAreaAbbr.DD2:
                    return value.GetNiceNumber(3).ToString("0.##########################");
                default:
                    throw new Exception($"Invalid unit {unit}");
            }
        }
    }
}
