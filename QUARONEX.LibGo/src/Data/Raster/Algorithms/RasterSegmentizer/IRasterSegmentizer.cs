using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.RasterSegmentizer
{
    /// <summary>
    /// Callbacks for region growing. Each callback can veto a region start, a pixel, or the whole
    /// finished region.
    /// </summary>
    public interface IRasterSegmentizer
    {
        /// <returns>if false, region wont be built</returns>
        bool TryStartRegion(int regionIdx, int x, int y, int oldRegionIdx);
        
        /// <returns>if false, the pixels wont be added to the region</returns>
        bool TryAddToRegion(int cX, int cY, int nX, int nY, int nRegionIdx);

        /// <param name="processList"></param>
        /// <param name="keepRegion">if false, the region wont be kept and will be removed again</param>
        void RegionFinished(UnlimitedIndexList processList, out bool keepRegion);
    }
}
