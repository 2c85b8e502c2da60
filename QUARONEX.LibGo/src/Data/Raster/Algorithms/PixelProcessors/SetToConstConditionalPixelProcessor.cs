/*
 * Overwrites valid pixels with a constant wherever a caller-supplied predicate on the current
 * value holds. No-data pixels are skipped before the predicate runs, so it never sees the no-data
 * value. Each change also writes the mask values and reports the old and new value to the optional
 * error updater.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToConstConditionalPixelProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;
        private readonly double noDataVal;

        private readonly BandValSetter bandValSetter;
        private readonly Predicate<double> predicate;
        private readonly PixelErrorUpdater? errorUpdater;
        private readonly IPixelProcessor? maskPixelProcessor;
        public SetToConstConditionalPixelProcessor(IBandPixels band, double constVal, Predicate<double> predicate, RasterPixels? mask, int?[]? maskValue,
            PixelErrorUpdater? errorUpdater)
        {
            this.band = band;
            this.noDataVal = band.Info.DoubleNoDataValue;
            this.predicate = predicate;

            // The band builds this setter, which performs the write. Its UsedValue, not constVal,
            // is what the error update records.
            bandValSetter = band.CreateBandValSetter(constVal);

            List<BandValSetter> maskList = new List<BandValSetter>();
            BandValSetter.CreateSetToConst(maskList, mask, maskValue);
            // This is null when no mask setters were created, which the null-conditional call in
            // ProcessPixel relies on.
            maskPixelProcessor = SetToConstPixelProcessor.CreateSimple(maskList);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo => band.Info;

        public void ProcessPixel(int x, int y)
        {
            double val = band.GetDouble(x, y);
            if (val != noDataVal)
            {
                if (predicate(val))
                {
                    bandValSetter.SetPixel(x, y);
                    maskPixelProcessor?.ProcessPixel(x, y);
                    errorUpdater?.UpdateError(x, y, val, bandValSetter.UsedValue);
                }
            }
        }
    }
}
