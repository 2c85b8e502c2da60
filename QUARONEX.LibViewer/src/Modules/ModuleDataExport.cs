/*
 * Declares a data-processing module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleDataExport : ModuleBase
{
    public const string Name = "DataExport";

    public override string LocalizedDescription => ResLibViewerStrings.Data_Export;

    public override string LocalizedCategory => ResLibViewerStrings.Data_Processing;
}
