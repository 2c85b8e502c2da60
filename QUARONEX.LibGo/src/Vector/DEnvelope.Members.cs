/*
 * Snapping and reference or value comparison for an envelope. Snap scans the four extent corners,
 * or the four border segments between them, and keeps the closest result within the limit.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DEnvelope
    {
        /// <summary>Snaps to the nearest corner within the distance, or (with <paramref name="checkLines"/>) to the nearest border point.</summary>
        public override bool Snap(DVector2 pos, double maxSnapDist, bool checkLines, out DVector2 snapPos, out double snapDist)
        {
            snapPos = default;
            snapDist = maxSnapDist;
            bool found = false;
            Span<DVector2> corners = stackalloc DVector2[4];
            extent.getCorners(corners);
            for (int i = 0; i < 4; i++)
            {
                DVector2 nearest = corners[i];
                // Segment i runs from corner i to the next corner, with 3 wrapping to 0 to close
                // the border.
                double dist = checkLines
                    ? GeometryHelpers.GetDistPointSegment(corners[i], corners[(i + 1) % 4], pos, out nearest, out _)
                    : (corners[i] - pos).Length();
                // Using <= lets a distance exactly equal to maxSnapDist count, and on a tie the
                // later corner or segment replaces the earlier one.
                if (dist <= snapDist)
                {
                    snapDist = dist;
                    snapPos = nearest;
                    found = true;
                }
            }
            return found;
        }

        public bool IsSameEnvelope(DEnvelope other)
        {
            if (ReferenceEquals(other, this))
                return true;
            return other != null && IsZAware == other.IsZAware && extent == other.extent && ZMin.Equals(other.ZMin) && MaxZ.Equals(other.MaxZ);
        }
    }
}
