/*
 * Grows regions of pixels whose value in one band equals a fixed number exactly, using plain
 * double equality on the coordinates as given, with no extent offset. A pixel is taken only while
 * its region index is still 0, and every finished region is kept.
 */
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public class BinaryRasterSegmentizer : IRasterSegmentizer
    {
        private readonly double val;

        private readonly IBandPixels band;

        public BinaryRasterSegmentizer(IBandPixels band, double val)
        {
            this.val = val;
            this.band = band;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegionIdx)
        {
            return oldRegionIdx == 0 && band.GetDouble(x, y) == val;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int nRegionIdx)
        {
            return nRegionIdx == 0 && band.GetDouble(nX, nY) == val;
        }

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            keepRegion = true;
        }
    }
}
