/*
 * Static math functions for scripts, mostly thin wrappers around System.Math, grouped by Category
 * attributes. Most take and return double. Inputs that System.Math would reject with an exception,
 * such as negative digit counts, negative random bounds or a NaN sign, give NaN instead. Rounding
 * defaults to away from zero, and the RoundToEven overloads give banker's rounding. Random numbers
 * come from one lazily created generator per thread.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Provides script attributes for floating point operations, e.g. rounding etc. 
    /// </summary>
    public class MathEx
    {
        [System.ComponentModel.Category("Constants")]
        public const double E = System.Math.E;
        [System.ComponentModel.Category("Constants")]
        public const double PI = System.Math.PI;

        /// <summary>
        /// ThreadStatic gives each thread its own Random, created on first use, so concurrent calls
        /// need no locking. Any initializer here would run only on the first thread, which is why
        /// the methods check for null.
        /// </summary>
        [ThreadStatic]
        private static System.Random random;

        [System.ComponentModel.Category("Random Numbers")]
        public static double Random()
        {
            if (random == null)
                random = MiscHelpers.CreateNewRandom();
            return random.NextDouble();
        }

        [System.ComponentModel.Category("Random Numbers")]
        public static double RandomInt(int maxValue)
        {
            if (maxValue < 0)
                return Double.NaN; // not supported

            if (random == null)
                random = MiscHelpers.CreateNewRandom();
            return random.Next(maxValue);
        }

        [System.ComponentModel.Category("Random Numbers")]
        public static double RandomInt(double maxValue)
        {
            if (Double.IsNaN(maxValue)) return Double.NaN;
            // The cast truncates toward zero, so 5.9 becomes 5 (results 0 to 4) and -0.5 becomes
            // 0, which passes the check and gives 0.
            int iMaxValue = (int)maxValue;
            if (iMaxValue < 0)
                return Double.NaN; // not supported
            if (random == null)
                random = MiscHelpers.CreateNewRandom();
            return random.Next(iMaxValue);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Sin(double a)
        {
            return System.Math.Sin(a);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Sinh(double value)
        {
            return System.Math.Sinh(value);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Cos(double d)
        {
            return System.Math.Cos(d);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Cosh(double value)
        {
            return System.Math.Cosh(value);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Tan(double a)
        {
            return System.Math.Tan(a);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Tanh(double value)
        {
            return System.Math.Tanh(value);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Asin(double d)
        {
            return System.Math.Asin(d);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Acos(double d)
        {
            return System.Math.Acos(d);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Atan(double d)
        {
            return System.Math.Atan(d);
        }

        [System.ComponentModel.Category("Trigonometry")]
        public static double Atan2(double y, double x)
        {
            return System.Math.Atan2(y, x);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Abs(double value)
        {
            return System.Math.Abs(value);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Sign(double value)
        {
            // Math.Sign throws ArithmeticException on NaN. Returning NaN lets no-data values pass
            // through.
            if (Double.IsNaN(value)) return Double.NaN; // special case for DEMManager.Viewer.DEM
            return System.Math.Sign(value);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Ceiling(double a)
        {
            return System.Math.Ceiling(a);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Floor(double d)
        {
            return System.Math.Floor(d);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Round(double a)
        {
            return System.Math.Round(a, MidpointRounding.AwayFromZero); // we expect the "normal" rounding in Excel or arithmetic
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Round(double value, int digits)
        {
            if (digits < 0) return Double.NaN;
            if (digits > 15) digits = 15; // just clamp, so that people calling this function do not have to know the max. value: https://msdn.microsoft.com/en-us/library/zy060wz8(v=vs.110).aspx (15)
            return System.Math.Round(value, digits, MidpointRounding.AwayFromZero); // we expect the "normal" rounding in Excel or arithmetic
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double Round(double value, double ddigits)
        {
            if (Double.IsNaN(ddigits)) return Double.NaN;
            // The digit count is truncated, so 2.9 means 2 digits.
            int digits = (int)ddigits;
            if (digits < 0) return Double.NaN;
            if (digits > 15) digits = 15; // just clamp, so that people calling this function do not have to know the max. value: https://msdn.microsoft.com/en-us/library/zy060wz8(v=vs.110).aspx (15)
            return System.Math.Round(value, digits, MidpointRounding.AwayFromZero); // we expect the "normal" rounding in Excel or arithmetic
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double RoundToEven(double a)
        {
            return System.Math.Round(a);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double RoundToEven(double value, int digits)
        {
            if (digits < 0) return Double.NaN;
            if (digits > 15) digits = 15; // just clamp, so that people calling this function do not have to know the max. value: https://msdn.microsoft.com/en-us/library/zy060wz8(v=vs.110).aspx (15)
            return System.Math.Round(value, digits);
        }

        [System.ComponentModel.Category("Abs, Sign, Rounding")]
        public static double RoundToEven(double value, double ddigits)
        {
            if (Double.IsNaN(ddigits)) return Double.NaN;
            int digits = (int)ddigits;
            if (digits < 0) return Double.NaN;
            if (digits > 15) digits = 15; // just clamp, so that people calling this function do not have to know the max. value: https://msdn.microsoft.com/en-us/library/zy060wz8(v=vs.110).aspx (15)
            return System.Math.Round(value, digits);
        }

        [System.ComponentModel.Category("Exponential")]
        public static double LogE(double d)
        {
            // Natural logarithm: 0 gives -∞ and negative input gives NaN.
            return System.Math.Log(d);
        }

        [System.ComponentModel.Category("Exponential")]
        public static double Log(double a, double newBase)
        {
            return System.Math.Log(a, newBase);
        }

        [System.ComponentModel.Category("Exponential")]
        public static double Log10(double d)
        {
            return System.Math.Log10(d);
        }

        [System.ComponentModel.Category("Exponential")]
        public static double Exp(double d)
        {
            return System.Math.Exp(d);
        }

        [System.ComponentModel.Category("Exponential")]
        public static double Pow(double a, double exp)
        {
            return System.Math.Pow(a, exp);
        }

        [System.ComponentModel.Category("Exponential")]
        public static double Sqrt(double d)
        {
            // Negative input gives NaN.
            return System.Math.Sqrt(d);
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Max(double a, double b)
        {
            return System.Math.Max(a, b);
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Max(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            double result = a[0];
            for (int i = 1; i < a.Length; ++i)
                result = System.Math.Max(result, a[i]);
            return result;
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Min(double a, double b)
        {
            return System.Math.Min(a, b);
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Min(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            double result = a[0];
            for (int i = 1; i < a.Length; ++i)
                result = System.Math.Min(result, a[i]);
            return result;
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Mean(double a, double b)
        {
            return (a + b) * 0.5;
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Mean(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            double result = 0;
            foreach (double dtmp in a)
                result += dtmp;
            return result / a.Length;
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Sum(double a, double b)
        {
            return a + b;
        }

        [System.ComponentModel.Category("Min, Max, Mean, Sum")]
        public static double Sum(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            double result = 0;
            foreach (double dtmp in a)
                result += dtmp;
            return result;
        }

        [System.ComponentModel.Category("Arithmetic Operators")]
        public static double Modulo(double a, double b)
        {
            return a % b;
        }
    }
}
