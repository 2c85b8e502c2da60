using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

/// <summary>
/// Position (metres) and velocity (metres per second) of a satellite in the true equator, mean
/// equinox (TEME) frame of the SGP4 model.
/// </summary>
public record OrbitalState(DVector3 Position, DVector3 Velocity);
