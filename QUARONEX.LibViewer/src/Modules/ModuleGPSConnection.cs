/*
 * Declares a location-services module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleGPSConnection : ModuleBase
{
    public const string Name = "GPSConnection";

    public override string LocalizedDescription => ResLibViewerStrings.GPS_Connection;

    public override string LocalizedCategory => ResLibViewerStrings.Location_Services;
}
