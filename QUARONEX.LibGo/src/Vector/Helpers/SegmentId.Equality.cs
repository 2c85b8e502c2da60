/*
 * Inequality and both Equals overloads derive from the == operator, so all three always agree with
 * it.
 */
namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial struct SegmentId
    {
        public static bool operator !=(in SegmentId left, in SegmentId right) => !(left == right);

        public readonly bool Equals(SegmentId other) => this == other;

        public override readonly bool Equals(object obj) => obj is SegmentId other && this == other;
    }
}
