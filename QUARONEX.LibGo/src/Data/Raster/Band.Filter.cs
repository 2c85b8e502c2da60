using QUARONEX.LibGo.Helpers;

#nullable enable

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class Band<TPixelType, TBandData>
{
    /// <summary>
    /// Writes into each pixel of indexExtent of target the kernel applied around the same pixel of
    /// this band (see BandPixels.TryGetInterpolatedValue for the no-data rules); pixels the kernel
    /// gives no value get the target's no-data value.
    /// </summary>
    public void CreateFilteredVersion<TTargetPixelType, TTargetBandData>(ProcessInfo processInfo,
        Band<TTargetPixelType, TTargetBandData> target, FilterKernel filterKernel, Indices.IndexExtent indexExtent)
        where TTargetPixelType : unmanaged, System.Numerics.IBinaryNumber<TTargetPixelType>
        where TTargetBandData : struct, IBandData<TTargetPixelType>
    {
        using var progressBar = processInfo.Pbc?.Create("Filtering Raster Band...", ProgressStyle.Continuous);
        using var source = GetPixels();
        using var dest = target.GetPixels();
        double noData = dest.NoDataInfo.DoubleNoDataValue;
        double[]? window = filterKernel.NeighbourhoodFilter == null ? null : new double[filterKernel.Kernel2D.Length];
        for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
        {
            for (int x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
            {
                if (window == null ? source.TryGetInterpolatedValue(filterKernel, x, y, out double value) : tryGetNeighbourhoodValue(source, filterKernel, window, x, y, out value))
                    dest.SetDoubleClamped(x, y, value);
                else
                    dest.SetDouble(x, y, noData);
            }
            progressBar?.SetProgress((double)(y - indexExtent.Start.Y + 1) / indexExtent.Height);
            if (processInfo.Canceled)
                break;
        }
    }

    /// <summary>
    /// Reads the window around (x, y), NaN outside the raster and for no-data, and computes the
    /// kernel's neighbourhood filter from it.
    /// </summary>
    private static bool tryGetNeighbourhoodValue(BandPixels<TPixelType, TBandData> source, FilterKernel kernel, double[] window, int x, int y, out double value)
    {
        int q = 0;
        for (int wy = y + kernel.FilterExtent.Start.Y; wy <= y + kernel.FilterExtent.End.Y; wy++)
            for (int wx = x + kernel.FilterExtent.Start.X; wx <= x + kernel.FilterExtent.End.X; wx++)
                window[q++] = wx >= 0 && wy >= 0 && wx < source.Size.X && wy < source.Size.Y && source.TryGetValidDoubleUnsafe(wx, wy, out double v) ? v : double.NaN;
        double? result = DataFilter.NeighbourhoodValue(kernel.NeighbourhoodFilter!.Value, window, kernel.FilterSize.X);
        value = result ?? 0;
        return result.HasValue;
    }
}
