/*
 * Turns one band of a typed raster into ARGB pixels by passing each value through a
 * ColorRampTransfer that the constructor builds once. The constructor picks the statistics that
 * set the stretch: none for MinMax, approximate statistics over the visible extent for AreaOfView,
 * statistics from adjustedStatsHelper for a standard-deviation stretch, or approximate statistics
 * of the full raster otherwise. renderToBitMap then walks the blocks under the requested extent
 * and writes one colour per pixel into the span, and GetColor gives the same mapping for a single
 * value.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using static QUARONEX.LibGo.ResLibGoStrings;

namespace QUARONEX.LibGo.Drawing.Raster;

/// <summary>
/// Single-band renderer that maps pixel values through a colour ramp. The stretch comes from the
/// chosen statistics source.
/// </summary>
public sealed class ColorRampRender<TPixelType, TBandData> : BaseRasterRender
    where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    /// <summary>
    /// Typed raster whose band bandIdx is read block by block in renderToBitMap.
    /// </summary>
    private readonly DataRaster<TPixelType, TBandData> raster;
    private readonly int bandIdx;
    /// <summary>
    /// Built once in the constructor and then shared by GetColor, renderToBitMap and the MinMax
    /// property.
    /// </summary>
    private readonly ColorRampTransfer colorRampTransfer;

    public override ColorValue GetColor(double val) => colorRampTransfer.Transfer(val);

    /// <summary>
    /// renderToBitMap writes no fields and sends its output only to the span it is given.
    /// </summary>
    public override bool SupportsMultiThreading => true;

    public ColorRampRender(
        DataRaster<TPixelType, TBandData> raster,
        IndexExtent fullIndexExtent,
        int band,
        ManagedRasterLevels rasterLevels,
        StretchType stretchType,
        double stdDevFactor,
        double gamma,
        Helpers.StretchStatsType stretchStatsType,
        AdjustedStatsHelper adjustedStatsHelper,
        ColorRamp colorRamp,
        double alphaFac, double backgroundValue, double backgroundTolerance, ColorValue noDataColor) : base(raster)
    {
        bandIdx = band;
        this.raster = raster;
        double dNoDataValue = this.raster.DoubleNoDataValue;
        // A MinMax stretch computes no statistics. The transfer gets fixed arguments, among them
        // 1/255.0 and the range 0 to 255, so the mapping stays the same whatever the data holds.
        if (stretchType == StretchType.MinMax)
            colorRampTransfer = new(colorRamp, 0, 1 / 255.0, dNoDataValue, 1, alphaFac,
                backgroundValue, backgroundTolerance, noDataColor, new(0, 255));
        else
        {
            BandStats bandStats;
            // AreaOfView computes statistics over only the visible fullIndexExtent. The
            // FixedUserFunction check has no effect here, because the factory sends that stretch
            // to another class.
            if (stretchStatsType == Helpers.StretchStatsType.AreaOfView &&
                stretchType != StretchType.FixedUserFunction)
                bandStats = this.raster[band].ComputeStatistics(ProcessInfo.NoDialog, true, fullIndexExtent, false, GetStatsMode.Approx);
            else
            {
                // Each branch opens its own ProcessInfo labelled Computing_Band_Statistics and
                // disposes it once the statistics are back. The standard-deviation helper also
                // receives the background value and tolerance.
                if (stretchType == StretchType.StandardDeviation)
                    using (ProcessInfo.Create(out var processInfo, Computing_Band_Statistics))
                        bandStats = adjustedStatsHelper.GetAdjustedStats(processInfo, backgroundValue,
                            backgroundTolerance, rasterLevels,
                            band);
                else
                    using (ProcessInfo.Create(out var processInfo, Computing_Band_Statistics))
                        bandStats = rasterLevels.GetFullRaster()[band].ComputeStats(processInfo, GetStatsMode.Approx);
            }
            // Any stretch type other than StandardDeviation that reaches this point, including
            // AreaOfView results, gets a min-max transfer built from bandStats.
            if (stretchType == StretchType.StandardDeviation)
            {
                colorRampTransfer = ColorRampTransfer.CreateStdDevTransfer(bandStats, dNoDataValue,
                    stdDevFactor,
                    colorRamp, gamma, alphaFac, backgroundValue, backgroundTolerance, noDataColor);
            }
            else
            {
                colorRampTransfer = ColorRampTransfer.CreateMinMaxTransfer(bandStats, dNoDataValue, colorRamp,
                    gamma, alphaFac, backgroundValue, backgroundTolerance, noDataColor);
            }
        }

        // The value range the transfer works over, made available through MinMax.
        MinMax = colorRampTransfer.MinMax;
    }


    /// <summary>
    /// Fills span with the colours of indexExtent. Span coordinates are relative to
    /// indexExtent.Start, so the pixel at indexExtent.Start lands at span position (0, 0).
    /// </summary>
    protected override void renderToBitMap(
        PinnedSpan.PinnedSpan2D<ARGB> span,
        IndexExtent indexExtent,
        out bool hasTransparentPixels)
    {
        // Starts false. Each ToARGB call below receives it by ref and may set it.
        hasTransparentPixels = false;

        ColorValue iColor;

        var band = raster[bandIdx];
        // The extent is passed by ref, so indexExtent may be adjusted to match the blocks before
        // it is used for the span offsets below.
        foreach (var blockPart in band.GetRelevantBlocks(ref indexExtent, SplitBlockMode.Single).EnumerateParts())
        {
            var (blockCoordinate, subBlockRegion) = blockPart;
            // Disposed after each block part, so only one block's pixels are held at a time.
            using var pixels = band.GetBlockPixels(blockCoordinate);
            // Both bounds of subBlockRegion are inclusive, hence the <= comparisons.
            for (int curRow = subBlockRegion.Start.Y; curRow <= subBlockRegion.End.Y; ++curRow)
                for (int curCol = subBlockRegion.Start.X; curCol <= subBlockRegion.End.X; ++curCol)
                {
                    double val = pixels.GetDoubleUnsafe(curCol, curRow);
                    iColor = colorRampTransfer.Transfer(val);
                    // The same column and row read from the block are shifted by the extent start
                    // to give the span position.
                    span.SetValueUnsafe(curCol - indexExtent.Start.X, curRow - indexExtent.Start.Y,
                        iColor.ToARGB(ref hasTransparentPixels));
                }
        }
    }
}
