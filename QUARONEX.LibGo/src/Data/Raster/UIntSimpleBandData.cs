#pragma warning restore 1658

using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Collections;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Band data that is backed by a single array per block
/// </summary>
public readonly struct UIntSimpleBandData : IBandData<uint>, IToPixelTypeConverter<uint>
    {
    /// <summary>
    /// This is the generic storage, typed by uint and by this struct.
    /// </summary>
    private readonly SimpleBandDataClass<uint, UIntSimpleBandData> data;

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
    public IBandData<uint> Create(DataRasterInfo<uint> rasterInfo, IBandReaderWriter<uint> bandReaderWriter, BandInfo bandInfo, CacheManager manager) =>
        new UIntSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);

    /// <summary>
    /// Initializes a new instance of the <see cref="LibGo.Data.Raster.UIntSimpleBandData"/> struct
    /// </summary>
    private UIntSimpleBandData(DataRasterInfo<uint> rasterInfo, IBandReaderWriter<uint> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
        {
        // The assignment order matters because the storage constructor below reads Info. Swapping
        // the two lines does not compile in a struct.
        Info = rasterInfo;
        // The storage keeps the raster info that Info returns.
        data = new(Info, bandReaderWriter, bandInfo, manager);
        }

    /// <summary>
    /// Information about the raster that this band is in
    /// </summary>
    public DataRasterInfo<uint> Info { get; }

    /// <summary>
    /// Identical to accessing the <see cref="LibGo.Data.Raster.IBandData{T}.BandDataClass"/> field in <see cref="LibGo.Data.Raster.IBandData{T}"/>.
    /// Can be used to get band data without using reflection or luristic list
    /// </summary>
    public IBandDataClass<uint> BandDataClass => data;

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
    public uint this[int x, int y]
        {
        // Reads come from the storage, which handles out-of-range coordinates.
        get => data[x, y];

        // The value is stored unchanged. Range limits and no-data replacement apply only in
        // ClampToPixelType.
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
    public void SetDouble(int x, int y, double val) => data[x, y] = (uint)(val + 0.5);

    /// <summary>
    /// Returns the raster value for the given pixel as a float.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public float GetFloat(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the float value for the given pixel
    /// </summary>
    public void SetFloat(int x, int y, float val) => data[x, y] = (uint)(val + 0.5F);

    /// <summary>
    /// Returns the raster value for the given pixel as an int.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public int GetInt(int x, int y) => (int)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the int value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, int val) => data[x, y] = (uint)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a uint.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public uint GetUInt(int x, int y) => data[x, y];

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
    public void SetInt(int x, int y, short val) => data[x, y] = (uint)val;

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
    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (uint)val;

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
    public bool IsEqual(uint a, uint b) => a == b;

    /// <summary>
    /// Returns true if different
    /// </summary>
    public bool IsDifferent(uint a, uint b) => a != b;

    /// <summary>
    /// Returns true if the given value is this RasterBand's no data value
    /// </summary>
    public bool IsNoDataValue(uint a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Returns true if raster has no data value and the value is not this RasterBand's no data value
    /// </summary>
    public bool IsValidValue(uint a) => Info.HasNoDataVal == false || a != Info.NoDataValue;

    // -----------------------------------------------------------------------
    // ITypeConverter: Conversion
    // -----------------------------------------------------------------------

    /// <summary>
    /// Converts to double without clamping
    /// </summary>
    public double ToDouble(uint a) => a;

    /// <summary>
    /// Converts to float without clamping
    /// </summary>
    public float ToFloat(uint a) => a;

    /// <summary>
    /// Converts to int without clamping
    /// </summary>
    public int ToInt(uint a) => (int)a;

    /// <summary>
    /// Converts to this band's pixel type without clamping
    /// </summary>
    public uint ToPixelType(double a) => (uint)(a + 0.5);

    /// <summary>
    /// Converts the given double to this band's pixel type
    /// </summary>
    public uint ClampToPixelType(double a)
        {
        // Adding 0.5 before the cast rounds half up, because the cast to uint drops the fraction.
        // For example, 7.6 + 0.5 = 8.1 becomes 8, and 7.4 + 0.5 = 7.9 becomes 7. The offset is
        // added before Math.Max and Math.Min, so the limits apply to the shifted value.
        var v = (uint)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));
        // When no no-data value is configured, the rounded and limited value is returned directly.
        if (Info.HasNoDataVal)
            {
            // This compares after the cast, so any input that rounds onto NoDataValue is replaced.
            // With NoDataValue 0, an input of 0.2 gives 0.7, which becomes 0, and is then replaced
            // by FallbackValue.
            if (v == Info.NoDataValue)
                v = Info.FallbackValue;
            }
        // The result equals NoDataValue only if FallbackValue does.
        return v;
        }
    }
