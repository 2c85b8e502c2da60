/*
 * Renders one band of a raster to ARGB colors through class breaks. It walks the band's blocks
 * that overlap the requested extent, maps each pixel value to a color, scales that color's alpha
 * by alphaFac and writes it at the pixel's offset from the extent start. No-data and background
 * pixels get the adjusted no-data color.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Drawing.Raster;

public sealed class ClassifiedRender<TPixelType, TBandData>(
    DataRaster<TPixelType, TBandData> raster,
    IndexExtent fullIndexExtent,
    int bandIdx,
    ClassBreakColors classBreakColors,
    double alphaFac, double backgroundValue, double backgroundTolerance, ARGB noDataColor)
    : BaseRasterRender(raster)
    where TPixelType : unmanaged, System.Numerics.IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    private readonly Band<TPixelType, TBandData> band = raster[bandIdx];
    /// <summary>
    /// Alpha is scaled with rounding: alpha 255 with alphaFac 0.5 gives 127.5 + 0.5, stored as 128.
    /// </summary>
    private readonly ARGB noDataColorAdj = noDataColor with { Alpha = (byte)(noDataColor.Alpha * alphaFac + 0.5) };
    private readonly double noData = raster[bandIdx].Info.DoubleNoDataValue;

    public override bool SupportsMultiThreading => true;

    protected override void renderToBitMap(PinnedSpan.PinnedSpan2D<ARGB> span, IndexExtent indexExtent, out bool hasTransparentPixels)
    {
        hasTransparentPixels = false;

        double val;
        ARGB iColor;

        foreach (var blockPart in band.GetRelevantBlocks(ref indexExtent, SplitBlockMode.Single).EnumerateParts())
        {
            var (blockCoordinate, subBlockRegion) = blockPart;
            using var pixels = band.GetBlockPixels(blockCoordinate);
            for (int curRow = subBlockRegion.Start.Y; curRow <= subBlockRegion.End.Y; ++curRow)
            {
                for (int curCol = subBlockRegion.Start.X; curCol <= subBlockRegion.End.X; ++curCol)
                {
                    val = pixels.GetDoubleUnsafe(curCol, curRow);
                    // A value within backgroundTolerance of backgroundValue counts as background:
                    // with background 0 and tolerance 0.5, the value 0.3 gets the no-data color
                    // while 0.6 is classified.
                    if (val != noData && Math.Abs(val - backgroundValue) > backgroundTolerance)
                    {
                        iColor = classBreakColors.GetColor(val);
                        iColor.Alpha = (byte)(alphaFac * iColor.Alpha + 0.5);
                    }
                    else
                        iColor = noDataColorAdj;

                    // Becomes true once any written pixel is not fully opaque, and that includes
                    // no-data pixels whose adjusted alpha is below 255.
                    hasTransparentPixels |= iColor.Alpha != 255;

                    span.SetValueUnsafe(curCol - indexExtent.Start.X, curRow - indexExtent.Start.Y, iColor);
                }
            }
        }
    }
}
