/*
 * Declares a data-analysis module with a localized description and category and no commands of its
 * own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleFeatureSearch : ModuleBase
{
    public const string Name = "FeatureSearch";

    public override string LocalizedDescription => ResLibViewerStrings.Feature_Search;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;
}
