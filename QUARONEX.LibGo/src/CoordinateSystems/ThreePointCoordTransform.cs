/*
 * Stores two offsets and three coefficients per axis, the count GetTransformParameters solves for
 * from three point pairs, whose terms are 1, x and y. Points are evaluated through Transform,
 * which TryTransform wraps and always reports as successful. Nothing changes after construction,
 * so every copy method returns this instance.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems {
    public sealed partial class ThreePointCoordTransform : ICoordTransform
    {
        public bool SetSpatRef => false;
        public ISpatRef TargetSpatRef => null;

        private DVector2 fromOffset, toOffset;
        private double xp0, xp1, xp2, yp0, yp1, yp2;

        /// <summary>
        /// Both arrays need at least three entries; only their values are copied into fields.
        /// </summary>
        public ThreePointCoordTransform(DVector2 fromOffset, DVector2 toOffset, double[] xp, double[] yp)
        {
            this.fromOffset = fromOffset;
            this.toOffset = toOffset;
            xp0 = xp[0];
            xp1 = xp[1];
            xp2 = xp[2];
            yp0 = yp[0];
            yp1 = yp[1];
            yp2 = yp[2];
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
