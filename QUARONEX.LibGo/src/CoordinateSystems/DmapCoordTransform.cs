/*
 * Maps a 2D point through a second-order polynomial in X and Y, with six coefficients per output
 * axis held in plain fields. Nothing changes after construction, so the thread copy, the matching
 * copy, the fast approximation and the single-transform listing all return this same instance, and
 * TryTransform always reports success.
 */
using System;
using System.Collections.Generic;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

using M = System.Math;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed class DmapCoordTransform : ICoordTransform
    {
        private double xparam0, xparam1, xparam2, xparam3, xparam4, xparam5;
        private double yparam0, yparam1, yparam2, yparam3, yparam4, yparam5;

        /// <summary>
        /// Only the first six entries of each array are read: a shorter array throws
        /// IndexOutOfRangeException, and extra entries are ignored. The order follows Transform:
        /// constant, X, Y, X·Y, X², Y².
        /// </summary>
        public DmapCoordTransform(double[] xparam, double[] yparam)
        {
            xparam0 = xparam[0];
            xparam1 = xparam[1];
            xparam2 = xparam[2];
            xparam3 = xparam[3];
            xparam4 = xparam[4];
            xparam5 = xparam[5];

            yparam0 = yparam[0];
            yparam1 = yparam[1];
            yparam2 = yparam[2];
            yparam3 = yparam[3];
            yparam4 = yparam[4];
            yparam5 = yparam[5];
        }

        public bool SetSpatRef => false;

        public ISpatRef TargetSpatRef => null;

        public DVector2 Transform(DVector2 vec)
        {
            DVector2 res = new DVector2();
            // Example: xparam {10,1,0,0,0,0} with yparam {20,0,1,0,0,0} is a pure shift, so (1,2)
            // becomes (11,22).
            res.X = xparam0 + xparam1 * vec.X + xparam2 * vec.Y + xparam3 * vec.X * vec.Y + xparam4 * vec.X * vec.X + xparam5 * vec.Y * vec.Y;
            res.Y = yparam0 + yparam1 * vec.X + yparam2 * vec.Y + yparam3 * vec.X * vec.Y + yparam4 * vec.X * vec.X + yparam5 * vec.Y * vec.Y;
            return res;
        }

        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            outVec = Transform(inVec);
            return true;
        }

        public void Dispose()
        {
        }

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public bool CanCreateFasterApproxTransform => false;

        /// <summary>
        /// fromPoints is not read; the caller gets this instance, mustBeUsed true and a null
        /// toPoints.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = true;
            toPoints = null;
            return this;
        }

        public ICoordTransform CreateVersionForOtherThread()
        {
            return this;
        }

        public ICoordTransform CreateMatching(Extent extent, Indices.Index2 size, ISpatRef spatRef)
        {
            return this;
        }
    }
}
