/*
 * Raises land pixels near water to a bank height above the nearby water level. For each pixel
 * whose mask code is not a water code, it scans a square window in the mask and takes the highest
 * valid band value among the water pixels there. It then lifts the pixel to that level plus a
 * constant. A changed pixel is reported to the optional error updater with its old value and then
 * marked in the mask raster through the constant-value setter.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;

public sealed class SetBankingPixelProcessor : IPixelProcessor
{
    private readonly IBandPixels band;
    private double constVal;
    private int bankingWidth;

    private readonly PixelErrorUpdater? errorUpdater;
    private readonly IPixelProcessor? maskValSetter;
    private List<int> waterMaskValues;
    private IBandPixels maskBand;
    private double noDataValue;
    public SetBankingPixelProcessor(IBandPixels band, double constVal, int bankingWidth, List<int> waterMaskValues, int maskBand, RasterPixels mask, 
        int?[] maskValue, PixelErrorUpdater? errorUpdater)
    {
        this.band = band;
        this.constVal = constVal;
        this.bankingWidth = bankingWidth;
        this.waterMaskValues = waterMaskValues;
        // The band index picks the one mask band used for water classification. The same mask
        // raster also receives the maskValue writes for changed pixels.
        this.maskBand = mask[maskBand];
        this.noDataValue = band.Info.DoubleNoDataValue;

        maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
        this.errorUpdater = errorUpdater;

        this.RasterInfo = band.Info;
    }

     public RasterInformation RasterInfo { get; }

    public void ProcessPixel(int x, int y)
    {
        int pixel = maskBand.GetInt(x, y);
        if (!waterMaskValues.Contains(pixel))
        {
            // The window has radius bankingWidth and is clipped to the raster: bankingWidth 2 at
            // (0, 5) scans x 0..2 and y 3..7.
            int minX = Math.Max(x - bankingWidth, 0);
            int minY = Math.Max(y - bankingWidth, 0);
            int maxX = Math.Min(x + bankingWidth, RasterInfo.Width-1);
            int maxY = Math.Min(y + bankingWidth, RasterInfo.Height - 1);

            bool waterFound = false;
            // This starts below any real value. waterFound, not this sentinel, decides whether a
            // water pixel was seen, and water pixels with no-data are skipped.
            double maxWaterVal = double.MinValue;
            for (int yy = minY; yy <= maxY; yy++)
            {
                for (int xx = minX; xx <= maxX; xx++)
                {
                    int waterpixel = maskBand.GetInt(xx, yy);
                    if (waterMaskValues.Contains(waterpixel))
                    {
                        double val = band.GetDouble(xx, yy);
                        if (val != noDataValue && val > maxWaterVal)
                        {
                            waterFound = true;
                            maxWaterVal = val;
                        }
                    }
                }
            }

            if (waterFound)
            {
                double bankingValue = maxWaterVal + constVal;
                double val = band.GetDouble(x, y);
                // The value is only ever raised. With a water maximum of 10.0 and constVal 0.5 the
                // bank is 10.5, so 10.2 or no-data becomes 10.5 while 11 stays.
                if (val < bankingValue || val == noDataValue)
                {
                    errorUpdater?.UpdateError(x, y, val, bankingValue);
                    band.SetDouble(x, y, bankingValue);
                    maskValSetter?.ProcessPixel(x, y);
                }
            }
        }
    }
}
