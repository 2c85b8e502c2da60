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
        if (orbit.ElementSet.isDeep())
        {
            throw new NotSupportedException($"{orbit.SatelliteName}: orbits with a period of 225 minutes or more need the deep-space model (SDP4), which is not available.");
        }

        propagator = new Sgp4Propagator(orbit.ElementSet);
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
