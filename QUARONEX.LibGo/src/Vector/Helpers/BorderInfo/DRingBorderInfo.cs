/*
 * Holds border statistics for one ring: a per-plane mean of border pixel values, the border pixel
 * count and which of four sides the ring touches. To interpolate, callers clear an accumulator,
 * let addInterpolatedValueAt add weighted values and a running weight total, and then divide by
 * that total.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public partial class DRingBorderInfo
{
    public readonly int borderPixelCount;

    // Border group info
    private readonly double[][]? borderValues;
    private readonly int[]? borderGroupsPixelCount;
    private readonly DVector2[]? borderPixels;

    public readonly TouchInfo touchesBorder;
    /// <summary>
    /// Stays -1 unless set by the constructor, which copies borderPixelCount into it.
    /// </summary>
    public readonly int totalBorderPixelCount = -1;

    public DRingBorderInfo(PixelVal _meanOfBorder, int _borderPixelCount, TouchInfo _touchesBorder)
    {
        MeanOfBorder = _meanOfBorder;
        borderPixelCount = _borderPixelCount;
        totalBorderPixelCount = borderPixelCount;
        touchesBorder = _touchesBorder;
    }

    public PixelVal MeanOfBorder { get; }

    /// <summary>
    /// Averages each plane separately; an empty plane gives 0 and a null array gives null. For
    /// example, plane values 2, 4 and 9 give 5.
    /// </summary>
    private static PixelVal? computeMeanOfBorder(List<double>[] borderValues)
    {
        if (borderValues is null) return null;

        var res = new double[borderValues.Length];
        for (var i = 0; i < borderValues.Length; i++)
        {
            double cur = 0;
            var curPlane = borderValues[i];
            foreach (var curVal in curPlane) cur += curVal;
            if (curPlane.Count > 0) cur /= curPlane.Count;
            res[i] = cur;
        }

        return new PixelVal(res);
    }

    /// <summary>
    /// Overwrites vals, so its length decides how many planes are interpolated. Returns false, with
    /// all zeros, when no weight was added.
    /// </summary>
    public bool getInterpolatedValueAt(double[] vals, DVector2 pos)
    {
        int cnt = vals.Length;
        for (int i = 0; i < cnt; i++) vals[i] = 0;

        double wSum = 0;
        addInterpolatedValueAt(vals, ref wSum, pos);

        if (wSum > 0)
        {
            for (int i = 0; i < cnt; i++) vals[i] /= wSum;
            return true;
        }

        return false;
    }

    public bool getInterpolatedValueAt(DVector2 pos, out double val)
    {
        val = 0;
        double wSum = 0;
        addInterpolatedValueAt(ref val, ref wSum, pos);

        if (wSum > 0)
        {
            val /= wSum;
            return true;
        }

        return false;
    }

    /// <summary>
    /// These values are public, static and writable, so changing one affects every instance in the
    /// process.
    /// </summary>
    public static int MIN_PIXELS_PER_GROUP = 8;
    public static int MAX_GROUP_CNT = 2000;
    public static int MAX_GROUP_DIF = 3;

    public static bool INCREASE_MAX_GROUP_DIF_IF_TOO_MANY_GROUPS = false;

    /// <summary>
    /// Unpacks a bit mask into four side flags: 1 is top, 2 is bottom, 4 is right and 8 is left, so
    /// 5 sets top and right.
    /// </summary>
    public struct TouchInfo
    {
        private const int itop = 1;
        private const int ibottom = 2;
        private const int iright = 4;
        private const int ileft = 8;
        public bool top, bottom, right, left;

        public TouchInfo(int v)
        {
            top = (v & itop) != 0;
            bottom = (v & ibottom) != 0;
            right = (v & iright) != 0;
            left = (v & ileft) != 0;
        }
    }
}
