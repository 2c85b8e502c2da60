/*
 * Grows regions seeded by polygons in a mask raster, each polygon having its own mean and standard
 * deviation in polyStats. TryStartRegion maps the seed pixel through map coordinates into the
 * mask, looks up that polygon's stats, and keeps them in the stats field. TryAddToRegion then
 * tests neighbours against those stats, so it depends on the most recent successful start.
 */
using System;
using System.Collections.Generic;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public class SeedMaskRasterSegmentizer : IRasterSegmentizer
    {
        private readonly RasterPixels raster;

        private readonly int bandCount;

        private readonly IndexExtent indexExtent;

        private readonly RasterPixels mMask;

        private readonly double[] seedTolerance;

        private readonly double[] growTolerance;

        private readonly System.Collections.Generic.Dictionary<int, SegmentationAlgorithms.SimpleStats> polyStats;

        private SegmentationAlgorithms.SimpleStats stats;

        public SeedMaskRasterSegmentizer(RasterPixels raster, IndexExtent indexExtent, double[] seedTolerance, double[] growTolerance, RasterPixels mMask, System.Collections.Generic.Dictionary<int, SegmentationAlgorithms.SimpleStats> polyStats)
        {
            this.raster = raster;
            this.seedTolerance = seedTolerance;
            this.growTolerance = growTolerance;
            // Only bands that have both a seed tolerance and a raster band take part in growing.
            this.bandCount = Math.Min(seedTolerance.Length, raster.BandCount);
            this.indexExtent = indexExtent;
            this.mMask = mMask;
            this.polyStats = polyStats;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegion)
        {
            if (oldRegion != 0 || !raster[0].IsValidValue(indexExtent.Start.X + x, indexExtent.Start.Y + y))
            {
                return false;
            }
            bool ret = false;
            // get Mask index
            Vector.DVector2 mPos = raster.Info.PixelToMap(indexExtent.Start.X + x, indexExtent.Start.Y + y);
            Indices.Index2 mMaskPos = mMask.Info.MapToPixel(mPos);

            Int32 val;
            // A mask value of 0 or 1, or one missing from polyStats, starts no region. The seed
            // test uses band 0 only. Example: mean 50, stdDev 4 and seedTolerance 2 accept values
            // strictly between 42 and 58.
            if (mMask[0].TryGetInt(mMaskPos.X, mMaskPos.Y, out val) && val > 1 && polyStats.TryGetValue(val, out stats))
            {
                ret = Math.Abs(raster[0].GetDouble(indexExtent.Start.X + x, indexExtent.Start.Y + y) - stats.mean) < seedTolerance[0] * stats.stdDev;
            }
            else
            {
                stats = null;
            }
            return ret;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion != 0 || !raster[0].IsValidValue(indexExtent.Start.X + nX, indexExtent.Start.Y + nY))
            {
                return false;
            }
            bool ret = true;
            for (int bandIdx = 0; bandIdx < bandCount; bandIdx++)
            {
                // Every band is compared with the same single stats.mean and stdDev, scaled by
                // that band's growTolerance. The &= evaluates all bands, and a single failure
                // rejects the neighbour.
                ret &= Math.Abs(raster[bandIdx].GetDouble(indexExtent.Start.X + nX, indexExtent.Start.Y + nY) - stats.mean) < growTolerance[bandIdx] * stats.stdDev;
            }
            return ret;
        }

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            keepRegion = true;
        }
    }
}
