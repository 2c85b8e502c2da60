namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;

internal static class MathUtils
{
    /// <summary>
    /// Days since 1950 Jan 0.0 UTC for a TLE epoch in YYDDD.DDDDDDDD form (as THETAG of
    /// Spacetrack Report No. 3). Two-digit years below 57 belong to the 2000s.
    /// </summary>
    public static double computeDS50(double epoch)
    {
        int jy = (int)((epoch + 2.0e-7) * 1.0e-3);
        double d = epoch - jy * 1.0e3;
        if (jy < 57)
        {
            jy += 100;
        }

        int n = jy < 70 ? (jy - 72) / 4 : (jy - 69) / 4;
        return 7305.0 + 365.0 * (jy - 70) + n + d;
    }
}
