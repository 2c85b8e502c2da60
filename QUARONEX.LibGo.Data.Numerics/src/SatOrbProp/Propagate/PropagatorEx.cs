using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

/// <summary>
/// Propagates the orbit of one TLE to absolute times.
/// </summary>
public class PropagatorEx
{
    private readonly TleOrbit orbit;
    private readonly IPropagator propagator;

    public PropagatorEx(TleOrbit orbit)
    {
        this.orbit = orbit;
        // Orbits with a period of 225 minutes or more take the deep-space model.
        propagator = orbit.ElementSet.isDeep() ? new Sdp4Propagator(orbit.ElementSet) : new Sgp4Propagator(orbit.ElementSet);
    }

    /// <summary>
    /// Orbital state at the given time.
    /// </summary>
    public OrbitalState ComputeOrbitalState(TimeJulian time)
    {
        double tsince = (time.JulianDays - orbit.EpochTimeJulian.JulianDays) * C1.XMNPDA;
        return propagator.propagate(tsince);
    }
}
