/*
 * Inverse-distance interpolation weighted by 1/d⁴, which makes near points dominate. Example: Z 10
 * at distance 1 and Z 20 at distance 2 give (10 + 20/16)/(1 + 1/16) ≈ 10.59. A point exactly at
 * (X, Y) returns its own Z.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators;

public sealed class InvDistQuadInterpolator : IInterpolator
{
    private readonly Vector.DVector3[] supportPnts;

    internal InvDistQuadInterpolator(Vector.DVector3[] supportPnts)
    {
        this.supportPnts = supportPnts;
    }


    public bool TryGetInterpolated(double X, double Y, out double interpolated)
    {
        double sum = 0;
        double w, tmpX, tmpY, distSqrt;
        double sumW = 0;

        foreach (Vector.DVector3 p in supportPnts)
        {
            tmpX = p.X - X;
            tmpY = p.Y - Y;
            distSqrt = tmpX * tmpX + tmpY * tmpY;
            if (distSqrt == 0)
            {
                interpolated = p.Z;
                return true;
            }
            w = 1 / (distSqrt * distSqrt);
            sumW += w;
            sum += w * p.Z;
        }

        // With no support points this is 0/0 = NaN, and the false return marks it.
        interpolated = sum / sumW;
        return sumW > 0;
    }

    public void Dispose()
    {
    }
}
