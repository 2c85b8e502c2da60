/*
 * A value key for one segment, identified by exterior, interior and segment numbers. Equality
 * compares all three fields. The hash combines them with the multiplier 397 under unchecked
 * arithmetic, so overflow wraps instead of throwing.
 */
using System;
using System.Diagnostics.Contracts;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial struct SegmentId : IEquatable<SegmentId>
    {
        public int exteriorId;

        public int interiorId;

        public int segmentId;

        public SegmentId(int exteriorId, int interiorId, int segmentId)
        {
            this.exteriorId = exteriorId;
            this.interiorId = interiorId;
            this.segmentId = segmentId;
        }

        public static bool operator ==(in SegmentId left, in SegmentId right)
        {
            return left.exteriorId == right.exteriorId &&
                   left.interiorId == right.interiorId &&
                   left.segmentId == right.segmentId;
        }

        [Pure]
        public override readonly int GetHashCode()
        {
            unchecked
            {
                return ((exteriorId.GetHashCode() * 397) ^ interiorId.GetHashCode()) * 397 ^ segmentId.GetHashCode();
            }
        }
    }
}
