/*
 * Describes a 2D shift by a single readonly offset. No state changes after construction, so the
 * copy methods return this instance, and Dispose frees nothing.
 */
using System.Collections.Generic;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed partial class OffsetTransform : ICoordTransform
    {
        public readonly DVector2 Offset;

        public OffsetTransform(DVector2 offset)
        {
            Offset = offset;
        }

        /// <summary>
        /// Gives the same result as the DVector2 constructor; it only builds the vector from the
        /// two numbers.
        /// </summary>
        public OffsetTransform(double xOffset, double yOffset)
        {
            Offset = new DVector2(xOffset, yOffset);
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
        /// Reports mustBeUsed false with toPoints null and returns this instance.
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
