/*
 * Declares a data-analysis module with a localized description and category and no commands of its
 * own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleViewshedVisualization : ModuleBase
{
    public const string Name = "ViewshedVisualization";

    public override string LocalizedDescription => ResLibViewerStrings.Viewshed_Visualization;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;
}
