/*
 * Estimates a Z value at an (X, Y) position by inverse distance weighting over a fixed set of
 * support points, with any power applied to the distance. InvDistInterpolator.Create builds it for
 * exponents other than 1, 2 and 4.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators
{
    public sealed class InvDistExpInterpolator : IInterpolator
    {
        private readonly DVector3[] supportPnts;
        private readonly double invDistExpHalf;
        internal InvDistExpInterpolator(DVector3[] supportPnts, double invDistExp)
        {
            this.supportPnts = supportPnts;
            // The exponent is halved once here because the loop raises the squared distance:
            // (d²)^(p/2) = d^p, so no square root is needed. For p = 3 and d = 2, 4^1.5 = 8.
            this.invDistExpHalf = 0.5 * invDistExp;
        }

        public bool TryGetInterpolated(double X, double Y, out double interpolated)
        {
            double total = 0.0;
            double totalWeights = 0.0;

            foreach (DVector3 supportPnt in supportPnts)
            {
                double tmpDx = supportPnt.X - X;
                double tmpDy = supportPnt.Y - Y;
                var tmpDist = tmpDx * tmpDx + tmpDy * tmpDy;
                // An exact hit on a support point returns its Z directly, which also avoids
                // dividing by a zero distance.
                if(tmpDist == 0)
                {
                    interpolated = supportPnt.Z;
                    return true;
                }

                var tmp = 1.0 / Math.Pow(tmpDist, this.invDistExpHalf);
                totalWeights += tmp;
                total += tmp * supportPnt.Z;
            }

            
            // With no support points both sums stay 0, the quotient is NaN and false is returned.
            interpolated = total / totalWeights;
            return totalWeights > 0;
        }

        public void Dispose()
        {
            
        }
    }
}
