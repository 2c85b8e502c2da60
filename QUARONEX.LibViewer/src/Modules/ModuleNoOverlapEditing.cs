/*
 * Declares a feature-editing module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleNoOverlapEditing : ModuleBase
{
    public const string Name = "NoOverlapEditing";

    public override string LocalizedDescription => ResLibViewerStrings.No_Overlap_Editing;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
