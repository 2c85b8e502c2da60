#pragma warning restore 1658

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Collections;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Band data that is backed by a single array per block
/// </summary>
public readonly struct SByteSimpleBandData : IBandData<sbyte>, IToPixelTypeConverter<sbyte>
    {
    private readonly SimpleBandDataClass<sbyte, SByteSimpleBandData> data;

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
    public IBandData<sbyte> Create(DataRasterInfo<sbyte> rasterInfo, IBandReaderWriter<sbyte> bandReaderWriter, BandInfo bandInfo, CacheManager manager) =>
        new SByteSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);

    /// <summary>
    /// Initializes a new instance of the <see cref="LibGo.Data.Raster.SByteSimpleBandData"/> struct
    /// </summary>
    private SByteSimpleBandData(DataRasterInfo<sbyte> rasterInfo, IBandReaderWriter<sbyte> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
        {
        // This comes before the storage is created because the next line reads Info, and a struct
        // constructor cannot read an auto-property before assigning it.
        Info = rasterInfo;
        // The storage is built from the same raster info this struct exposes through Info.
        data = new(Info, bandReaderWriter, bandInfo, manager);
        }

    /// <summary>
    /// Information about the raster that this band is in
    /// </summary>
    public DataRasterInfo<sbyte> Info { get; }

    /// <summary>
    /// Identical to accessing the <see cref="LibGo.Data.Raster.IBandData{T}.BandDataClass"/> field in <see cref="LibGo.Data.Raster.IBandData{T}"/>.
    /// Can be used to get band data without using reflection or luristic list
    /// </summary>
    public IBandDataClass<sbyte> BandDataClass => data;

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
    public sbyte this[int x, int y]
        {
        // Reads delegate directly to the storage, and bounds handling for x and y is done there.
        get => data[x, y];

        // This writes raw sbyte values. Only ClampToPixelType applies range limits and no-data
        // replacement.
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
    public void SetDouble(int x, int y, double val) => data[x, y] = Round.SByte(val);

    /// <summary>
    /// Returns the raster value for the given pixel as a float.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public float GetFloat(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the float value for the given pixel
    /// </summary>
    public void SetFloat(int x, int y, float val) => data[x, y] = Round.SByte(val);

    /// <summary>
    /// Returns the raster value for the given pixel as an int.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public int GetInt(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the int value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, int val) => data[x, y] = (sbyte)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a uint.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public uint GetUInt(int x, int y) => (uint)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the uint value for the given pixel
    /// </summary>
    public void SetUInt(int x, int y, uint val) => data[x, y] = (sbyte)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a short.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public short GetShort(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the short value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, short val) => data[x, y] = (sbyte)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a ushort.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public ushort GetUShort(int x, int y) => (ushort)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the ushort value for the given pixel
    /// </summary>
    public void SetUShort(int x, int y, ushort val) => data[x, y] = (sbyte)val;

    /// <summary>
    /// Returns the raster value for the given pixel as an sbyte.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public sbyte GetSByte(int x, int y) => data[x, y];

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
    public void SetByte(int x, int y, byte val) => data[x, y] = (sbyte)val;

    /// <summary>
    /// Returns true if equal
    /// </summary>
    public bool IsEqual(sbyte a, sbyte b) => a == b;

    /// <summary>
    /// Returns true if different
    /// </summary>
    public bool IsDifferent(sbyte a, sbyte b) => a != b;

    /// <summary>
    /// Returns true if the given value is this RasterBand's no data value
    /// </summary>
    public bool IsNoDataValue(sbyte a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Returns true if raster has no data value and the value is not this RasterBand's no data value
    /// </summary>
    public bool IsValidValue(sbyte a) => Info.HasNoDataVal == false || a != Info.NoDataValue;

    // -----------------------------------------------------------------------
    // ITypeConverter: Conversion
    // -----------------------------------------------------------------------

    /// <summary>
    /// Converts to double without clamping
    /// </summary>
    public double ToDouble(sbyte a) => a;

    /// <summary>
    /// Converts to float without clamping
    /// </summary>
    public float ToFloat(sbyte a) => a;

    /// <summary>
    /// Converts to int without clamping
    /// </summary>
    public int ToInt(sbyte a) => a;

    /// <summary>
    /// Converts to this band's pixel type without clamping
    /// </summary>
    public sbyte ToPixelType(double a) => Helpers.Round.SByte(a);

    /// <summary>
    /// Converts the given double to this band's pixel type
    /// </summary>
    public sbyte ClampToPixelType(double a)
        {
        // The input is limited to PossibleMinValue..PossibleMaxValue first, and only then rounded
        // to sbyte. The order keeps values such as 300.0 from reaching the sbyte conversion out of
        // range.
        var v = Round.SByte(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
        // Replacement depends on HasNoDataVal. Without a configured no-data value, every rounded
        // result is returned as is.
        if (Info.HasNoDataVal)
            {
            // This compares after rounding. With NoDataValue -128, an input of -127.6 rounds to
            // -128 and becomes FallbackValue, so a clamped write never produces a pixel that
            // IsNoDataValue would flag.
            if (v == Info.NoDataValue)
                v = Info.FallbackValue;
            }
        // The result is always within the band's possible range and, when no-data is configured,
        // never equal to NoDataValue unless FallbackValue itself is.
        return v;
        }
    }
