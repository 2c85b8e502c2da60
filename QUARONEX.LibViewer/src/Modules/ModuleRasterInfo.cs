/*
 * Declares a data-analysis module with a localized description and category and no commands of its
 * own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterInfo : ModuleBase
{
    public const string Name = "RasterInfo";

    public override string LocalizedDescription => ResLibViewerStrings.Raster_Info;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;
}
