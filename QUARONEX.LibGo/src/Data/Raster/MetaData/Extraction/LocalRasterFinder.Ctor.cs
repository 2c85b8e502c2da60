/*
 * Builds the finder by passing loading info, configuration and the found-raster callback unchanged
 * to the base constructor.
 */
namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    public partial class LocalRasterFinder
    {
        public LocalRasterFinder(MetadataLoadingInfo loadingInfo, ExtractMetaDataConfiguration configuration, RasterFoundFunc extractMetadataCallback)
            : base(loadingInfo, configuration, extractMetadataCallback)
        {
        }
    }
}
