/*
 * Defines the callback that turns a found raster path into simple metadata, given process info,
 * loading info, configuration and an optional download URL.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    public delegate SimpleMetaData RasterFoundFunc(ProcessInfo processInfo, MetadataLoadingInfo loadingInfo, ExtractMetaDataConfiguration configuration,
        string path, string downloadUrl = null);
}
