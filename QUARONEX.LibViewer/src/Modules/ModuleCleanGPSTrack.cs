/*
 * Declares a location-services module with a localized description and category and no commands of
 * its own.
 */
namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCleanGPSTrack : ModuleBase
{
    public const string Name = "CleanGPSTrack";

    public override string LocalizedDescription => ResLibViewerStrings.Clean_GPS_Track;

    public override string LocalizedCategory => ResLibViewerStrings.Location_Services;
}
