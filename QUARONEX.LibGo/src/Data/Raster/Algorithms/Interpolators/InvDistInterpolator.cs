/*
 * Estimates a Z value at an (X, Y) position by inverse distance weighting with weight 1/d, and
 * provides the factory that picks an interpolator for a given exponent. The weighted mean is
 * rebuilt from all support points on every call, so the cost grows linearly with their count.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Interpolators
{
    public sealed class InvDistInterpolator : IInterpolator
    {
        private readonly DVector3[] supportPnts;
        /// <summary>
        /// Exponents 1, 2 and 4 each get a dedicated class, and any other value, fractional ones
        /// included, goes to the general Math.Pow version. The comparisons are exact, so 2.0000001
        /// takes the general path.
        /// </summary>
        public static IInterpolator Create(DVector3[] supportPnts, double exp)
        {
            if(exp == 1)
            {
                return new InvDistInterpolator(supportPnts);
            }
            else if(exp == 2)
            {
                return new InvDistSquaredInterpolator(supportPnts);
            }
            else if(exp == 4)
            {
                return new InvDistQuadInterpolator(supportPnts);
            }
            else
            {
                return new InvDistExpInterpolator(supportPnts, exp);
            }
        }


        internal InvDistInterpolator(DVector3[] supportPnts)
        {
            this.supportPnts = supportPnts;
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
                if(tmpDist == 0)
                {
                    interpolated = supportPnt.Z;
                    return true;
                }

                // The weight is 1/d. Example: Z 10 at distance 1 and Z 20 at distance 3 give
                // weights 1 and 1/3, so (10 + 20/3) / (4/3) = 12.5.
                var tmp = 1.0 / Math.Sqrt(tmpDist);
                totalWeights += tmp;
                total += tmp * supportPnt.Z;
            }

            
            // An empty support set yields 0/0 = NaN and returns false, so callers must check the
            // result before using the value.
            interpolated = total / totalWeights;
            return totalWeights > 0;
        }

        public void Dispose()
        {
            
        }
    }
}
