/*
 * Declares a graphics-editing module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleKMLImportExport : ModuleBase
{
    public const string Name = "KMLImportExport";

    public override string LocalizedDescription => ResLibViewerStrings.KML_Import_Export;

    public override string LocalizedCategory => ResLibViewerStrings.Graphics_Editing;
}
