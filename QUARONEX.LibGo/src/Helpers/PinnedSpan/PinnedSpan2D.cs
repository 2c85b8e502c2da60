/*
 * Samples and summarises 2D pinned rasters addressed as Pointer + x * Stride.X + y * Stride.Y. The
 * checked bilinear sample drops neighbours that are out of bounds or no-data and renormalises the
 * remaining weights. The unchecked forms for float, vector and double grids read all four
 * neighbours directly. The statistics and histogram methods walk an inclusive index extent row by
 * row, skipping either a given no-data value or NaN, and feed every remaining pixel to a
 * SimpleStatsCreator or a histogram. The overloads taking NoDataInfo only choose which of those
 * two filters applies.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static unsafe class PinnedSpan2D
{
    /// <summary>
    /// Blends the four pixels around p, keeping only neighbours that are inside the image and not
    /// equal to noDataVal, then divides by the sum of the kept weights so missing neighbours do not
    /// pull the result toward zero. For p = (2.25, 5.5) the weights are 0.375, 0.125, 0.375 and
    /// 0.125; if neighbour (3, 5) is no-data, wsum becomes 0.875. When wsum is not above threshold,
    /// noDataVal is returned, and wsum is reported in either case.
    /// </summary>
    public static float GetBilinear(this in PinnedSpan2D<float> image, in Vector2 p, out float wsum, float noDataVal, float threshold = 0.1f)
    {
        int b0 = (int)p.X;
        int b1 = (int)p.Y;

        int b2 = b0 + 1;
        int b3 = b1 + 1;

        float wb2 = p.X - b0;
        float wb0 = 1 - wb2;
        float wb3 = p.Y - b1;
        float wb1 = 1 - wb3;

        float res = 0.0f;
        wsum = 0.0f;

        // This base pointer may lie outside the image; it is dereferenced only after IsValidIndex
        // accepts each neighbour.
        float* pixels = image.Pointer + (b0 * image.Stride.X + b1 * image.Stride.Y);

        if (image.IsValidIndex(b0, b1))
        {
            float val = *pixels;
            if (val != noDataVal)
            {
                float weight = wb0 * wb1;
                wsum += weight;
                res += weight * val;
            }
        }

        if (image.IsValidIndex(b2, b1))
        {
            float val = *(pixels + image.Stride.X);
            if (val != noDataVal)
            {
                float weight = wb2 * wb1;
                wsum += weight;
                res += weight * val;
            }
        }

        if (image.IsValidIndex(b0, b3))
        {
            float val = *(pixels + image.Stride.Y);
            if (val != noDataVal)
            {
                float weight = wb0 * wb3;
                wsum += weight;
                res += weight * val;
            }
        }

        if (image.IsValidIndex(b2, b3))
        {
            float val = *(pixels + image.Stride.X + image.Stride.Y);
            if (val != noDataVal)
            {
                float weight = wb2 * wb3;
                wsum += weight;
                res += weight * val;
            }
        }

        if (wsum > threshold)
            return res / wsum;

        return noDataVal;
    }

    /// <summary>
    /// Unchecked bilinear sample in which wb0/wb1 are the X weights and wb2/wb3 the Y weights. Each
    /// row pair is blended along X, then the two rows are blended along Y. All four neighbours, up
    /// to (b0 + 1, b1 + 1), must lie inside the image, and p must be non-negative for the int cast
    /// to act as a floor.
    /// </summary>
    public static float GetBilinearUnsafe(this in PinnedSpan2D<float> image, in Vector2 p)
    {
        var b0 = (int)p.X;
        var b1 = (int)p.Y;

        var wb1 = p.X - b0;
        var wb0 = 1 - wb1;
        var wb3 = p.Y - b1;
        var wb2 = 1 - wb3;

        var pixels = image.Pointer + (b0 * image.Stride.X + b1 * image.Stride.Y);

        return wb2 * (wb0 * pixels[0] + wb1 * *(pixels + image.Stride.X)) //
            + wb3 * (wb0 * *(pixels + image.Stride.Y) + wb1 * *(pixels + image.Stride.X + image.Stride.Y));
    }

    /// <summary>
    /// Same blend as the float overload, applied to both Vector2 components.
    /// </summary>
    public static Vector2 GetBilinearUnsafe(this in PinnedSpan2D<Vector2> image, in Vector2 p)
    {
        var b0 = (int)p.X;
        var b1 = (int)p.Y;

        var wb1 = p.X - b0;
        var wb0 = 1 - wb1;
        var wb3 = p.Y - b1;
        var wb2 = 1 - wb3;

        var pixels = image.Pointer + (b0 * image.Stride.X + b1 * image.Stride.Y);

        return wb2 * (wb0 * pixels[0] + wb1 * *(pixels + image.Stride.X)) //
            + wb3 * (wb0 * *(pixels + image.Stride.Y) + wb1 * *(pixels + image.Stride.X + image.Stride.Y));
    }

    /// <summary>
    /// Same blend, applied to all three Vector3 components.
    /// </summary>
    public static Vector3 GetBilinearUnsafe(this in PinnedSpan2D<Vector3> image, in Vector2 p)
    {
        var b0 = (int)p.X;
        var b1 = (int)p.Y;

        var wb1 = p.X - b0;
        var wb0 = 1 - wb1;
        var wb3 = p.Y - b1;
        var wb2 = 1 - wb3;

        var pixels = image.Pointer + (b0 * image.Stride.X + b1 * image.Stride.Y);

        return wb2 * (wb0 * pixels[0] + wb1 * *(pixels + image.Stride.X)) //
            + wb3 * (wb0 * *(pixels + image.Stride.Y) + wb1 * *(pixels + image.Stride.X + image.Stride.Y));
    }

    /// <summary>
    /// Samples a double grid at a DVector2 position, so the coordinates and weights stay in double
    /// precision throughout.
    /// </summary>
    public static double GetBilinearUnsafe(this in PinnedSpan2D<double> image, in DVector2 p)
    {
        var b0 = (int)p.X;
        var b1 = (int)p.Y;

        var wb1 = p.X - b0;
        var wb0 = 1 - wb1;
        var wb3 = p.Y - b1;
        var wb2 = 1 - wb3;

        var pixels = image.Pointer + (b0 * image.Stride.X + b1 * image.Stride.Y);

        return wb2 * (wb0 * pixels[0] + wb1 * *(pixels + image.Stride.X)) //
            + wb3 * (wb0 * *(pixels + image.Stride.Y) + wb1 * *(pixels + image.Stride.X + image.Stride.Y));
    }

    /// <summary>
    /// A null noDataInfo, or one without a value, falls back to the overload that skips only NaN
    /// pixels.
    /// </summary>
    public static void ComputeStats<TPixelType>(this in PinnedSpan2D<TPixelType> span, in IndexExtent indexExtent, NoDataInfo<TPixelType>? noDataInfo, out SimpleStats stats)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        if (noDataInfo is not null && noDataInfo.HasNoDataValue)
            ComputeStats(span, indexExtent, noDataInfo.NoDataValue, out stats);
        else
            ComputeStats(span, indexExtent, out stats);
    }

    /// <param name="span"> 
    /// Input <see cref="PinnedSpan2D{T}" />.
    /// </param>
    /// <param name="indexExtent">
    /// <see cref="IndexExtent" /> of the data input array.
    /// </param>
    /// <param name="noDataVal">
    /// Pixels in the input data matching this value will be ignored.
    /// </param>
    public static void ComputeStats<TPixelType>(this in PinnedSpan2D<TPixelType> span, in IndexExtent indexExtent, TPixelType noDataVal, out SimpleStats stats)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        // The extent is validated once so that the loops can read raw pointers. Both Start and End
        // are inclusive in the loops below.
        span.CheckIndexRange(indexExtent);

        SimpleStatsCreator.Init(out var creator);
        for (var i = indexExtent.Start.Y; i <= indexExtent.End.Y; i++)
        {
            // Row pointer for y = i; each pixel then adds only its X step.
            TPixelType* first = span.Pointer + (i * span.Stride.Y);

            for (var j = indexExtent.Start.X; j <= indexExtent.End.X; j++)
            {
                var val = *(first + (j * span.Stride.X));
                // Pixels that Generic.IsNoData matches against noDataVal are left out of the
                // statistics entirely rather than counted as zero.
                if (Generic.IsNoData(val, noDataVal))
                    continue;

                // Every pixel type is widened to double so that one accumulator serves all numeric
                // types.
                var valD = Generic.ToDouble(val);
                creator.Add(valD);
            }
        }

        creator.GetStats(out stats);
    }

    /// <param name="span"> 
    /// Input array values.
    /// </param>
    /// <param name="indexExtent">
    /// <see cref="IndexExtent" /> of the data input array.
    /// </param>
    public static void ComputeStats<TPixelType>(this in PinnedSpan2D<TPixelType> span, in IndexExtent indexExtent, out SimpleStats stats)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        span.CheckIndexRange(indexExtent);

        SimpleStatsCreator.Init(out var creator);
        for (var i = indexExtent.Start.Y; i <= indexExtent.End.Y; i++)
        {
            TPixelType* first = span.Pointer + (i * span.Stride.Y);

            for (var j = indexExtent.Start.X; j <= indexExtent.End.X; j++)
            {
                var val = *(first + (j * span.Stride.X));
                // Without a no-data value, only NaN pixels are excluded.
                if (Generic.IsNaN(val))
                    continue;

                var valD = Generic.ToDouble(val);
                creator.Add(valD);
            }
        }

        creator.GetStats(out stats);
    }

    /// <param name="span"> 
    /// Input <see cref="PinnedSpan2D{T}" />.
    /// </param>
    /// <param name="indexExtent">
    /// <see cref="IndexExtent" /> of the input data.
    /// </param>
    /// <param name="noDataInfo">
    /// Pixels in the input data matching the no data value in noDataInfo.
    /// </param>
    /// <param name="hist">
    /// Histogram
    /// </param>
    public static void ComputeHist<TPixelType, THistogram>(this in PinnedSpan2D<TPixelType> span, in IndexExtent indexExtent, NoDataInfo<TPixelType>? noDataInfo, THistogram hist)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> where THistogram : CombinableHistogram<TPixelType>
    {
        // Same dispatch as ComputeStats: a null noDataInfo, or one without a value, routes to the
        // NaN-skipping overload.
        if (noDataInfo != null && noDataInfo.HasNoDataValue)
            ComputeHist(span, indexExtent, noDataInfo.NoDataValue, hist);
        else
            ComputeHist(span, indexExtent, hist);
    }

    /// <param name="span"> Input array values</param>
    /// <param name="indexExtent"><see cref="IndexExtent" /> of the input data</param>
    /// <param name="noDataVal"> Pixels in the input data matching this value will be ignored </param>
    /// <param name="hist">Histogram</param>
    public static void ComputeHist<TPixelType, THistogram>(this in PinnedSpan2D<TPixelType> span, in IndexExtent indexExtent, TPixelType noDataVal, THistogram hist)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> where THistogram : CombinableHistogram<TPixelType>
    {
        // The extent is checked once so the loop can use GetValueUnsafe. The outer loop runs over
        // rows (Y) and the inner loop over columns (X), both inclusive.
        span.CheckIndexRange(indexExtent);

        TPixelType v;
        for (var i = indexExtent.Start.Y; i <= indexExtent.End.Y; i++)
        for (var j = indexExtent.Start.X; j <= indexExtent.End.X; j++)
        {
            // GetValueUnsafe takes (x, y), so j is the column and i the row.
            v = span.GetValueUnsafe(j, i);
            // Only values that Generic.IsValid accepts against noDataVal reach the histogram.
            if (Generic.IsValid(v, noDataVal))
                hist.AddValueSafe(v);
        }

        var fullBinIndexExtent = hist.FullBinIdx;
    }

    /// <param name="span"> Input <see cref="PinnedSpan2D{T}" />.</param>
    /// <param name="indexExtent"><see cref="IndexExtent" /> of the input data</param>
    /// <param name="hist">Histogram</param>
    public static void ComputeHist<TPixelType, THistogram>(this in PinnedSpan2D<TPixelType> span, in IndexExtent indexExtent, THistogram hist)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType> where THistogram : CombinableHistogram<TPixelType>
    {
        // Same traversal as the no-data overload, but it filters on NaN alone.
        span.CheckIndexRange(indexExtent);

        TPixelType v;
        for (var i = indexExtent.Start.Y; i <= indexExtent.End.Y; i++)
        for (var j = indexExtent.Start.X; j <= indexExtent.End.X; j++)
        {
            v = span.GetValueUnsafe(j, i);
            if (!Generic.IsNaN(v))
                hist.AddValueSafe(v);
        }

        var fullBinIndexExtent = hist.FullBinIdx;
    }
}
