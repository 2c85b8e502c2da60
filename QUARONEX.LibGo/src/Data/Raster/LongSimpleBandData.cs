#pragma warning restore 1658

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Collections;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Band data that is backed by a single array per block
/// </summary>
public readonly struct LongSimpleBandData : IBandData<long>, IToPixelTypeConverter<long>
    {
    /// <summary>
    /// Shares the generic storage. The second type argument is this struct, so the storage is tied
    /// to the sbyte band type.
    /// </summary>
    private readonly SimpleBandDataClass<long, LongSimpleBandData> data;

    /// <summary>
    /// Allows the caller to determine the type of band data without needing to use reflection.
    /// </summary>
    ///
    /// <remarks>
    /// Minor speed benefit when calling some of the methods on the bands
    /// </remarks>
    public BandDataMode BandDataMode => BandDataMode.Simple;

    /// <summary>
    /// Creates a specific instance of this band data type
    /// </summary>
    ///
    /// <returns>
    /// The newly created block of band data
    /// </returns>
    public IBandData<long> Create(DataRasterInfo<long> rasterInfo, IBandReaderWriter<long> bandReaderWriter, BandInfo bandInfo, CacheManager manager) =>
        new LongSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);

    /// <summary>
    /// Initializes a new instance of the <see cref="LibGo.Data.Raster.LongSimpleBandData"/> struct
    /// </summary>
    private LongSimpleBandData(DataRasterInfo<long> rasterInfo, IBandReaderWriter<long> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
        {
        // Info must be assigned first because the next line reads it to build the storage. In a
        // struct constructor, reading an auto-property before it is assigned does not compile.
        Info = rasterInfo;
        // The storage receives the same DataRasterInfo instance held in Info, so both work from
        // one set of raster metadata.
        data = new(Info, bandReaderWriter, bandInfo, manager);
        }

    /// <summary>
    /// Information about the raster that this band is in
    /// </summary>
    public DataRasterInfo<long> Info { get; }

    /// <summary>
    /// Identical to accessing the <see cref="LibGo.Data.Raster.IBandData{T}.BandDataClass"/> field in <see cref="LibGo.Data.Raster.IBandData{T}"/>.
    /// Can be used to get band data without using reflection or luristic list
    /// </summary>
    public IBandDataClass<long> BandDataClass => data;

    /// <summary>
    /// Returns the number of blocks in the x direction.
    /// Raster Size - 1 / Block Size + 1
    /// </summary>
    public int BlockCountX => data.BlockCountX;

    /// <summary>
    /// Returns the number of blocks in the y direction.
    /// Raster Size - 1 / Block Size + 1
    /// </summary>
    public int BlockCountY => data.BlockCountY;

    /// <summary>
    /// Returns the block size in the x direction
    /// </summary>
    public int BlockSizeX => data.BlockSizeX;

    /// <summary>
    /// Returns the block size in the y direction
    /// </summary>
    public int BlockSizeY => data.BlockSizeY;

    /// <summary>
    /// Gets or sets the value for the given pixel.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public long this[int x, int y]
        {
        // All pixel reads go through the shared storage, so out-of-range handling for x and y
        // lives there, not here.
        get => data[x, y];

        // The value is written exactly as given. Clamping, rounding and no-data replacement only
        // happen in the Set* and Clamp* paths.
        set => data[x, y] = value;
        }

    /// <summary>
    /// Returns the raster value for the given pixel as a double.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public double GetDouble(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the double value for the given pixel
    /// </summary>
    public void SetDouble(int x, int y, double val) => data[x, y] = Round.Long(val);

    /// <summary>
    /// Returns the raster value for the given pixel as a float.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public float GetFloat(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the float value for the given pixel
    /// </summary>
    public void SetFloat(int x, int y, float val) => data[x, y] = (long)Round.Int(val);

    /// <summary>
    /// Returns the raster value for the given pixel as an int.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public int GetInt(int x, int y) => (int)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the int value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, int val) => data[x, y] = val;

    /// <summary>
    /// Returns the raster value for the given pixel as a uint.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public uint GetUInt(int x, int y) => (uint)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the uint value for the given pixel
    /// </summary>
    public void SetUInt(int x, int y, uint val) => data[x, y] = val;

    /// <summary>
    /// Returns the raster value for the given pixel as a short.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public short GetShort(int x, int y) => (short)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the short value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, short val) => data[x, y] = val;

    /// <summary>
    /// Returns the raster value for the given pixel as a ushort.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public ushort GetUShort(int x, int y) => (ushort)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the ushort value for the given pixel
    /// </summary>
    public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

    /// <summary>
    /// Returns the raster value for the given pixel as an sbyte.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public sbyte GetSByte(int x, int y) => (sbyte)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the sbyte value for the given pixel
    /// </summary>
    public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

    /// <summary>
    /// Returns the raster value for the given pixel as a byte.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public byte GetByte(int x, int y) => (byte)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the byte value for the given pixel
    /// </summary>
    public void SetByte(int x, int y, byte val) => data[x, y] = val;

    /// <summary>
    /// Returns true if equal
    /// </summary>
    public bool IsEqual(long a, long b) => a == b;

    /// <summary>
    /// Returns true if different
    /// </summary>
    public bool IsDifferent(long a, long b) => a != b;

    /// <summary>
    /// Returns true if the given value is this RasterBand's no data value
    /// </summary>
    public bool IsNoDataValue(long a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Returns true if raster has no data value and the value is not this RasterBand's no data value
    /// </summary>
    public bool IsValidValue(long a) => Info.HasNoDataVal == false || a != Info.NoDataValue;

    // -----------------------------------------------------------------------
    // ITypeConverter: Conversion
    // -----------------------------------------------------------------------

    /// <summary>
    /// Converts to double without clamping
    /// </summary>
    public double ToDouble(long a) => a;

    /// <summary>
    /// Converts to float without clamping
    /// </summary>
    public float ToFloat(long a) => a;

    /// <summary>
    /// Converts to int without clamping
    /// </summary>
    public int ToInt(long a) => (int)a;

    /// <summary>
    /// Converts to this band's pixel type without clamping
    /// </summary>
    public long ToPixelType(double a) => Round.Int(a);

    /// <summary>
    /// Converts the given double to this band's pixel type
    /// </summary>
    public long ClampToPixelType(double a)
        {
        // The input is limited to the band's possible range before rounding, so out-of-range
        // doubles cannot reach the long conversion. For example, with a range of 0..100, an input
        // of 250.7 is limited to 100 and then rounded to 100.
        long v = Round.Long(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
        // The no-data check runs after rounding because a value that differs only by a fraction
        // can still round onto the no-data value.
        if (Info.HasNoDataVal)
            {
            // For example, with NoDataValue -9999, an input of -9999.3 rounds to -9999 and is
            // replaced by FallbackValue. Without this step the written pixel would count as
            // invalid in IsValidValue.
            if (v == Info.NoDataValue)
                v = Info.FallbackValue;
            }
        // When HasNoDataVal is false, the clamped and rounded value is returned unchanged, even if
        // it equals NoDataValue.
        return v;
        }
    }
