/*
 * Declares a data-analysis module with a localized description and category and no commands of its
 * own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleMultiProfile : ModuleBase
{
    public const string Name = "MultiProfile";

    public override string LocalizedDescription => ResLibViewerStrings.Multi_Profile;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Analysis;
}
