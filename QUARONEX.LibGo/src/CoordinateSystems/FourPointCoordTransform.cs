/*
 * Holds two offsets and four coefficients per axis, the count that GetTransformParameters solves
 * for from four point pairs, and evaluates points through Transform; TryTransform wraps Transform
 * and always reports success. No field changes after construction, so every factory member returns
 * this instance.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed partial class FourPointCoordTransform : ICoordTransform
    {
        public bool SetSpatRef { get { return false; } }
        public ISpatRef TargetSpatRef => null;

        private DVector2 fromOffset, toOffset;
        private double xp0, xp1, xp2, xp3, yp0, yp1, yp2, yp3;
        /// <summary>
        /// xp and yp need at least four entries each. Only their values are copied into fields, so
        /// later changes to the arrays have no effect.
        /// </summary>
        public FourPointCoordTransform(DVector2 fromOffset, DVector2 toOffset, double[] xp, double[] yp)
        {
            this.fromOffset = fromOffset;
            this.toOffset = toOffset;
            xp0 = xp[0];
            xp1 = xp[1];
            xp2 = xp[2];
            xp3 = xp[3];
            yp0 = yp[0];
            yp1 = yp[1];
            yp2 = yp[2];
            yp3 = yp[3];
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
        /// Reports mustBeUsed false and returns this instance, with toPoints left null.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = false;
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
