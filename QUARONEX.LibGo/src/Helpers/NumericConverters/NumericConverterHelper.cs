/*
 * Maps a pixel type to its statistics computer type, using the same eleven cases NumericConverter
 * uses when it creates the computer.
 */
using QUARONEX.LibGo.Helpers.StatsComputer;

namespace QUARONEX.LibGo.Helpers.NumericConverters;

public static class NumericConverterHelper {
    public static Type GetStatsComputerType(Type pixelType) {
        if (pixelType == typeof(double)) return typeof(DoubleStatsComputer);
        if (pixelType == typeof(float)) return typeof(FloatStatsComputer);
        if (pixelType == typeof(Half)) return typeof(HalfStatsComputer);
        if (pixelType == typeof(long)) return typeof(LongStatsComputer);
        if (pixelType == typeof(ulong)) return typeof(ULongStatsComputer);
        if (pixelType == typeof(int)) return typeof(IntStatsComputer);
        if (pixelType == typeof(uint)) return typeof(UIntStatsComputer);
        if (pixelType == typeof(short)) return typeof(ShortStatsComputer);
        if (pixelType == typeof(ushort)) return typeof(UShortStatsComputer);
        if (pixelType == typeof(sbyte)) return typeof(SByteStatsComputer);
        if (pixelType == typeof(byte)) return typeof(ByteStatsComputer);
        // NumericConverter yields null for an unlisted type, but this method throws
        // NotSupportedException instead.
        throw new NotSupportedException();
    }
}
