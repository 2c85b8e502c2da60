/*
 * Combines the border statistics of a polygon's exterior ring with those of its interior rings.
 * getBorderInfo folds them into a single DRingBorderInfo. The interpolation methods let every ring
 * add into one shared accumulator before a single division by the total weight, so rings that add
 * more weight count for more.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public class DSinglePolygonBorderInfo
{
    public readonly DRingBorderInfo? ExRingInfo;
    public readonly ImmutableArray<DRingBorderInfo?> InRingInfos;

    public IndexRange indexRange;

    public DSinglePolygonBorderInfo(DRingBorderInfo? exRingInfo, ImmutableArray<DRingBorderInfo?> inRingInfos)
    {
        ExRingInfo = exRingInfo;
        InRingInfos = inRingInfos;
        // A default array becomes empty, so Length and foreach work on it.
        if (InRingInfos.IsDefault) InRingInfos = ImmutableArray<DRingBorderInfo?>.Empty;
    }

    public DRingBorderInfo? getBorderInfo()
    {
        // With no exterior info, or with no interior rings, the exterior info is returned as it
        // is.
        if (ExRingInfo == null || InRingInfos.Length == 0) return ExRingInfo;

        int planeCnt = ExRingInfo.MeanOfBorder.planeCnt;
        var meanOfBorder = ExRingInfo.MeanOfBorder;
        var newMeanOfBorder = new PixelVal(false, planeCnt);
        // Only the exterior ring's touch flags are kept; interior rings do not add to them.
        var touchesBorder = ExRingInfo.touchesBorder;
        int totalBorderPixelCount = ExRingInfo.borderPixelCount;

        // Means are weighted by pixel count: an exterior of 40 pixels at 10 and an interior of 10
        // pixels at 0 give 400 / 50 = 8.
        for (int pn = 0; pn < planeCnt; pn++) newMeanOfBorder[pn] += totalBorderPixelCount * meanOfBorder[pn];

        foreach (var borderInfo in InRingInfos)
        {
            // Missing interior infos are skipped and add no pixels.
            if (borderInfo == null) continue;
            int cnt = borderInfo.borderPixelCount;
            meanOfBorder = borderInfo.MeanOfBorder;
            for (int pn = 0; pn < planeCnt; pn++) newMeanOfBorder[pn] += cnt * meanOfBorder[pn];

            totalBorderPixelCount += cnt;
        }

        if (totalBorderPixelCount > 0)
            for (int pn = 0; pn < planeCnt; pn++)
                newMeanOfBorder[pn] /= totalBorderPixelCount;

        return new DRingBorderInfo(newMeanOfBorder, totalBorderPixelCount, touchesBorder);
    }

    /// <summary>
    /// Needs a non-null exterior info; null interior infos contribute nothing.
    /// </summary>
    public void addInterpolatedValueAt(double[] vals, ref double wSum, DVector2 pos)
    {
        ExRingInfo!.addInterpolatedValueAt(vals, ref wSum, pos);
        foreach (var borderInfo in InRingInfos)
            borderInfo?.addInterpolatedValueAt(vals, ref wSum, pos);
    }

    [SafeMultiRef]
    public void addInterpolatedValueAt(ref double val, ref double wSum, DVector2 pos)
    {
        ExRingInfo!.addInterpolatedValueAt(ref val, ref wSum, pos);
        foreach (var borderInfo in InRingInfos)
            borderInfo?.addInterpolatedValueAt(ref val, ref wSum, pos);
    }

    /// <summary>
    /// Clears vals first, then divides the summed contributions by the weight total. False means no
    /// ring added weight and vals stays zero.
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
}
