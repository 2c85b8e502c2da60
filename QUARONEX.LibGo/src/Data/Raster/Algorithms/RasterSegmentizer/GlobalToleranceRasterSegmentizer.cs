/*
 * Grows multi-band regions by comparing each candidate neighbour, band by band, with the base
 * class's startValue only. The pixel the neighbour is reached from plays no part, so the region is
 * bounded by a fixed distance from the start values.
 */
using System;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public sealed class GlobalToleranceRasterSegmentizer : SimpleToleranceRasterSegmentizer
    {
        private readonly double[] globalGrowTolerance;

        public GlobalToleranceRasterSegmentizer(IBandPixels[] raster, IndexExtent indexExtent, double[] seedTolerance, double[] globalGrowTolerance, double[] lockedSeedValue) : base(raster, indexExtent, seedTolerance, lockedSeedValue)
        {
            this.globalGrowTolerance = globalGrowTolerance;
        }


        public override bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion != 0 || !raster[0].IsValidValue(indexExtent.Start.X + nX, indexExtent.Start.Y + nY))
            {
                return false;
            }

            for (int bandIdx = 0; bandIdx < bandCount; bandIdx++)
            {
                double val = raster[bandIdx].GetDouble(indexExtent.Start.X + nX, indexExtent.Start.Y + nY);

                // Equality to the tolerance still passes. Example: startValue 50 and tolerance 5
                // accept 45 through 55 and reject 55.1.
                if (Math.Abs(val - startValue[bandIdx]) > globalGrowTolerance[bandIdx])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
