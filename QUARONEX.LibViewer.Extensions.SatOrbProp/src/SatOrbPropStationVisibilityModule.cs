/*
 * Declares a module named for station visibility, whose description joins the orbit propagation
 * and station visibility strings with a space.
 */
namespace QUARONEX.LibViewer.Extensions.SatOrbProp
{
    public sealed class SatOrbPropStationVisibilityModule : Modules.ModuleBase
    {
        public const string Name = "SatOrbPropStationVisibility";
        public override string LocalizedDescription => ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation + " " + ResLibViewerExtSatOrbPropStrings.Station_Visibility;
        public override string LocalizedCategory => ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation;
    }
}
