/*
 * Declares a module with a fixed, unlocalized description, a localized category and no commands.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleSetRasterProps : ModuleBase
{
    public const string Name = "SetRasterProps";

    public override string LocalizedDescription => "Set Raster Props";

    public override string LocalizedCategory => ResLibViewerStrings.Specific_Workflows;
}
