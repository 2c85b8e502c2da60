/*
 * Grows multi-band regions by comparing each candidate neighbour only with the pixel it is reached
 * from, in every band. The base class handles seeding, and validity is checked on band 0 alone.
 */
using System;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public sealed class LocalToleranceRasterSegmentizer : SimpleToleranceRasterSegmentizer
    {
        private readonly double[] localGrowTolerance;

        public LocalToleranceRasterSegmentizer(IBandPixels[] raster, IndexExtent indexExtent, double[] seedTolerance, double[] localGrowTolerance, double[] lockedSeedValue) : base(raster, indexExtent, seedTolerance, lockedSeedValue)
        {
            this.localGrowTolerance = localGrowTolerance;
        }

        public override bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion != 0 || !raster[0].IsValidValue(indexExtent.Start.X + nX, indexExtent.Start.Y + nY))
            {
                return false;
            }

            for (int bandIdx = 0; bandIdx < bandCount; bandIdx++)
            {
                // The bound applies per step, so the region can drift without limit. With
                // tolerance 3 the chain 100, 102, 104, 106 is accepted, even though 106 is 6 away
                // from the seed.
                if (Math.Abs(raster[bandIdx].GetDouble(indexExtent.Start.X + nX, indexExtent.Start.Y + nY) - raster[bandIdx].GetDouble(indexExtent.Start.X + cX, indexExtent.Start.Y + cY)) > localGrowTolerance[bandIdx])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
