/*
 * Holds two offsets and five coefficients per axis for a point-fitted transform, and evaluates
 * points through Transform; TryTransform calls Transform and always reports success. The fields
 * are set once in the constructor, so the thread copy, the matching copy and the fast
 * approximation are all this same instance.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems {
    public sealed partial class FivePointCoordTransform : ICoordTransform
    {
        public bool SetSpatRef => false;
        public ISpatRef TargetSpatRef => null;

        private DVector2 fromOffset, toOffset;
        private double xp0, xp1, xp2, xp3, xp4, yp0, yp1, yp2, yp3, yp4;
        /// <summary>
        /// xp and yp need at least five entries each. Their values are copied into fields and the
        /// arrays themselves are not kept.
        /// </summary>
        public FivePointCoordTransform(DVector2 fromOffset, DVector2 toOffset, double[] xp, double[] yp)
        {
            this.fromOffset = fromOffset;
            this.toOffset = toOffset;
            xp0 = xp[0];
            xp1 = xp[1];
            xp2 = xp[2];
            xp3 = xp[3];
            xp4 = xp[4];
            yp0 = yp[0];
            yp1 = yp[1];
            yp2 = yp[2];
            yp3 = yp[3];
            yp4 = yp[4];
        }
        public bool TryTransform(DVector2 inVec, out DVector2 outVec)
        {
            outVec = Transform(inVec);
            return true;
        }

        public void Dispose() { }

        public IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public bool CanCreateFasterApproxTransform => false;

        /// <summary>
        /// Unlike the three- and four-point variants, this variant reports mustBeUsed as true;
        /// toPoints stays null.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = true;
            toPoints = null;
            return this;
        }

        public ICoordTransform CreateVersionForOtherThread() { return this; }

        public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            return this;
        }
    }
}
