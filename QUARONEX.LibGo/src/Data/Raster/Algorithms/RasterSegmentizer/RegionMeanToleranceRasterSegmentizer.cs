/*
 * Grows single-band regions whose pixels stay close to the running mean of the region grown so
 * far. TryStartRegion resets the mean and count to the seed pixel, and each accepted neighbour
 * updates them. This shared state means the calls for one region must not interleave with those of
 * another, and the result depends on the order in which neighbours are offered.
 */
using System;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public class RegionMeanToleranceRasterSegmentizer : IRasterSegmentizer
    {
        private readonly IBandPixels band;

        private readonly double tolerance;

        private readonly IndexExtent indexExtent;

        private double mean;
        private double val;
        private int count;

        public RegionMeanToleranceRasterSegmentizer(IBandPixels band, IndexExtent indexExtent, double tolerance)
        {
            this.band = band;
            this.tolerance = tolerance;
            this.indexExtent = indexExtent;
            mean = 0d;
            val = 0d;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegion)
        {
            // Pixel coordinates are local to indexExtent, so the extent start is added before each
            // band access.
            if(oldRegion != 0 || !band.IsValidValue(indexExtent.Start.X+x, indexExtent.Start.Y+y))
            {
                return false;
            }
            mean = band.GetDouble(indexExtent.Start.X+x, indexExtent.Start.Y+y);
            count = 1;
            return true;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion != 0 || !band.IsValidValue(indexExtent.Start.X + nX, indexExtent.Start.Y + nY))
            {
                return false;
            }
            bool ret = true;
            val = band.GetDouble(indexExtent.Start.X+nX, indexExtent.Start.Y+nY);
            // Unlike the tolerance classes, this test is strict: a difference equal to tolerance
            // is rejected.
            ret &= Math.Abs(val - mean) < tolerance;
            if(ret)
            {
                // Incremental mean: with mean 10, count 1 and val 12 under tolerance 3, the
                // difference 2 passes, mean becomes (10·1+12)/2 = 11 and count becomes 2.
                mean = (mean * count + val) / (count + 1);
                count++;
            }
            return ret;
        }

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            keepRegion = true;
        }
    }
}
