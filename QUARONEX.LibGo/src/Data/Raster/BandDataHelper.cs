/*
 * Chooses how a raster band stores its pixels and maps that choice to a concrete band-data type.
 * DetermineMode picks between array-backed Cached storage and dictionary-backed CachedDict storage
 * from the raster's pixel area; it never returns Simple. The two GetBandDataType overloads turn a
 * mode into a closed generic type, one from a compile-time pixel type and one from a runtime
 * RasterPixelType value, and both throw for modes they do not handle.
 */
using System.Numerics;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public static class BandDataHelper
{
    public static BandDataMode DetermineMode(RasterInformation info, bool editMode)
    {
        // Edit mode doubles the side length, which allows four times the pixel area: 8500² =
        // 72,250,000 pixels otherwise and 17000² = 289,000,000 in edit mode.
        int maxWidth = editMode ? 17000 : 8500;

        // The long casts keep Width * Height from overflowing int on large rasters. For example, a
        // 10000 x 8000 raster has 80,000,000 pixels, so it gets CachedDict outside edit mode and
        // Cached in edit mode.
        if ((long)info.Width * info.Height > (long)maxWidth * maxWidth)
            return BandDataMode.CachedDict;
        else
            return BandDataMode.Cached;
    }

    /// <summary>
    /// This is the generic form, where the pixel type is already known at compile time, so only the
    /// mode picks the storage type.
    /// </summary>
    public static Type GetBandDataType<TPixelType>(BandDataMode mode)
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    {
        return mode switch
        {
            BandDataMode.Simple => typeof(SimpleBandData<TPixelType>),
            BandDataMode.Cached => typeof(ArrBandData<TPixelType>),
            BandDataMode.CachedDict => typeof(DictBandData<TPixelType>),
            _ => throw new Exception("Invalid BandDataMode."),
        };
    }

    /// <summary>
    /// This is the runtime form; each mode has its own table that maps pixel types the same way, so
    /// a new pixel type must be added to all three tables.
    /// </summary>
    public static Type GetBandDataType(RasterPixelType pixelType, BandDataMode mode)
    {
        switch (mode)
        {
            // PT_LONG and PT_ULONG map to 32-bit int and uint, PT_CHAR maps to signed sbyte, and
            // the sub-byte types U1, U2 and U4 share byte storage with UCHAR.
            case BandDataMode.Simple:
                return pixelType switch
                {
                    RasterPixelType.PT_Int64 => typeof(SimpleBandData<long>),
                    RasterPixelType.PT_UInt64 => typeof(SimpleBandData<ulong>),
                    RasterPixelType.PT_DOUBLE => typeof(SimpleBandData<double>),
                    RasterPixelType.PT_FLOAT => typeof(SimpleBandData<float>),
                    RasterPixelType.PT_LONG => typeof(SimpleBandData<int>),
                    RasterPixelType.PT_ULONG => typeof(SimpleBandData<uint>),
                    RasterPixelType.PT_SHORT => typeof(SimpleBandData<short>),
                    RasterPixelType.PT_USHORT => typeof(SimpleBandData<ushort>),
                    RasterPixelType.PT_CHAR => typeof(SimpleBandData<sbyte>),
                    RasterPixelType.PT_U1 or RasterPixelType.PT_U2 or RasterPixelType.PT_U4 or RasterPixelType.PT_UCHAR
                        => typeof(SimpleBandData<byte>),
                    RasterPixelType.PT_HALF => typeof(SimpleBandData<Half>),
                    _ => throw new Exception("Unsupported PixelType.")
                };
            case BandDataMode.Cached:
                return pixelType switch
                {
                    RasterPixelType.PT_Int64 => typeof(ArrBandData<long>),
                    RasterPixelType.PT_UInt64 => typeof(ArrBandData<ulong>),
                    RasterPixelType.PT_DOUBLE => typeof(ArrBandData<double>),
                    RasterPixelType.PT_FLOAT => typeof(ArrBandData<float>),
                    RasterPixelType.PT_LONG => typeof(ArrBandData<int>),
                    RasterPixelType.PT_ULONG => typeof(ArrBandData<uint>),
                    RasterPixelType.PT_SHORT => typeof(ArrBandData<short>),
                    RasterPixelType.PT_USHORT => typeof(ArrBandData<ushort>),
                    RasterPixelType.PT_CHAR => typeof(ArrBandData<sbyte>),
                    RasterPixelType.PT_U1 or RasterPixelType.PT_U2 or RasterPixelType.PT_U4 or RasterPixelType.PT_UCHAR
                        => typeof(ArrBandData<byte>),
                    RasterPixelType.PT_HALF => typeof(ArrBandData<Half>),
                    _ => throw new Exception("Unsupported PixelType.")
                };
            case BandDataMode.CachedDict:
                return pixelType switch
                {
                    RasterPixelType.PT_Int64 => typeof(DictBandData<long>),
                    RasterPixelType.PT_UInt64 => typeof(DictBandData<ulong>),
                    RasterPixelType.PT_DOUBLE => typeof(DictBandData<double>),
                    RasterPixelType.PT_FLOAT => typeof(DictBandData<float>),
                    RasterPixelType.PT_LONG => typeof(DictBandData<int>),
                    RasterPixelType.PT_ULONG => typeof(DictBandData<uint>),
                    RasterPixelType.PT_SHORT => typeof(DictBandData<short>),
                    RasterPixelType.PT_USHORT => typeof(DictBandData<ushort>),
                    RasterPixelType.PT_CHAR => typeof(DictBandData<sbyte>),
                    RasterPixelType.PT_U1 or RasterPixelType.PT_U2 or RasterPixelType.PT_U4 or RasterPixelType.PT_UCHAR
                        => typeof(DictBandData<byte>),
                    RasterPixelType.PT_HALF => typeof(DictBandData<Half>),
                    _ => throw new Exception("Unsupported PixelType.")
                };
            // An unknown mode throws before any pixel type is examined.
            default:
                throw new Exception("Invalid RasterBandDataMode.");
        }
    }
}
