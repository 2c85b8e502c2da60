/*
 * Declares a feature-editing module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleLineSplitEditing : ModuleBase
{
    public const string Name = "LineSplitEditing";

    public override string LocalizedDescription => ResLibViewerStrings.Line_Split_Editing;

    public override string LocalizedCategory => ResLibViewerStrings.Feature_Editing;
}
