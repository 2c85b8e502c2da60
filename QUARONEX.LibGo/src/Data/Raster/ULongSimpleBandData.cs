#pragma warning restore 1658

using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Collections;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Band data that is backed by a single array per block
/// </summary>
public readonly struct ULongSimpleBandData : IBandData<ulong>, IToPixelTypeConverter<ulong>
    {
    /// <summary>
    /// This is the generic storage, typed by ulong and by this struct.
    /// </summary>
    private readonly SimpleBandDataClass<ulong, ULongSimpleBandData> data;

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
    public IBandData<ulong> Create(DataRasterInfo<ulong> rasterInfo, IBandReaderWriter<ulong> bandReaderWriter, BandInfo bandInfo, CacheManager manager) =>
        new ULongSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);

    /// <summary>
    /// Initializes a new instance of the <see cref="LibGo.Data.Raster.ULongSimpleBandData"/> struct
    /// </summary>
    private ULongSimpleBandData(DataRasterInfo<ulong> rasterInfo, IBandReaderWriter<ulong> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
        {
        // This must run before the next line, which reads Info while building the storage. A
        // struct constructor cannot read an unassigned auto-property.
        Info = rasterInfo;
        // The storage receives the same raster info that this struct exposes.
        data = new(Info, bandReaderWriter, bandInfo, manager);
        }

    /// <summary>
    /// Information about the raster that this band is in
    /// </summary>
    public DataRasterInfo<ulong> Info { get; }

    /// <summary>
    /// Identical to accessing the <see cref="LibGo.Data.Raster.IBandData{T}.BandDataClass"/> field in <see cref="LibGo.Data.Raster.IBandData{T}"/>.
    /// Can be used to get band data without using reflection or luristic list
    /// </summary>
    public IBandDataClass<ulong> BandDataClass => data;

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
    public ulong this[int x, int y]
        {
        // Bounds handling for x and y is done inside the storage.
        get => data[x, y];

        // This writes the ulong as given, without clamping or no-data substitution.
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
    public void SetDouble(int x, int y, double val) => data[x, y] = (ulong)(val + 0.5);

    /// <summary>
    /// Returns the raster value for the given pixel as a float.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public float GetFloat(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the float value for the given pixel
    /// </summary>
    public void SetFloat(int x, int y, float val) => data[x, y] = (ulong)(val + 0.5F);

    /// <summary>
    /// Returns the raster value for the given pixel as an int.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public int GetInt(int x, int y) => (int)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the int value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, int val) => data[x, y] = (ulong)val;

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
    public void SetInt(int x, int y, short val) => data[x, y] = (ulong)val;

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
    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (ulong)val;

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
    public bool IsEqual(ulong a, ulong b) => a == b;

    /// <summary>
    /// Returns true if different
    /// </summary>
    public bool IsDifferent(ulong a, ulong b) => a != b;

    /// <summary>
    /// Returns true if the given value is this RasterBand's no data value
    /// </summary>
    public bool IsNoDataValue(ulong a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Returns true if raster has no data value and the value is not this RasterBand's no data value
    /// </summary>
    public bool IsValidValue(ulong a) => Info.HasNoDataVal == false || a != Info.NoDataValue;

    // -----------------------------------------------------------------------
    // ITypeConverter: Conversion
    // -----------------------------------------------------------------------

    /// <summary>
    /// Converts to double without clamping
    /// </summary>
    public double ToDouble(ulong a) => a;

    /// <summary>
    /// Converts to float without clamping
    /// </summary>
    public float ToFloat(ulong a) => a;

    /// <summary>
    /// Converts to int without clamping
    /// </summary>
    public int ToInt(ulong a) => (int)a;

    /// <summary>
    /// Converts to this band's pixel type without clamping
    /// </summary>
    public ulong ToPixelType(double a) => (ulong)(a + 0.5);

    /// <summary>
    /// Converts the given double to this band's pixel type
    /// </summary>
    public ulong ClampToPixelType(double a)
        {
        // Rounding is done by adding 0.5 and letting the cast to ulong drop the fraction, so 41.5
        // becomes 42.0, which gives 42. Math.Max and Math.Min then bound the shifted value to
        // PossibleMinValue..PossibleMaxValue before the cast.
        ulong v = (ulong)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));
        // Replacement only happens when the band declares a no-data value.
        if (Info.HasNoDataVal)
            {
            // This runs after the cast, so an input such as 9.7 that rounds to a NoDataValue of 10
            // is swapped for FallbackValue rather than written as no-data.
            if (v == Info.NoDataValue)
                v = Info.FallbackValue;
            }
        // The result lies within the possible range and avoids NoDataValue unless FallbackValue
        // equals it.
        return v;
        }
    }
