/*
 * Base class for per-row script expressions: a subclass overrides GetValue, and the typed
 * accessors call it and convert its result. Every accessor catches all exceptions and turns null,
 * DBNull, a result that is the row object itself, and a double NaN into a missing value (null or
 * NaN) instead of an error. The geometry helpers of GeometryEx come with it through inheritance.
 */
using System;
using QUARONEX.LibGo.Vector;
using System.Globalization;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Can be used as base class for scripting. Access geometry and attributes of a feature.
    /// </summary>
    public abstract class FeatureExpression<T> : GeometryEx
        where T : class
    {
        /// <summary>
        /// The default throws NotSupportedException. The accessors catch every exception, so an
        /// expression without an override gives null or NaN from them rather than failing.
        /// </summary>
        public virtual object GetValue(T row)
        {
            throw new NotSupportedException();
        }

        public virtual string GetValueAsString(T row)
        {
            try
            {
                object value = GetValue(row);
                // A double NaN counts as no value and gives null, not the text "NaN".
                if (value is double)
                {
                    double dValue = (double)value;
                    if (Double.IsNaN(dValue))
                        return null;
                }

                // A result that is the row instance itself is treated like null or DBNull, as no
                // value.
                if (value != null && !ReferenceEquals(value, row) && !ReferenceEquals(value, DBNull.Value))
                {
                    string text = value as string;

                    // Strings are returned as they are. Other types go through ToString, which for
                    // numbers uses the current culture, so 1.5 can come out as "1,5".
                    return text ?? value.ToString();
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Gives NaN for every missing, unparsable, unconvertible or infinite result, so callers
        /// test with Double.IsNaN rather than catching exceptions.
        /// </summary>
        public double GetValueAsDouble(T row)
        {
            try
            {
                object value = GetValue(row);
                if (value != null && !ReferenceEquals(value, row) && !ReferenceEquals(value, DBNull.Value))
                {
                    string text = value as string;
                    if (text != null)
                    {
                        // Text is parsed with Double.TryParse under the current culture. Empty,
                        // whitespace or unparsable text falls through to NaN.
                        if (!String.IsNullOrWhiteSpace(text) && Double.TryParse(text, out double result))
                            return result;
                    }
                    else
                    {
                        double result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                        if (!Double.IsInfinity(result))
                            return result;
                    }
                }
            }
            catch { }

            return Double.NaN;
        }

        /// <summary>
        /// Same rules as GetValueAsDouble, but for float, with Single.NaN as the missing value.
        /// </summary>
        public float GetValueAsFloat(T row)
        {
            try
            {
                object value = GetValue(row);
                if (value is double)
                {
                    double dValue = (double)value; // no direct convert to float, because the handling is not the same (e.g. overflow checks)
                    if (Double.IsNaN(dValue))
                        return Single.NaN;
                }

                if (value != null && !ReferenceEquals(value, row) && !ReferenceEquals(value, DBNull.Value))
                {
                    string text = value as string;
                    if (text != null)
                    {
                        if (!String.IsNullOrWhiteSpace(text) && Single.TryParse(text, out float result))
                            return result;
                    }
                    else // convert to float, if possible
                    {
                        // A double outside float range converts to infinity, for example 1e39 to
                        // +∞, which the check below rejects so the result is NaN.
                        float result = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                        if (!Single.IsInfinity(result))
                            return result;
                    }
                }
            }
            catch { }

            return Single.NaN;
        }

        /// <summary>
        /// Splits decimal degrees into a DegreeMinuteSecond value, and roundSeconds is passed
        /// through unchanged. It is an instance method, so scripts can call it without naming the
        /// type.
        /// </summary>
        public DegreeMinuteSecond GetDMS(double decimalDegree, int roundSeconds = 3)
        {
            return new DegreeMinuteSecond(decimalDegree, roundSeconds);
        }
    }
}
