/*
 * Creates temporary raster readers by passing the raster information to
 * RaLeRasterReaderHelpers.CreateReader, with null as its first argument.
 */
namespace QUARONEX.LibGo.Data.Raster
{
    public class RaleTempRasterReaderProvider : ITempRasterReaderProvider
    {
        public IRasterReaderWriter CreateTempRasterReader(QUARONEX.LibGo.Raster.RasterInformation rasterInfo)
        {
            return RaLeRasterReaderHelpers.CreateReader(null, rasterInfo);
        }
    }
}
