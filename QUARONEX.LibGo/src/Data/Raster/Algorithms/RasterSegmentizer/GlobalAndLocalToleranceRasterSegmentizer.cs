/*
 * Grows multi-band regions from a seed and adds a neighbour only if, in every band, it is close
 * both to the base class's startValue and to the pixel it is reached from. The global bound caps
 * drift across the whole region, and the local bound limits each single step. Validity is checked
 * on band 0 only.
 */
using System;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public sealed class GlobalAndLocalToleranceRasterSegmentizer : SimpleToleranceRasterSegmentizer
    {
        private readonly double[] globalGrowTolerance;

        private readonly double[] localGrowTolerance;

        public GlobalAndLocalToleranceRasterSegmentizer(IBandPixels[] raster, IndexExtent indexExtent, double[] seedTolerance, double[] globalGrowTolerance, double[] localGrowTolerance, double[] lockedSeedValue) : base(raster, indexExtent, seedTolerance, lockedSeedValue)
        {
            this.globalGrowTolerance = globalGrowTolerance;
            this.localGrowTolerance = localGrowTolerance;
        }


        /// <summary>
        /// Both tests use &gt; so a difference equal to the tolerance still passes. Example in one
        /// band: startValue 100, global 10, local 3, current pixel 105 and neighbour 108 give 8 and
        /// 3, so the neighbour is accepted. Any single band that fails rejects it.
        /// </summary>
        public override bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion != 0 || !raster[0].IsValidValue(indexExtent.Start.X + nX, indexExtent.Start.Y + nY))
            {
                return false;
            }

            for (int bandIdx = 0; bandIdx < bandCount; bandIdx++)
            {
                double val = raster[bandIdx].GetDouble(indexExtent.Start.X + nX, indexExtent.Start.Y + nY);

                if (Math.Abs(val - startValue[bandIdx]) > globalGrowTolerance[bandIdx] || Math.Abs(val - raster[bandIdx].GetDouble(indexExtent.Start.X + cX, indexExtent.Start.Y + cY)) > localGrowTolerance[bandIdx])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
