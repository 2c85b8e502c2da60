/*
 * Declares a module with a localized description, a null category and no commands of its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCustomizeToolbars : ModuleBase
{
    public const string Name = "CustomizeToolbars";

    public override string LocalizedDescription => ResLibViewerStrings.Customize_Toolbars;

    public override string LocalizedCategory => null;
}
