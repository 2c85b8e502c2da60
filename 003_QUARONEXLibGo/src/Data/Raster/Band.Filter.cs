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
        for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
        {
            for (int x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
            {
                if (source.TryGetInterpolatedValue(filterKernel, x, y, out double value))
                    dest.SetDoubleClamped(x, y, value);
                else
                    dest.SetDouble(x, y, noData);
            }
            progressBar?.SetProgress((double)(y - indexExtent.Start.Y + 1) / indexExtent.Height);
            if (processInfo.Canceled)
                break;
        }
    }
}
