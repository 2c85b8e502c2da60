/*
 * Declares a feature-editing module that supplies only its localized description and category,
 * keeping the base initialization unchanged.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleAdvancedFeatureEditTools : ModuleBase
{
    public const string Name = "AdvancedFeatureEditTools";

    public override string LocalizedDescription => ResLibViewerStrings.Advanced_Feature_Edit_Tools;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
