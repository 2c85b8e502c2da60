/*
 * Mask-gated region growing for the segmentation callbacks: TryStartRegion seeds a region and
 * resets mean and count, then TryAddToRegion tests each candidate neighbour against that running
 * mean and folds accepted values into it. The mean, count and val fields are shared between these
 * calls, so a region must be started before it is added to, and one instance can grow only one
 * region at a time.
 */
using System;
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    /// <summary>
    /// Like the region-mean segmentizer, but a region may start only where the mask, sampled at the
    /// same map position, equals maskVal.
    /// </summary>
    public class SeededRegionMeanToleranceRasterSegmentizer : IRasterSegmentizer
    {
        private readonly IBandPixels band;

        private readonly IBandPixels mask;

        /// <summary>
        /// Band and mask may use different grids, so each seed is matched by converting the band
        /// pixel to a map position and then to a mask pixel.
        /// </summary>
        private readonly QUARONEX.LibGo.Raster.RasterInformation bandInfo, maskInfo;

        private readonly int maskVal;

        private readonly double tolerance;

        private readonly IndexExtent indexExtent;

        private double mean;
        private double val;
        /// <summary>
        /// count is the number of pixels accepted so far; e.g. mean 10 over count 4 plus 15 gives
        /// 11.
        /// </summary>
        private int count;

        public SeededRegionMeanToleranceRasterSegmentizer(IBandPixels band, IndexExtent indexExtent, IBandPixels mask, int maskVal, double tolerance)
        {
            this.band = band;
            this.tolerance = tolerance;
            this.indexExtent = indexExtent;
            this.mask = mask;
            this.maskVal = maskVal;
            mean = 0d;
            val = 0d;
            bandInfo = band.Info;
            maskInfo = mask.Info;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegion)
        {
            // x and y are offsets from indexExtent.Start; oldRegion 0 means the pixel is not yet
            // in any region.
            if (oldRegion != 0 || !band.IsValidValue(indexExtent.Start.X + x, indexExtent.Start.Y + y))
            {
                return false;
            }

            // get Mask index
            Vector.DVector2 mPos = bandInfo.PixelToMap(indexExtent.Start.X + x, indexExtent.Start.Y + y);
            Indices.Index2 maskPos = maskInfo.MapToPixel(mPos);

            int val;
            // A mask position off the raster fails TryGetInt and rejects the seed.
            if (mask.TryGetInt(maskPos.X, maskPos.Y, out val) && val == maskVal)
            {
                mean = band.GetDouble(indexExtent.Start.X + x, indexExtent.Start.Y + y);
                count = 1;
                return true;
            }

            return false;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            if (oldRegion != 0 || !band.IsValidValue(indexExtent.Start.X + nX, indexExtent.Start.Y + nY))
            {
                return false;
            }
            bool ret = true;
            val = band.GetDouble(indexExtent.Start.X + nX, indexExtent.Start.Y + nY);
            // The comparison is strict, so a tolerance of 0 lets no neighbour join.
            ret &= Math.Abs(val - mean) < tolerance;
            if (ret)
            {
                // Incremental mean of accepted pixels; growth is checked only against this mean,
                // not against the mask.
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
