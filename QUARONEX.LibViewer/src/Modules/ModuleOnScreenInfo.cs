/*
 * Declares a module with a localized description, a null category and no commands.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleOnScreenInfo : ModuleBase
{
    public const string Name = "OnScreenInfo";

    public override string LocalizedDescription => ResLibViewerStrings.On_Screen_Info;

    public override string LocalizedCategory => null;
}
