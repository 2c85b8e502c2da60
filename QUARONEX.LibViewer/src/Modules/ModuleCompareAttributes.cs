/*
 * Declares a feature-editing module with a localized description and category, adding no commands
 * beyond the base initialization.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCompareAttributes : ModuleBase
{
    public const string Name = "CompareAttributes";

    public override string LocalizedDescription => ResLibViewerStrings.Compare_Attributes;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
