using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// The per-worker read-only views of the shared exclude mask and DEM.
    /// </summary>
    internal static class ThreadedRasterExtensions
    {
        /// <summary>
        /// A read-only raster over the whole of the given one, reading through it; disposing the view
        /// leaves the given raster open. The view keeps no cache manager of its own (callers pass null).
        /// </summary>
        public static DataRaster CreateThreadedReadonlyRaster(this DataRaster raster, CacheManager cacheManager)
        {
            return OtherRasterReaderWriter.CreatePartRaster(DummyUsage.Create(raster).OfferTransfer(), null, raster.getFullIndexExtent(), false);
        }
    }
}
