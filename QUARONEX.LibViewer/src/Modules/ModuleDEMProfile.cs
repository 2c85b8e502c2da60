/*
 * Declares a data-analysis module with a localized description and category and no commands of its
 * own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleDEMProfile : ModuleBase
{
    public const string Name = "DEMProfile";

    public override string LocalizedDescription => ResLibViewerStrings.DEM_Profile;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;
}
