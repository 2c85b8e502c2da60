/*
 * Derives, once per pixel type, the raster pixel-type tag, byte size, default no-data value and
 * statistics computer by testing TPixelType against a fixed list of built-in numeric types. The
 * results live in static readonly fields of each closed generic class. They are computed when that
 * class is first initialised and shared by every later caller. GetNoDataValue turns an optional
 * double into a pixel value and falls back to the default.
 */
using QUARONEX.LibGo.Helpers.StatsComputer;
using QUARONEX.LibGo.Raster;
using System.Numerics;

namespace QUARONEX.LibGo.Helpers.NumericConverters;

public static class NumericConverter<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType> {
    private static unsafe int determineBytesPerPixel() {
        // sizeof on the unmanaged type gives its in-memory size, for example 8 for double and 2
        // for Half.
        return sizeof(TPixelType);
    }

    private static RasterPixelType determinePixelType() {
        var pixelType = typeof(TPixelType);
        if (pixelType == typeof(long)) return RasterPixelType.PT_Int64;
        if (pixelType == typeof(ulong)) return RasterPixelType.PT_UInt64;
        if (pixelType == typeof(double)) return RasterPixelType.PT_DOUBLE;
        if (pixelType == typeof(float)) return RasterPixelType.PT_FLOAT;
        // int and uint map to the LONG tags, and sbyte and byte to the CHAR tags. Any unlisted
        // type, DummyNumber included, gets PT_UNKNOWN.
        if (pixelType == typeof(int)) return RasterPixelType.PT_LONG;
        if (pixelType == typeof(uint)) return RasterPixelType.PT_ULONG;
        if (pixelType == typeof(short)) return RasterPixelType.PT_SHORT;
        if (pixelType == typeof(ushort)) return RasterPixelType.PT_USHORT;
        if (pixelType == typeof(sbyte)) return RasterPixelType.PT_CHAR;
        if (pixelType == typeof(byte)) return RasterPixelType.PT_UCHAR;
        if (pixelType == typeof(Half)) return RasterPixelType.PT_HALF;
        return RasterPixelType.PT_UNKNOWN;
    }

    /// <summary>
    /// Each branch must box exactly TPixelType, because the unboxing cast in DefaultNoDataValue
    /// throws InvalidCastException otherwise; hence literals such as 0UL and (ushort)0. Signed
    /// types default to their minimum value and unsigned types to 0.
    /// </summary>
    private static object determineDefaultNoDataVal() {
        var pixelType = typeof(TPixelType);
        if (pixelType == typeof(double)) return double.MinValue;
        if (pixelType == typeof(float)) return float.MinValue;
        if (pixelType == typeof(Half)) return RasterHelpers.DefaultHalfNoDataVal;
        if (pixelType == typeof(long)) return long.MinValue;
        if (pixelType == typeof(ulong)) return 0UL;
        if (pixelType == typeof(int)) return int.MinValue;
        if (pixelType == typeof(uint)) return 0U;
        if (pixelType == typeof(short)) return short.MinValue;
        if (pixelType == typeof(ushort)) return (ushort)0;
        if (pixelType == typeof(sbyte)) return sbyte.MinValue;
        if (pixelType == typeof(byte)) return (byte)0;
        return default(TPixelType);
    }

    private static object? determineStatsComputer() {
        var pixelType = typeof(TPixelType);
        if (pixelType == typeof(double))
            return new DoubleStatsComputer();
        if (pixelType == typeof(float))
            return new FloatStatsComputer();
        if (pixelType == typeof(Half))
            return new HalfStatsComputer();
        if (pixelType == typeof(long))
            return new LongStatsComputer();
        if (pixelType == typeof(ulong))
            return new ULongStatsComputer();
        if (pixelType == typeof(int))
            return new IntStatsComputer();
        if (pixelType == typeof(uint))
            return new UIntStatsComputer();
        if (pixelType == typeof(short))
            return new ShortStatsComputer();
        if (pixelType == typeof(ushort))
            return new UShortStatsComputer();
        if (pixelType == typeof(sbyte))
            return new SByteStatsComputer();
        if (pixelType == typeof(byte))
            return new ByteStatsComputer();
        // Unlisted types return null. Casting null to the interface succeeds, so StatsComputer is
        // then null; the ! only silences the compiler.
        return null;
    }

    public static readonly IStatsComputer<TPixelType> StatsComputer =
        (IStatsComputer<TPixelType>)determineStatsComputer()!;

    public static TPixelType GetNoDataValue(double? doubleNoDataValue) {
        // Example: for short, null yields the DefaultNoDataValue of -32768, while a given double
        // goes through Generic.FromDouble.
        return doubleNoDataValue.HasValue
            ? Generic.FromDouble<TPixelType>(doubleNoDataValue.Value)
            : DefaultNoDataValue;
    }

    public static readonly TPixelType DefaultNoDataValue =
        (TPixelType)determineDefaultNoDataVal();

    public static readonly RasterPixelType PixelType =
        determinePixelType();

    public static readonly int BytesPerPixel = determineBytesPerPixel();
}
