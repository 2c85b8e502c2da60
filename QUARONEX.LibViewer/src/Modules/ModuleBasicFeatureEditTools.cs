/*
 * Declares a feature-editing module exposing only its localized description and category; it adds
 * no commands of its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleBasicFeatureEditTools : ModuleBase
{
    public const string Name = "BasicFeatureEditTools";

    public override string LocalizedDescription => ResLibViewerStrings.Basic_Feature_Edit_Tools;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
