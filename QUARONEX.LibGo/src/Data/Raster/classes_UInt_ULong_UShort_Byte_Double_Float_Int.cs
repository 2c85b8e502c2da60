/*
 * Seven readonly structs each give typed pixel access to one raster band: uint, ulong, ushort,
 * byte, double, float and int. Each stores the raster's DataRasterInfo and sends every read, write
 * and block-layout query to a backing object built in its private constructor. The uint, ulong and
 * ushort structs use CachedBandDataClass with a SimpleBlockProviderWrap, and the other four use
 * SimpleBandDataClass. Around that backing object, each struct converts between its pixel type and
 * the other numeric types, tests values against the band's nodata setting, and maps computed
 * doubles back to pixel values. In every struct, ClampToPixelType ends by replacing a result equal
 * to the nodata value with Info.FallbackValue.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

#region uint

/// <summary>
/// Pixel access for an unsigned 32-bit band through the cached backing class; for non-negative
/// input, conversions from floating point round to nearest by adding 0.5 before the cast.
/// </summary>
public readonly struct UIntCachedBandData : IBandData<uint>, IToPixelTypeConverter<uint>
{
    public BandDataMode BandDataMode => BandDataMode.Cached;

    /// <summary>
    /// Because the constructor is private, outside code can only get a populated instance through
    /// this method. It can be called on any instance, including a default one, and it ignores the
    /// receiver's own fields.
    /// </summary>
    public IBandData<uint> Create(DataRasterInfo<uint> rasterInfo, IBandReaderWriter<uint> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new UIntCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    /// <summary>
    /// The struct passes its own type as a type argument to the backing class, alongside the block
    /// provider wrapper for the same pair of types.
    /// </summary>
    private UIntCachedBandData(DataRasterInfo<uint> rasterInfo, IBandReaderWriter<uint> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new CachedBandDataClass<uint, UIntCachedBandData, SimpleBlockProviderWrap<uint, UIntCachedBandData>>(Info,
            bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<uint> Info { get; }
    /// <summary>
    /// Exposes the same backing object that the indexer and the Get/Set methods use, typed as the
    /// interface.
    /// </summary>
    public IBandDataClass<uint> BandDataClass => data;

    /// <summary>
    /// The block counts and sizes are not stored in the struct; each read is forwarded to the
    /// backing object.
    /// </summary>
    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    /// <summary>
    /// Passes raw pixel values straight through, with no conversion and no nodata check.
    /// </summary>
    public uint this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    /// <summary>
    /// Every uint fits exactly in a double, so stored values read back unchanged.
    /// </summary>
    public double GetDouble(int x, int y) => data[x, y];

    /// <summary>
    /// Adding 0.5 before the cast rounds non-negative values with halves going up: 2.5 becomes 3.0
    /// and is stored as 3, while 2.49 becomes 2.99 and is stored as 2.
    /// </summary>
    public void SetDouble(int x, int y, double val) => data[x, y] = (uint) (val + 0.5);

    /// <summary>
    /// A float has a 24-bit significand, so uint values above 16,777,216 can come back rounded; for
    /// example, 16,777,217 reads as 16,777,216.
    /// </summary>
    public float GetFloat(int x, int y) => data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = (uint) (val + 0.5f);

    /// <summary>
    /// Values up to int.MaxValue come back unchanged; larger ones do not fit an int.
    /// </summary>
    public int GetInt(int x, int y) => (int) data[x, y];

    public void SetInt(int x, int y, int val) => data[x, y] = (uint) val;

    public uint GetUInt(int x, int y) => data[x, y];

    public void SetUInt(int x, int y, uint val) => data[x, y] = val;

    /// <summary>
    /// These narrowing getters keep the value only when it fits the target type; in an unchecked
    /// context, the high bits of larger values are dropped.
    /// </summary>
    public short GetShort(int x, int y) => (short) data[x, y];

    /// <summary>
    /// Overload resolution picks this SetInt when the value argument is a short; an int argument
    /// goes to the SetInt above.
    /// </summary>
    public void SetInt(int x, int y, short val) => data[x, y] = (uint) val;

    public ushort GetUShort(int x, int y) => (ushort) data[x, y];

    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    public sbyte GetSByte(int x, int y) => (sbyte) data[x, y];

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (uint) val;

    public byte GetByte(int x, int y) => (byte) data[x, y];

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    /// <summary>
    /// Plain equality with no nodata awareness, so two nodata pixels compare as equal.
    /// </summary>
    public bool IsEqual(uint a, uint b) => (a == b);

    public bool IsDifferent(uint a, uint b) => (a != b);

    /// <summary>
    /// A value counts as nodata only when the band has a nodata value and the value matches it;
    /// with HasNoDataVal false, every value is valid.
    /// </summary>
    public bool IsNoDataValue(uint a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Exact negation of IsNoDataValue, so each value is either valid or nodata and never both.
    /// </summary>
    public bool IsValidValue(uint a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

    public double ToDouble(uint a) => a;

    public float ToFloat(uint a) => a;

    public int ToInt(uint a) => (int) a;

    /// <summary>
    /// Rounds like SetDouble but neither clamps to the possible range nor avoids the nodata value;
    /// ClampToPixelType does both.
    /// </summary>
    public uint ToPixelType(double a) => (uint) (a + 0.5);

    public uint ClampToPixelType(double a)
    {
        // The 0.5 is added before clamping, and the clamp is done in double. With PossibleMinValue
        // 0 and PossibleMaxValue 4294967295, a = -3 gives -2.5, which is raised to 0, and a = 7.6
        // gives 8.1, which is cast to 8.
        uint res = (uint) Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));

        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (Info.HasNoDataVal && res == Info.NoDataValue)
            res = Info.FallbackValue;

        // Example: with nodata 0 and a = 0.2, the clamp yields 0.7, which casts to 0 and matches
        // nodata, so FallbackValue is returned instead.
        return res;
    }

    /// <summary>
    /// The only stored state besides Info; the indexer, all converters and the block properties
    /// read and write through it.
    /// </summary>
    private readonly CachedBandDataClass<uint, UIntCachedBandData, SimpleBlockProviderWrap<uint, UIntCachedBandData>> data;
}

#endregion uint

#region ulong

/// <summary>
/// Same layout as the uint struct, but for unsigned 64-bit pixels, again through the cached backing
/// class and its block provider wrapper.
/// </summary>
public readonly struct ULongCachedBandData : IBandData<ulong>, IToPixelTypeConverter<ulong>
{
    public BandDataMode BandDataMode => BandDataMode.Cached;

    public IBandData<ulong> Create(DataRasterInfo<ulong> rasterInfo, IBandReaderWriter<ulong> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new ULongCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    private ULongCachedBandData(DataRasterInfo<ulong> rasterInfo, IBandReaderWriter<ulong> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new CachedBandDataClass<ulong, ULongCachedBandData, SimpleBlockProviderWrap<ulong, ULongCachedBandData>>(Info,
            bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<ulong> Info { get; }
    public IBandDataClass<ulong> BandDataClass => data;

    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    public ulong this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    /// <summary>
    /// A double holds integers exactly only up to 2^53, so larger ulong pixels can read back
    /// rounded; for example, 9,007,199,254,740,993 reads as 9,007,199,254,740,992.
    /// </summary>
    public double GetDouble(int x, int y) => data[x, y];

    public void SetDouble(int x, int y, double val) => data[x, y] = (ulong) (val + 0.5);

    public float GetFloat(int x, int y) => data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = (ulong) (val + 0.5f);

    public int GetInt(int x, int y) => (int) data[x, y];

    public void SetInt(int x, int y, int val) => data[x, y] = (ulong) val;

    /// <summary>
    /// Narrowing to 32 bits keeps the value only up to uint.MaxValue.
    /// </summary>
    public uint GetUInt(int x, int y) => (uint) data[x, y];

    public void SetUInt(int x, int y, uint val) => data[x, y] = val;

    public short GetShort(int x, int y) => (short) data[x, y];

    public void SetInt(int x, int y, short val) => data[x, y] = (ulong) val;

    public ushort GetUShort(int x, int y) => (ushort) data[x, y];

    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    public sbyte GetSByte(int x, int y) => (sbyte) data[x, y];

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (ulong) val;

    public byte GetByte(int x, int y) => (byte) data[x, y];

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    public bool IsEqual(ulong a, ulong b) => (a == b);

    public bool IsDifferent(ulong a, ulong b) => (a != b);

    /// <summary>
    /// Compares the full 64-bit value against NoDataValue, and only when HasNoDataVal is set.
    /// </summary>
    public bool IsNoDataValue(ulong a) => Info.HasNoDataVal && a == Info.NoDataValue;

    public bool IsValidValue(ulong a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

    public double ToDouble(ulong a) => a;

    public float ToFloat(ulong a) => a;

    /// <summary>
    /// Only pixels up to int.MaxValue convert to the same int value.
    /// </summary>
    public int ToInt(ulong a) => (int) a;

    public ulong ToPixelType(double a) => (ulong) (a + 0.5);

    public ulong ClampToPixelType(double a)
    {
        // No Math.Min or Math.Max overload mixes ulong and double, so the bounds are compared as
        // doubles. Bounds near ulong.MaxValue therefore carry double rounding before the final
        // cast.
        ulong res = (ulong) Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));

        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (Info.HasNoDataVal && res == Info.NoDataValue)
            res = Info.FallbackValue;

        return res;
    }

    /// <summary>
    /// Backing object for the 64-bit band, created once in the constructor.
    /// </summary>
    private readonly CachedBandDataClass<ulong, ULongCachedBandData, SimpleBlockProviderWrap<ulong, ULongCachedBandData>> data;
}

#endregion ulong

#region ushort

/// <summary>
/// Unsigned 16-bit band through the cached backing class; every ushort widens exactly into int,
/// uint, float and double.
/// </summary>
public readonly struct UShortCachedBandData : IBandData<ushort>, IToPixelTypeConverter<ushort>
{
    public BandDataMode BandDataMode => BandDataMode.Cached;

    public IBandData<ushort> Create(DataRasterInfo<ushort> rasterInfo, IBandReaderWriter<ushort> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new UShortCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    private UShortCachedBandData(DataRasterInfo<ushort> rasterInfo, IBandReaderWriter<ushort> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new CachedBandDataClass<ushort, UShortCachedBandData, SimpleBlockProviderWrap<ushort, UShortCachedBandData>>(Info,
            bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<ushort> Info { get; }
    public IBandDataClass<ushort> BandDataClass => data;

    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    public ushort this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    public double GetDouble(int x, int y) => data[x, y];

    public void SetDouble(int x, int y, double val) => data[x, y] = (ushort) (val + 0.5);

    public float GetFloat(int x, int y) => data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = (ushort) (val + 0.5f);

    /// <summary>
    /// ushort widens to int implicitly, so no cast is needed and no value changes.
    /// </summary>
    public int GetInt(int x, int y) => data[x, y];

    /// <summary>
    /// Only int values from 0 to 65535 store unchanged; others do not fit a ushort.
    /// </summary>
    public void SetInt(int x, int y, int val) => data[x, y] = (ushort) val;

    public uint GetUInt(int x, int y) => data[x, y];

    public void SetUInt(int x, int y, uint val) => data[x, y] = (ushort) val;

    public short GetShort(int x, int y) => (short) data[x, y];

    public void SetInt(int x, int y, short val) => data[x, y] = (ushort) val;

    /// <summary>
    /// No conversion is needed, since the pixel type is already ushort.
    /// </summary>
    public ushort GetUShort(int x, int y) => data[x, y];

    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    public sbyte GetSByte(int x, int y) => (sbyte) data[x, y];

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (ushort) val;

    public byte GetByte(int x, int y) => (byte) data[x, y];

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    public bool IsEqual(ushort a, ushort b) => (a == b);

    public bool IsDifferent(ushort a, ushort b) => (a != b);

    /// <summary>
    /// With HasNoDataVal false, no ushort counts as nodata, even one equal to NoDataValue.
    /// </summary>
    public bool IsNoDataValue(ushort a) => Info.HasNoDataVal && a == Info.NoDataValue;

    public bool IsValidValue(ushort a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

    public double ToDouble(ushort a) => a;

    public float ToFloat(ushort a) => a;

    public int ToInt(ushort a) => a;

    public ushort ToPixelType(double a) => (ushort) (a + 0.5);

    public ushort ClampToPixelType(double a)
    {
        // With a range of 0 to 65535, a = 70000.0 gives 70000.5, which Math.Min lowers to 65535; a
        // = 12.4 gives 12.9, which is stored as 12.
        ushort res = (ushort) Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));

        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (Info.HasNoDataVal && res == Info.NoDataValue)
            res = Info.FallbackValue;

        return res;
    }

    private readonly CachedBandDataClass<ushort, UShortCachedBandData, SimpleBlockProviderWrap<ushort, UShortCachedBandData>> data;
}

#endregion ushort

#region byte

/// <summary>
/// Byte band through the simple backing class, which is built without a block provider type
/// argument.
/// </summary>
public readonly struct ByteSimpleBandData : IBandData<byte>, IToPixelTypeConverter<byte>
{
    public BandDataMode BandDataMode => BandDataMode.Simple;

    public IBandData<byte> Create(DataRasterInfo<byte> rasterInfo, IBandReaderWriter<byte> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new ByteSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    private ByteSimpleBandData(DataRasterInfo<byte> rasterInfo, IBandReaderWriter<byte> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new SimpleBandDataClass<byte, ByteSimpleBandData>(Info, bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<byte> Info { get; }
    public IBandDataClass<byte> BandDataClass => data;

    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    public byte this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    /// <summary>
    /// A byte widens exactly into every wider type here, so all these getters except GetSByte are
    /// lossless.
    /// </summary>
    public double GetDouble(int x, int y) => data[x, y];

    public void SetDouble(int x, int y, double val) => data[x, y] = (byte) (val + 0.5);

    public float GetFloat(int x, int y) => data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = (byte) (val + 0.5f);

    public int GetInt(int x, int y) => data[x, y];

    public void SetInt(int x, int y, int val) => data[x, y] = (byte) val;

    public uint GetUInt(int x, int y) => data[x, y];

    public void SetUInt(int x, int y, uint val) => data[x, y] = (byte) val;

    /// <summary>
    /// A byte converts to short implicitly, so every pixel value 0 to 255 comes back unchanged.
    /// </summary>
    public short GetShort(int x, int y) => data[x, y];

    public void SetInt(int x, int y, short val) => data[x, y] = (byte) val;

    public ushort GetUShort(int x, int y) => data[x, y];

    public void SetUShort(int x, int y, ushort val) => data[x, y] = (byte) val;

    /// <summary>
    /// Only pixels 0 to 127 keep their value as sbyte.
    /// </summary>
    public sbyte GetSByte(int x, int y) => (sbyte) data[x, y];

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (byte) val;

    public byte GetByte(int x, int y) => data[x, y];

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    public bool IsEqual(byte a, byte b) => (a == b);

    public bool IsDifferent(byte a, byte b) => (a != b);

    public bool IsNoDataValue(byte a) => Info.HasNoDataVal && a == Info.NoDataValue;

    public bool IsValidValue(byte a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

    public double ToDouble(byte a) => a;

    public float ToFloat(byte a) => a;

    public int ToInt(byte a) => a;

    public byte ToPixelType(double a) => (byte) (a + 0.5);

    public byte ClampToPixelType(double a)
    {
        // With PossibleMinValue 0 and PossibleMaxValue 255, a = 300 gives 300.5, lowered to 255; a
        // = -4 gives -3.5, raised to 0.
        byte res = (byte) Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));

        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (Info.HasNoDataVal && res == Info.NoDataValue)
            res = Info.FallbackValue;

        return res;
    }

    /// <summary>
    /// Simple backing object for the byte band.
    /// </summary>
    private readonly SimpleBandDataClass<byte, ByteSimpleBandData> data;
}

#endregion byte

#region double

/// <summary>
/// Double-precision band; unlike the integer structs, NaN always counts as nodata, and
/// ClampToPixelType does no range clamping.
/// </summary>
public readonly struct DoubleSimpleBandData : IBandData<double>, IToPixelTypeConverter<double>
{
    public BandDataMode BandDataMode => BandDataMode.Simple;

    public IBandData<double> Create(DataRasterInfo<double> rasterInfo, IBandReaderWriter<double> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new DoubleSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    private DoubleSimpleBandData(DataRasterInfo<double> rasterInfo, IBandReaderWriter<double> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new SimpleBandDataClass<double, DoubleSimpleBandData>(Info, bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<double> Info { get; }
    public IBandDataClass<double> BandDataClass => data;

    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    public double this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    public double GetDouble(int x, int y) => data[x, y];

    /// <summary>
    /// The value is stored as given, with no rounding.
    /// </summary>
    public void SetDouble(int x, int y, double val) => data[x, y] = val;

    public float GetFloat(int x, int y) => (float) data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = val;

    /// <summary>
    /// Rounding is left to Round.Int, while the unsigned getters below use +0.5 and a cast.
    /// </summary>
    public int GetInt(int x, int y) => Round.Int(data[x, y]);

    public void SetInt(int x, int y, int val) => data[x, y] = val;

    /// <summary>
    /// Example: a stored 7.5 becomes 8.0 and is returned as 8; a stored 7.4 becomes 7.9 and is
    /// returned as 7.
    /// </summary>
    public uint GetUInt(int x, int y) => (uint) (data[x, y] + 0.5);

    public void SetUInt(int x, int y, uint val) => data[x, y] = val;

    public short GetShort(int x, int y) => Round.Short(data[x, y]);

    public void SetInt(int x, int y, short val) => data[x, y] = val;

    public ushort GetUShort(int x, int y) => (ushort) (data[x, y] + 0.5);

    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    public sbyte GetSByte(int x, int y) => Round.SByte(data[x, y]);

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

    public byte GetByte(int x, int y) => (byte) (data[x, y] + 0.5);

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    public bool IsEqual(double a, double b) => (a == b);

    public bool IsDifferent(double a, double b) => (a != b);

    /// <summary>
    /// NaN never equals anything, itself included, so the IsNaN test is what makes NaN pixels count
    /// as nodata, even when HasNoDataVal is false.
    /// </summary>
    public bool IsNoDataValue(double a) => Double.IsNaN(a) || Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Logical negation of IsNoDataValue: a NaN, or a value equal to a set nodata value, is
    /// invalid.
    /// </summary>
    public bool IsValidValue(double a) => !Double.IsNaN(a) && (!Info.HasNoDataVal || (a != Info.NoDataValue));

    public double ToDouble(double a) => a;

    public float ToFloat(double a) => (float) a;

    public int ToInt(double a) => Round.Int(a);

    /// <summary>
    /// The pixel type is double, so no rounding is applied.
    /// </summary>
    public double ToPixelType(double a) => a;

    /// <summary>
    /// Nothing is clamped, and HasNoDataVal is not checked: any value equal to Info.NoDataValue is
    /// replaced. A NaN input is returned unchanged, because the equality test is false for NaN.
    /// </summary>
    public double ClampToPixelType(double a)
    {
        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (a == Info.NoDataValue)
            a = Info.FallbackValue;

        return a;
    }

    /// <summary>
    /// Simple backing object for the double band.
    /// </summary>
    private readonly SimpleBandDataClass<double, DoubleSimpleBandData> data;
}

#endregion double

#region float

/// <summary>
/// Single-precision band; like the double struct, it treats NaN as nodata and does no range
/// clamping.
/// </summary>
public readonly struct FloatSimpleBandData : IBandData<float>, IToPixelTypeConverter<float>
{
    public BandDataMode BandDataMode => BandDataMode.Simple;

    public IBandData<float> Create(DataRasterInfo<float> rasterInfo, IBandReaderWriter<float> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new FloatSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    private FloatSimpleBandData(DataRasterInfo<float> rasterInfo, IBandReaderWriter<float> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new SimpleBandDataClass<float, FloatSimpleBandData>(Info, bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<float> Info { get; }
    public IBandDataClass<float> BandDataClass => data;

    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    public float this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    public double GetDouble(int x, int y) => data[x, y];

    /// <summary>
    /// The cast rounds to the nearest float, and doubles beyond the float range become infinity.
    /// </summary>
    public void SetDouble(int x, int y, double val) => data[x, y] = (float) val;

    public float GetFloat(int x, int y) => data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = val;

    public int GetInt(int x, int y) => Round.Int(data[x, y]);

    public void SetInt(int x, int y, int val) => data[x, y] = val;

    /// <summary>
    /// Using 0.5f keeps the addition in float arithmetic before the cast; for example, 3.5f becomes
    /// 4.0f and is returned as 4.
    /// </summary>
    public uint GetUInt(int x, int y) => (uint) (data[x, y] + 0.5f);

    public void SetUInt(int x, int y, uint val) => data[x, y] = val;

    public short GetShort(int x, int y) => Round.Short(data[x, y]);

    public void SetInt(int x, int y, short val) => data[x, y] = val;

    public ushort GetUShort(int x, int y) => (ushort) (data[x, y] + 0.5f);

    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    public sbyte GetSByte(int x, int y) => Round.SByte(data[x, y]);

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

    public byte GetByte(int x, int y) => (byte) (data[x, y] + 0.5f);

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    public bool IsEqual(float a, float b) => (a == b);

    public bool IsDifferent(float a, float b) => (a != b);

    /// <summary>
    /// NaN counts as nodata regardless of HasNoDataVal, since equality can never match it.
    /// </summary>
    public bool IsNoDataValue(float a) => Single.IsNaN(a) || Info.HasNoDataVal && a == Info.NoDataValue;

    public bool IsValidValue(float a) => !Single.IsNaN(a) && (!Info.HasNoDataVal || (a != Info.NoDataValue));

    public double ToDouble(float a) => a;

    public float ToFloat(float a) => a;

    /// <summary>
    /// Rounding to int is left to Round.Int, as in GetInt.
    /// </summary>
    public int ToInt(float a) => Round.Int(a);

    public float ToPixelType(double a) => (float) a;

    public float ClampToPixelType(double a)
    {
        // The value is narrowed to float before the nodata comparison, so a double that rounds to
        // the float nodata value is also caught. For example, with nodata -9999, a =
        // -9999.0000000001 becomes -9999f and is replaced by FallbackValue.
        float res = (float) a;

        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (res == Info.NoDataValue)
            res = Info.FallbackValue;

        return res;
    }

    /// <summary>
    /// Simple backing object for the float band.
    /// </summary>
    private readonly SimpleBandDataClass<float, FloatSimpleBandData> data;
}

#endregion float

#region int

/// <summary>
/// Signed 32-bit band through the simple backing class; rounding from floating point goes through
/// Round.Int instead of +0.5 and a cast.
/// </summary>
public readonly struct IntSimpleBandData : IBandData<int>, IToPixelTypeConverter<int>
{
    public BandDataMode BandDataMode => BandDataMode.Simple;

    public IBandData<int> Create(DataRasterInfo<int> rasterInfo, IBandReaderWriter<int> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        return new IntSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
    }

    private IntSimpleBandData(DataRasterInfo<int> rasterInfo, IBandReaderWriter<int> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
    {
        Info = rasterInfo;
        data = new SimpleBandDataClass<int, IntSimpleBandData>(Info, bandReaderWriter, bandInfo, manager);
    }

    public DataRasterInfo<int> Info { get; }
    public IBandDataClass<int> BandDataClass => data;

    public int BlockCountX => data.BlockCountX;

    public int BlockCountY => data.BlockCountY;

    public int BlockSizeX => data.BlockSizeX;

    public int BlockSizeY => data.BlockSizeY;

    public int this[int x, int y]
    {
        get => data[x, y];
        set => data[x, y] = value;
    }

    public double GetDouble(int x, int y) => data[x, y];

    /// <summary>
    /// Round.Int decides the rounding for both double and float input.
    /// </summary>
    public void SetDouble(int x, int y, double val) => data[x, y] = Round.Int(val);

    public float GetFloat(int x, int y) => data[x, y];

    public void SetFloat(int x, int y, float val) => data[x, y] = Round.Int(val);

    public int GetInt(int x, int y) => data[x, y];

    public void SetInt(int x, int y, int val) => data[x, y] = val;

    /// <summary>
    /// Only non-negative pixels keep their value as uint.
    /// </summary>
    public uint GetUInt(int x, int y) => (uint) data[x, y];

    /// <summary>
    /// Only uint values up to int.MaxValue store unchanged.
    /// </summary>
    public void SetUInt(int x, int y, uint val) => data[x, y] = (int) val;

    public short GetShort(int x, int y) => (short) data[x, y];

    public void SetInt(int x, int y, short val) => data[x, y] = val;

    public ushort GetUShort(int x, int y) => (ushort) data[x, y];

    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    public sbyte GetSByte(int x, int y) => (sbyte) data[x, y];

    public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

    public byte GetByte(int x, int y) => (byte) data[x, y];

    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    public bool IsEqual(int a, int b) => (a == b);

    public bool IsDifferent(int a, int b) => (a != b);

    /// <summary>
    /// As in the unsigned structs, no int counts as nodata unless HasNoDataVal is set.
    /// </summary>
    public bool IsNoDataValue(int a) => Info.HasNoDataVal && a == Info.NoDataValue;

    public bool IsValidValue(int a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

    public double ToDouble(int a) => a;

    public float ToFloat(int a) => a;

    public int ToInt(int a) => a;

    public int ToPixelType(double a) => Round.Int(a);

    public int ClampToPixelType(double a)
    {
        // This clamps first and rounds afterwards, the reverse of the unsigned structs, which add
        // 0.5 before clamping. With a range of 0 to 100, a = 140.7 is clamped to 100 and then
        // rounded.
        int res = Round.Int(MiscHelpers.Clamp(a, Info.PossibleMinValue, Info.PossibleMaxValue));

        // If the output value is equal to the nodata value, we need to adjust the value via FallbackValue:
        if (Info.HasNoDataVal && res == Info.NoDataValue)
            res = Info.FallbackValue;

        return res;
    }

    /// <summary>
    /// Simple backing object for the int band, created once in the constructor.
    /// </summary>
    private readonly SimpleBandDataClass<int, IntSimpleBandData> data;
}

#endregion int
