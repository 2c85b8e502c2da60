/*
 * Declares a feature-editing module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleSeedGrowTool : ModuleBase
{
    public const string Name = "SeedGrowTool";

    public override string LocalizedDescription => ResLibViewerStrings.Raster_Seed_Grow_Tool;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
