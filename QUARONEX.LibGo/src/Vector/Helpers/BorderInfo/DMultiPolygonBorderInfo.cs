/*
 * Merges the border statistics of several polygons into one ring-level summary. The summary holds
 * a pixel-count-weighted mean per plane, the summed pixel count and the union of the touch flags.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public class DMultiPolygonBorderInfo
{
    public readonly DSinglePolygonBorderInfo[] ExRingInfos;

    public DMultiPolygonBorderInfo(DSinglePolygonBorderInfo[] exRingInfos)
    {
        ExRingInfos = exRingInfos;
        // A null array is replaced by an empty one, so Length can be read without a null check.
        if (ExRingInfos == null) ExRingInfos = [];
    }

    public DRingBorderInfo? getBorderInfo()
    {
        // Returns null when there are no polygons or the first is null. A single polygon's own
        // merged info is returned unchanged.
        if (ExRingInfos.Length == 0) return null;
        if (ExRingInfos[0] == null) return null;

        if (ExRingInfos.Length == 1) return ExRingInfos[0].getBorderInfo();

        // The plane count is taken from the first polygon's exterior ring.
        int planeCnt = ExRingInfos[0].ExRingInfo.MeanOfBorder.planeCnt;

        var meanOfBorder = new PixelVal(false, planeCnt);
        int totalBorderPixelCount = 0;
        var touchesBorder = new DRingBorderInfo.TouchInfo();

        foreach (var exRingInfo in ExRingInfos)
        {
            var ringBorderInfo = exRingInfo?.getBorderInfo();
            if (ringBorderInfo is null) continue;

            var borderPixelCount = ringBorderInfo.borderPixelCount;
            var borderMean = ringBorderInfo.MeanOfBorder;
            var touches = ringBorderInfo.touchesBorder;

            for (var plane = 0; plane < planeCnt; plane++)
                meanOfBorder[plane] += borderPixelCount * borderMean[plane];

            totalBorderPixelCount += borderPixelCount;

            touchesBorder.top |= touches.top;
            touchesBorder.bottom |= touches.bottom;
            touchesBorder.right |= touches.right;
            touchesBorder.left |= touches.left;
        }

        // With no border pixels, the sums are left undivided.
        if (totalBorderPixelCount > 0)
            for (var plane = 0; plane < planeCnt; plane++)
                meanOfBorder[plane] /= totalBorderPixelCount;

        return new DRingBorderInfo(meanOfBorder, totalBorderPixelCount, touchesBorder);
    }
}
