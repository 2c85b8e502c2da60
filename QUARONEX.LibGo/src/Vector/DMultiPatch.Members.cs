/*
 * Structural comparison of multipatches: same mode, the same vertices in order, and indices either
 * both default or equal element by element.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DMultiPatch
    {
        public bool IsSameMultiPatch(DMultiPatch other)
        {
            if (ReferenceEquals(other, this))
                return true;
            return other != null && MultiPointMode == other.MultiPointMode
                && verts.SequenceEqual(other.verts)
                && indices.IsDefault == other.indices.IsDefault && (indices.IsDefault || indices.SequenceEqual(other.indices));
        }
    }
}
