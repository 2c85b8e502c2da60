using System;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

/// <summary>
/// Earth model of the orbit propagation (WGS-72, as SGP4 uses it) and angle conversions.
/// </summary>
public static class SatelliteGlobals
{
    /// <summary>
    /// Equator radius in metres.
    /// </summary>
    public const double GeocentricEquatorRadius = 6378135.0;

    public const double Flattening = 1.0 / 298.26;

    public const double ToRadians = Math.PI / 180.0;

    public const double ToDegrees = 180.0 / Math.PI;
}
