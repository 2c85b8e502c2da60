/*
 * Adds raster no-data handling to the MathEx functions, with NaN as the no-data marker. IsNoData
 * and IsSet test for it. FirstSet returns the first real value. The Set variants of Max, Min, Mean
 * and Sum ignore NaN inputs and give NaN only when no input is set.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// <seealso cref="MathEx"/>
    /// </summary>
    public class RasterMathEx : MathEx
    {
        [System.ComponentModel.Category("Constants")]
        public const double NoData = Double.NaN;

        [System.ComponentModel.Category("NoData Checking")]
        public static bool IsNoData(double a)
        {
            return Double.IsNaN(a);
        }

        [System.ComponentModel.Category("NoData Checking")]
        public static bool IsSet(double a)
        {
            return !Double.IsNaN(a);
        }

        [System.ComponentModel.Category("NoData Checking")]
        public static double FirstSet(double a, double b)
        {
            // Only a is checked, so if both are NaN the result is b, which is also NaN.
            if (Double.IsNaN(a))
                return b;
            else
                return a;
        }

        [System.ComponentModel.Category("NoData Checking")]
        public static double FirstSet(params double[] a)
        {
            if (a == null || a.Length == 0)
                return Double.NaN;

            foreach (double dtmp in a)
            {
                if (!Double.IsNaN(dtmp))
                    return dtmp;
            }

            return Double.NaN;
        }

        #region MaxSet, MinSet, MeanSet, SumSet

        [System.ComponentModel.Category("Without NoData")]
        public static double MaxSet(double a, double b)
        {
            // NaN on one side gives the other value, and NaN on both sides gives NaN. MinSet,
            // MeanSet and SumSet follow the same pattern.
            if (Double.IsNaN(a)) return b;
            if (Double.IsNaN(b)) return a;
            return System.Math.Max(a, b);
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double MaxSet(params double[] a)
        {
            if (a == null || a.Length == 0)return Double.NaN;
            // Folds pairwise with MaxSet, so a NaN first element is replaced by the first set
            // value. Example: {NaN, 4, NaN, 9} gives 9.
            double result = a[0];
            for (int i = 1; i < a.Length; ++i)
                result = MaxSet(result, a[i]);
            return result;
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double MinSet(double a, double b)
        {
            if (Double.IsNaN(a)) return b;
            if (Double.IsNaN(b)) return a;
            return System.Math.Min(a, b);
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double MinSet(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            // Folds with MinSet, so NaN elements are skipped. Example: {NaN, 4, 2} gives 2.
            double result = a[0];
            for (int i = 1; i < a.Length; ++i)
                result = MinSet(result, a[i]);
            return result;
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double MeanSet(double a, double b)
        {
            if (Double.IsNaN(a)) return b;
            if (Double.IsNaN(b)) return a;
            return (a + b) * 0.5;
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double MeanSet(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            double result = 0;
            // Counts only the set values, so the divisor excludes no-data. Example: {2, NaN, 4}
            // gives 6 / 2 = 3, where MathEx.Mean would give NaN.
            int iSetCnt = 0;

            foreach (double dtmp in a)
            {
                if (!Double.IsNaN(dtmp))
                {
                    result += dtmp;
                    ++iSetCnt;
                }
            }

            // No set values (all NaN) gives NaN rather than 0 / 0.
            if (iSetCnt > 0)
                return result / iSetCnt;

            return Double.NaN;
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double SumSet(double a, double b)
        {
            if (Double.IsNaN(a)) return b;
            if (Double.IsNaN(b)) return a;
            return a + b;
        }

        [System.ComponentModel.Category("Without NoData")]
        public static double SumSet(params double[] a)
        {
            if (a == null || a.Length == 0) return Double.NaN;
            double result = 0;
            // The counter only tells "no set values" apart from a sum of 0. Example: {NaN, NaN}
            // gives NaN, while {0, NaN} gives 0.
            int iSetCnt = 0;

            foreach (double dtmp in a)
            {
                if (!Double.IsNaN(dtmp))
                {
                    result += dtmp;
                    ++iSetCnt;
                }
            }

            if (iSetCnt > 0)
                return result;

            return Double.NaN;
        }

        #endregion MaxSet, MinSet, MeanSet, SumSet
    }
}
