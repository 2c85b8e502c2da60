/*
 * Region-growing callbacks that mark small zero-valued areas of a byte band. Regions grow only
 * over pixels whose byte is 0. When a finished region added fewer than maxSize neighbours, every
 * pixel in its process list is set to 1.
 */
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    public class SetSmallRegionsRasterSegmentizer : IRasterSegmentizer
    {
        private readonly IBandPixels band;
        private readonly int maxSize;
        private int count;
        private int regionIdx;

        public SetSmallRegionsRasterSegmentizer(IBandPixels band, int maxSize)
        {
            this.band = band;
            this.maxSize = maxSize;
        }

        public bool TryStartRegion(int regionIdx, int x, int y, int oldRegion)
        {
            count = 0;
            this.regionIdx = regionIdx;
            // Only an unassigned pixel with byte 0 can seed a region; the neighbour count restarts
            // at 0 for each seed attempt.
            return (oldRegion == 0) && band.GetByte(x, y) == 0;
        }

        public bool TryAddToRegion(int cX, int cY, int nX, int nY, int oldRegion)
        {
            // A neighbour already in the current region is never added twice.
            if (oldRegion == regionIdx)
                return false;
            bool tryAdd = band.GetByte(nX, nY) == 0;
            if (tryAdd)
            {
                // The count rises while it is at most maxSize. Reaching a zero neighbour owned by
                // another region, or exceeding maxSize, pins the count at maxSize and stops
                // growth. With maxSize 3, a region that has added 2 neighbours gets marked, while
                // one that has added 3 or more does not.
                if (oldRegion == 0 && count <= maxSize)
                    count++;
                else
                {
                    count = maxSize;
                    return false;
                }
            }
            return tryAdd;
        }

        public void RegionFinished(UnlimitedIndexList processList, out bool keepRegion)
        {
            if (count < maxSize)
            {
                for (long i = 0; i < processList.Count; i++)
                {
                    band.SetByte(processList[i].X, processList[i].Y, 1);
                }
            }
            // Every region is kept; small regions are only marked in the band.
            keepRegion = true;
        }
    }
}
