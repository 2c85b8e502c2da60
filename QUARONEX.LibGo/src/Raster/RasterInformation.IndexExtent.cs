using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Raster
{
    public partial class RasterInformation
    {
        /// <summary>
        /// The pixels the extent touches, clamped to the raster; empty when the extent misses it.
        /// </summary>
        public IndexExtent getIndexExtent(Extent extent)
        {
            extent = Extent.Intersect(extent, Extent);
            if (extent.isEmpty)
                return IndexExtent.Empty;
            // The minimum map Y lies on the maximum row, because rows increase downward.
            MapToPixel(extent.Min, out int minX, out int maxY);
            MapToPixel(extent.Max, out int maxX, out int minY);
            var indexExtent = new IndexExtent(minX, minY, maxX, maxY);
            ClampIndexExtent(ref indexExtent);
            return indexExtent;
        }
    }
}
