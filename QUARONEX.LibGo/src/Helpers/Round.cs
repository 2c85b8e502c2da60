using System;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Rounds floating values to the nearest integer of the named type, midpoints away from zero
    /// (2.5 gives 3, -2.5 gives -3), like MathEx.Round. Values outside the target range saturate
    /// to its minimum or maximum, and NaN gives 0.
    /// </summary>
    public static class Round
    {
        public static int Int(double a) => (int)Math.Round(a, MidpointRounding.AwayFromZero);

        public static int Int(Half a) => Int((double)a);

        /// <summary>
        /// Midpoints go to the bigger integer (-0.5 gives 0, 0.5 gives 1), the rest to the nearest.
        /// </summary>
        public static int BiggerInt(double a) => (int)Math.Floor(a + 0.5);

        public static long Long(double a) => (long)Math.Round(a, MidpointRounding.AwayFromZero);

        public static long Long(Half a) => Long((double)a);

        public static short Short(double a) => (short)Math.Clamp(Math.Round(a, MidpointRounding.AwayFromZero), short.MinValue, short.MaxValue);

        public static short Short(Half a) => Short((double)a);

        public static sbyte SByte(double a) => (sbyte)Math.Clamp(Math.Round(a, MidpointRounding.AwayFromZero), sbyte.MinValue, sbyte.MaxValue);

        public static sbyte SByte(Half a) => SByte((double)a);

        public static byte Byte(double a) => (byte)Math.Clamp(Math.Round(a, MidpointRounding.AwayFromZero), byte.MinValue, byte.MaxValue);

        public static byte Byte(Half a) => Byte((double)a);

        public static ushort UShort(double a) => (ushort)Math.Clamp(Math.Round(a, MidpointRounding.AwayFromZero), ushort.MinValue, ushort.MaxValue);

        public static ushort UShort(Half a) => UShort((double)a);

        public static uint UInt(double a) => (uint)Math.Round(a, MidpointRounding.AwayFromZero);

        public static uint UInt(Half a) => UInt((double)a);

        public static ulong ULong(double a) => (ulong)Math.Round(a, MidpointRounding.AwayFromZero);

        public static ulong ULong(Half a) => ULong((double)a);
    }
}
