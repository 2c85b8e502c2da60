/*
 * Declares a feature-editing module with a localized description and category, adding no commands
 * beyond the base initialization.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePredefinedAttributes : ModuleBase
{
    public const string Name = "PredefinedAttributes";

    public override string LocalizedDescription => ResLibViewerStrings.Predefined_Feature_Attributes;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
