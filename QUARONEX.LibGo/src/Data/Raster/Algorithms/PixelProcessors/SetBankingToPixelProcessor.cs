/*
 * Sets land pixels that directly touch water to a fixed height when they are lower than it. A
 * pixel qualifies only if its band value is below the constant or no-data, its own mask code is
 * not a water code, and at least one cell in its 3×3 neighbourhood has a water code. A qualifying
 * pixel is then overwritten, reported to the optional error updater and marked in the mask raster.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;

public sealed class SetBankingToPixelProcessor : IPixelProcessor
{
    private readonly IBandPixels band;
    private double constVal;

    private readonly PixelErrorUpdater? errorUpdater;
    private readonly IPixelProcessor? maskValSetter;
    private List<int> waterMaskValues;
    private IBandPixels maskBand;
    private double noDataValue;
    public SetBankingToPixelProcessor(IBandPixels band, double constVal, List<int> waterMaskValues, int maskBand, RasterPixels mask,
        int?[] maskValue, PixelErrorUpdater? errorUpdater)
    {
        this.band = band;
        this.constVal = constVal;
        this.waterMaskValues = waterMaskValues;
        this.maskBand = mask[maskBand];
        this.noDataValue = band.Info.DoubleNoDataValue;

        maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
        this.errorUpdater = errorUpdater;

        this.RasterInfo = band.Info;
    }

    public RasterInformation RasterInfo { get; }

    public void ProcessPixel(int x, int y)
    {
        double val = band.GetDouble(x, y);
        // The cheap band test comes first, so mask lookups happen only for pixels that could
        // change. Values at or above constVal are never lowered.
        if (val == noDataValue || val < constVal)
        {
            int pixel = maskBand.GetInt(x, y);
            if (!waterMaskValues.Contains(pixel))
            {
                // The 3×3 window is clipped at raster edges, so a corner pixel checks only four
                // cells, itself included.
                int minX = Math.Max(x - 1, 0);
                int minY = Math.Max(y - 1, 0);
                int maxX = Math.Min(x + 1, RasterInfo.Width - 1);
                int maxY = Math.Min(y + 1, RasterInfo.Height - 1);

                for (int yy = minY; yy <= maxY; yy++)
                {
                    for (int xx = minX; xx <= maxX; xx++)
                    {
                        int waterpixel = maskBand.GetInt(xx, yy);
                        if (waterMaskValues.Contains(waterpixel))
                        {
                            errorUpdater?.UpdateError(x, y, val, constVal);
                            band.SetDouble(x, y, constVal);
                            maskValSetter?.ProcessPixel(x, y);
                            // The method returns on the first water neighbour, so the pixel is
                            // written and reported only once.
                            return;
                        }
                    }
                }
            }
        }
    }
}
