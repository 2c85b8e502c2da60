/*
 * Declares a module with a fixed name, a literal description and the shared orbit propagation
 * category string.
 */
namespace QUARONEX.LibViewer.Extensions.SatOrbProp
{
    public sealed class SatOrbPropAosLosModule : Modules.ModuleBase
    {
        public const string Name = "SatOrbPropAosLos";
        public override string LocalizedDescription => "Satellite Orbit Propagation AOS/LOS XML Creation";
        public override string LocalizedCategory => ResLibViewerExtSatOrbPropStrings.Satellite_Orbit_Propagation;
    }
}
