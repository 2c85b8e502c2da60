/*
 * Holds a 3D offset and a per-axis scale in readonly fields, with no spatial reference set and
 * nothing to release on Dispose.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed partial class OffsetScaleTransform3D : ICoordTransform3D
    {
        private readonly DVector3 offset;
        private readonly DVector3 scale;

        public OffsetScaleTransform3D(DVector3 offset, DVector3 scale)
        {
            this.offset = offset;
            this.scale = scale;
        }

        public bool SetSpatRef => false;

        public ISpatRef TargetSpatRef => null;

        public void Dispose()
        {
        }
    }
}
