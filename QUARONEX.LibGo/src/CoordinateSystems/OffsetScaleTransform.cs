/*
 * Describes a 2D transform by an offset and a per-axis scale, both readonly and exposed through
 * properties. No state changes after construction, so the thread copy, the matching copy and the
 * fast approximation are this same instance, and disposing frees nothing.
 */
using System.Collections.Generic;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed partial class OffsetScaleTransform : ICoordTransform
    {
        private readonly DVector2 offset;
        private readonly DVector2 scale;

        /// <summary>
        /// Both properties return copies of the readonly fields' values.
        /// </summary>
        public DVector2 Offset => this.offset;

        public DVector2 Scale => this.scale;

        public OffsetScaleTransform(DVector2 offset, DVector2 scale)
        {
            this.offset = offset;
            this.scale = scale;
        }

        public bool SetSpatRef => false;

        public ISpatRef TargetSpatRef => null;

        public void Dispose()
        {
        }

        public System.Collections.Generic.IEnumerable<ICoordTransform> GetSingleTransforms()
        {
            yield return this;
        }

        public bool CanCreateFasterApproxTransform => false;

        /// <summary>
        /// Reports mustBeUsed false and leaves toPoints null; fromPoints is ignored.
        /// </summary>
        public ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed)
        {
            mustBeUsed = false;
            toPoints = null;
            return this;
        }

        public ICoordTransform CreateVersionForOtherThread()
        {
            return this;
        }

        public ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef)
        {
            return this;
        }
    }
}
