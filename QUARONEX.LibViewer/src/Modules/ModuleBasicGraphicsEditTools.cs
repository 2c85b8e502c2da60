/*
 * Declares a graphics-editing module exposing only its localized description and category; it adds
 * no commands of its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleBasicGraphicsEditTools : ModuleBase
{
    public const string Name = "BasicGraphicsEditTools";

    public override string LocalizedDescription => ResLibViewerStrings.Basic_Graphics_Edit_Tools;

    public override string LocalizedCategory => ResLibViewerStrings.Graphics_Editing;
}
