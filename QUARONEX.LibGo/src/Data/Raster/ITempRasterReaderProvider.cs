using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// this provider is responsible for creating plane files in memory.
    /// </summary>
    public interface ITempRasterReaderProvider
    {
        /// <summary>
        /// return null if the given properties are not supported
        /// </summary>
        IRasterReaderWriter? CreateTempRasterReader(RasterInformation rasterInfo);
    }
}
