#pragma warning restore 1658

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Collections;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Band data that is backed by a single array per block
/// </summary>
public readonly struct ShortSimpleBandData : IBandData<short>, IToPixelTypeConverter<short>
    {
    /// <summary>
    /// This is the generic storage, typed by short and by this struct.
    /// </summary>
    private readonly SimpleBandDataClass<short, ShortSimpleBandData> data;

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
    public IBandData<short> Create(DataRasterInfo<short> rasterInfo, IBandReaderWriter<short> bandReaderWriter, BandInfo bandInfo, CacheManager manager) =>
        new ShortSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);

    /// <summary>
    /// Initializes a new instance of the <see cref="LibGo.Data.Raster.ShortSimpleBandData"/> struct
    /// </summary>
    private ShortSimpleBandData(DataRasterInfo<short> rasterInfo, IBandReaderWriter<short> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
        {
        // Info is set first because the storage constructor on the next line is passed Info, and
        // an unassigned auto-property cannot be read inside a struct constructor.
        Info = rasterInfo;
        // The storage and this struct share one DataRasterInfo reference for range and no-data
        // settings.
        data = new(Info, bandReaderWriter, bandInfo, manager);
        }

    /// <summary>
    /// Information about the raster that this band is in
    /// </summary>
    public DataRasterInfo<short> Info { get; }

    /// <summary>
    /// Identical to accessing the <see cref="LibGo.Data.Raster.IBandData{T}.BandDataClass"/> field in <see cref="LibGo.Data.Raster.IBandData{T}"/>.
    /// Can be used to get band data without using reflection or luristic list
    /// </summary>
    public IBandDataClass<short> BandDataClass => data;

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
    public short this[int x, int y]
        {
        // Out-of-bounds reads are resolved by the storage, not by this struct.
        get => data[x, y];

        // Raw short values are stored without any no-data substitution.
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
    public void SetDouble(int x, int y, double val) => data[x, y] = Round.Short(val);

    /// <summary>
    /// Returns the raster value for the given pixel as a float.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public float GetFloat(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the float value for the given pixel
    /// </summary>
    public void SetFloat(int x, int y, float val) => data[x, y] = Round.Short(val);

    /// <summary>
    /// Returns the raster value for the given pixel as an int.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public int GetInt(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the int value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, int val) => data[x, y] = (short)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a uint.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public uint GetUInt(int x, int y) => (uint)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the uint value for the given pixel
    /// </summary>
    public void SetUInt(int x, int y, uint val) => data[x, y] = (short)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a short.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public short GetShort(int x, int y) => data[x, y];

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
    public void SetUShort(int x, int y, ushort val) => data[x, y] = (short)val;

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
    public bool IsEqual(short a, short b) => a == b;

    /// <summary>
    /// Returns true if different
    /// </summary>
    public bool IsDifferent(short a, short b) => a != b;

    /// <summary>
    /// Returns true if the given value is this RasterBand's no data value
    /// </summary>
    public bool IsNoDataValue(short a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Returns true if raster has no data value and the value is not this RasterBand's no data value
    /// </summary>
    public bool IsValidValue(short a) => Info.HasNoDataVal == false || a != Info.NoDataValue;

    // -----------------------------------------------------------------------
    // ITypeConverter: Conversion
    // -----------------------------------------------------------------------

    /// <summary>
    /// Converts to double without clamping
    /// </summary>
    public double ToDouble(short a) => a;

    /// <summary>
    /// Converts to float without clamping
    /// </summary>
    public float ToFloat(short a) => a;

    /// <summary>
    /// Converts to int without clamping
    /// </summary>
    public int ToInt(short a) => a;

    /// <summary>
    /// Converts to this band's pixel type without clamping
    /// </summary>
    public short ToPixelType(double a) => Round.Short(a);

    /// <summary>
    /// Converts the given double to this band's pixel type
    /// </summary>
    public short ClampToPixelType(double a)
        {
        // The input is limited to the band range before Round.Short, so rounding only sees
        // in-range values. With a range of -32768..32767, an input of 40000.2 becomes 32767.
        var v = Round.Short(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
        // Without a no-data value, the clamped and rounded value is final.
        if (Info.HasNoDataVal)
            {
            // This check comes after rounding. With NoDataValue 0, an input of 0.4 rounds to 0 and
            // is swapped for FallbackValue, so clamped input never lands on the no-data marker.
            if (v == Info.NoDataValue)
                v = Info.FallbackValue;
            }
        // The returned value is within the possible range and differs from NoDataValue when one is
        // set, unless FallbackValue equals it.
        return v;
        }
    }
