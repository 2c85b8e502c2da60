/*
 * Holds fixed numeric constants for the propagators. Three are computed once at type
 * initialization from literals and AE. The rest are compile-time constants. Because AE is 1.0, the
 * powers of AE leave CK2 and CK4 equal to their leading factors.
 */
using System;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;
internal static class C1
{
    public static readonly double CK2 = 0.000541308 * Math.Pow(AE, 2.0);

    public static readonly double CK4 = 0.6209887499999999E-06 * Math.Pow(AE, 4.0);
    public static readonly double QOMS2T = Math.Pow(0.006584997024992416, 4.0);

    public const double E6A = 1.0E-6;

    public const double E10A = 1.0E-10;

    public const double TOTHRD = 0.66666667;

    public const double XJ2 = 0.001082616;

    public const double XJ4 = -1.65597E-06;

    public const double XJ3 = -2.53881E-06;

    public const double XKE = 0.07436691613317;

    public const double XKMPER = 6378.135;

    public const double XMNPDA = 1440.0;

    public const double AE = 1.0;

    public const double QO = 120.0;

    public const double SO = 78.0;

    public const double S = 1.0122292801892716;
}
