/*
 * Flood-fills over pixels that hold data in a mask band, writing newValue into a target band for
 * every pixel it accepts. The writes happen inside the acceptance callbacks themselves. Region
 * indices are ignored, and coordinates are used unshifted in both bands.
 */
using static QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer.SegmentationAlgorithms;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public sealed class ReplaceValueRasterSegmentizer : IRasterSegmentizer
    {
        private readonly IBandPixels band;

        private readonly IBandPixels mask;

        private readonly double oldValue;

        private readonly double newValue;

        public ReplaceValueRasterSegmentizer(IBandPixels band, IBandPixels mask, double oldValue, double newValue)
        {
            this.band = band;
            this.mask = mask;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegionIdx)
        {
            // Setting the mask pixel to no-data right after the write stops the same pixel from
            // being accepted again, whether it is reached as a neighbour or as a later seed.
            if (mask.IsValidValue(x, y))
            {
                band.SetDouble(x, y, newValue);
                mask.SetToNoData(x, y);
                return true;
            }
            return false;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int nRegionIdx)
        {
            if (mask.IsValidValue(nX, nY))
            {
                band.SetDouble(nX, nY, newValue);
                mask.SetToNoData(nX, nY);
                return true;
            }
            return false;
        }

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            keepRegion = true;
        }
    }
}
