using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;

/// <summary>
/// Greenwich mean sidereal time of a moment (IAU 1982 formula), which turns the inertial TEME
/// frame of the propagator into the Earth-fixed frame.
/// </summary>
public class GreenwichMeanSiderealTime
{
    public readonly TimeJulian Time;

    /// <summary>
    /// Sidereal angle in radians, in [0, 2π).
    /// </summary>
    public readonly double Angle;

    public GreenwichMeanSiderealTime(TimeJulian time)
    {
        Time = time;
        double t = (time.JulianDays - 2451545.0) / 36525.0;
        double seconds = 67310.54841 + (876600.0 * 3600.0 + 8640184.812866) * t + 0.093104 * t * t - 6.2e-6 * t * t * t;
        double angle = seconds % 86400.0 * (2 * Math.PI / 86400.0);
        Angle = angle < 0 ? angle + 2 * Math.PI : angle;
    }

    /// <summary>
    /// Rotates an inertial (TEME) vector about the Z axis into the Earth-fixed frame.
    /// </summary>
    internal DVector3 ToEcef(DVector3 eci)
    {
        double c = Math.Cos(Angle), s = Math.Sin(Angle);
        return new DVector3(c * eci.X + s * eci.Y, -s * eci.X + c * eci.Y, eci.Z);
    }
}
