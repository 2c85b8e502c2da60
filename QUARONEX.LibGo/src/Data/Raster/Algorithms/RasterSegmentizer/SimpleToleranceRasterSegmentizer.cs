/*
 * Abstract base for region growing across several bands inside an index extent. The x and y it
 * receives are offsets from indexExtent.Start. A seed must be unassigned and valid in band 0. With
 * a locked seed value, every band must also lie within its seedTolerance of that value. Without
 * one, the seed pixel's band values are recorded in startValue for subclasses to compare against
 * in TryAddToRegion.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public abstract class SimpleToleranceRasterSegmentizer : IRasterSegmentizer
    {
        protected readonly IBandPixels[] raster;
        protected readonly int bandCount;
        protected readonly IndexExtent indexExtent;
        protected readonly double[] seedTolerance;

        /// <summary>
        /// With a locked seed value, this is the caller's array itself and is never overwritten.
        /// Otherwise it is overwritten at every accepted seed.
        /// </summary>
        protected readonly double[] startValue;
        protected readonly bool hasLockedSeedValue;

        protected SimpleToleranceRasterSegmentizer(IBandPixels[] raster, IndexExtent indexExtent, double[] seedTolerance, double[] lockedSeedValue)
        {
            this.raster = raster;
            bandCount = raster.Length;
            this.indexExtent = indexExtent;
            this.seedTolerance = seedTolerance;
            hasLockedSeedValue = lockedSeedValue != null;
            if (hasLockedSeedValue)
                startValue = lockedSeedValue;
            else
                startValue = new double[bandCount];
        }

        #region IRasterSegmentizer Members

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegion)
        {
            // Offsets are shifted into raster coordinates. For example, Start (100, 50) with x 3
            // and y 2 reads pixel (103, 52).
            if (oldRegion == 0 && raster[0].IsValidValue(indexExtent.Start.X + x, indexExtent.Start.Y + y))
            {
                if (hasLockedSeedValue)
                {
                    for (int i = 0; i < bandCount; i++)
                    {
                        // The test is strict, so a difference exactly equal to the tolerance still
                        // lets the pixel seed.
                        if (Math.Abs(raster[i].GetDouble(indexExtent.Start.X + x, indexExtent.Start.Y + y) - startValue[i]) > seedTolerance[i])
                            return false;
                    }
                    return true;
                }
                for (int i = 0; i < bandCount; i++)
                {
                    startValue[i] = raster[i].GetDouble(indexExtent.Start.X + x, indexExtent.Start.Y + y);
                }
                return true;
            }
            return false;
        }

        public abstract bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion);

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            // Every region is kept.
            keepRegion = true;
        }

        #endregion IRasterSegmentizer Members
    }
}
