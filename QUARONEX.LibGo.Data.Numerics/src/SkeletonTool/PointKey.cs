/*
 * Builds an order-independent key from three integers by ordering them in the constructor, so
 * equality and hashing compare the normalized fields.
 */
using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    public readonly struct PointKey : IEquatable<PointKey>
    {
        public readonly int Smallest;
        public readonly int Middle;
        public readonly int Largest;

        public PointKey(int a, int b, int c)
        {
            // Compare-swap a-b, then b-c, then a-b again: if each call puts its pair in ascending
            // order, this three-step network fully sorts a, b, c.
            MiscHelpers.SwapIfNec(ref a, ref b);
            MiscHelpers.SwapIfNec(ref b, ref c);
            MiscHelpers.SwapIfNec(ref a, ref b);

            this.Smallest = a;
            this.Middle = b;
            this.Largest = c;
        }

        /// <summary>
        /// Packs the fields at 20-bit offsets into one ulong, e.g. (1,2,3) gives 1 + 2·2^20 +
        /// 3·2^40.
        /// </summary>
        public override int GetHashCode() => ((ulong)Smallest + ((ulong)Middle << 20) + ((ulong)Largest << 40)).GetHashCode();

        public override bool Equals(object obj)
        {
            if (obj is PointKey x)
            {
                return this.Equals(x);
            }
            return false;
        }

        public bool Equals(PointKey other) => this.Smallest == other.Smallest && this.Middle == other.Middle && this.Largest == other.Largest;
        public static bool operator ==(PointKey left, PointKey right) => left.Equals(right);
        public static bool operator !=(PointKey left, PointKey right) => !(left == right);
    }
}
