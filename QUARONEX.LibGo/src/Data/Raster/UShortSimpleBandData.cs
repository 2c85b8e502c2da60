#pragma warning restore 1658

using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Collections;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// Band data that is backed by a single array per block
/// </summary>
public readonly struct UShortSimpleBandData : IBandData<ushort>, IToPixelTypeConverter<ushort>
    {
    /// <summary>
    /// This is the generic storage, typed by ushort and by this struct.
    /// </summary>
    private readonly SimpleBandDataClass<ushort, UShortSimpleBandData> data;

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
    public IBandData<ushort> Create(DataRasterInfo<ushort> rasterInfo, IBandReaderWriter<ushort> bandReaderWriter, BandInfo bandInfo, CacheManager manager) =>
        new UShortSimpleBandData(rasterInfo, bandReaderWriter, bandInfo, manager);

    /// <summary>
    /// Initializes a new instance of the <see cref="LibGo.Data.Raster.UShortSimpleBandData"/> struct
    /// </summary>
    private UShortSimpleBandData(DataRasterInfo<ushort> rasterInfo, IBandReaderWriter<ushort> bandReaderWriter, BandInfo bandInfo, CacheManager manager)
        {
        // Info is assigned first because the storage below is built from it, and a struct
        // constructor cannot read Info earlier.
        Info = rasterInfo;
        // The storage and Info share one DataRasterInfo instance.
        data = new(Info, bandReaderWriter, bandInfo, manager);
        }

    /// <summary>
    /// Information about the raster that this band is in
    /// </summary>
    public DataRasterInfo<ushort> Info { get; }

    /// <summary>
    /// Identical to accessing the <see cref="LibGo.Data.Raster.IBandData{T}.BandDataClass"/> field in <see cref="LibGo.Data.Raster.IBandData{T}"/>.
    /// Can be used to get band data without using reflection or luristic list
    /// </summary>
    public IBandDataClass<ushort> BandDataClass => data;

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
    public ushort this[int x, int y]
        {
        // Reads are served by the storage, which handles out-of-range x and y.
        get => data[x, y];

        // This stores the raw ushort without range or no-data handling.
        set => data[x, y] = value;
        }

    /// <summary>
    /// Returns the raster value for the given pixel as a double.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public double GetDouble(int x, int y)
        {
        // Every ushort fits exactly in a double, so this widening loses nothing.
        return data[x, y];
        }

    /// <summary>
    /// Sets the double value for the given pixel
    /// </summary>
    public void SetDouble(int x, int y, double val)
        {
        // Adding 0.5 rounds half up before the cast drops the fraction. For example, 12.5 becomes
        // 13.0, which gives 13, and 12.4 becomes 12.9, which gives 12.
        data[x, y] = (ushort)(val + 0.5);
        }

    /// <summary>
    /// Returns the raster value for the given pixel as a float.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public float GetFloat(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the float value for the given pixel
    /// </summary>
    public void SetFloat(int x, int y, float val)
        {
        // The float path rounds the same way as SetDouble, using a float 0.5 so the arithmetic
        // stays in float.
        data[x, y] = (ushort)(val + 0.5F);
        }

    /// <summary>
    /// Returns the raster value for the given pixel as an int.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public int GetInt(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the int value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, int val)
        {
        // The cast keeps only the low 16 bits of the int. For example, 65537 is stored as 1.
        data[x, y] = (ushort)val;
        }

    /// <summary>
    /// Returns the raster value for the given pixel as a uint.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public uint GetUInt(int x, int y) => data[x, y];

    /// <summary>
    /// Sets the uint value for the given pixel
    /// </summary>
    public void SetUInt(int x, int y, uint val) => data[x, y] = (ushort)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a short.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public short GetShort(int x, int y) => (short)data[x, y]; // the pixel gets length-clamped instead of value-clamped, but whatever

    /// <summary>
    /// Sets the short value for the given pixel
    /// </summary>
    public void SetInt(int x, int y, short val) => data[x, y] = (ushort)val;

    /// <summary>
    /// Returns the raster value for the given pixel as a ushort.
    /// </summary>
    ///
    /// <returns>The value or 0 or int.MinValue if the x or y is out of bounds</returns>
    public ushort GetUShort(int x, int y) => data[x, y];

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
    public void SetSByte(int x, int y, sbyte val) => data[x, y] = (ushort)val;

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
    public bool IsEqual(ushort a, ushort b) => a == b;

    /// <summary>
    /// Returns true if different
    /// </summary>
    public bool IsDifferent(ushort a, ushort b) => a != b;

    /// <summary>
    /// Returns true if the given value is this RasterBand's no data value
    /// </summary>
    public bool IsNoDataValue(ushort a) => Info.HasNoDataVal && a == Info.NoDataValue;

    /// <summary>
    /// Returns true if raster has no data value and the value is not this RasterBand's no data value
    /// </summary>
    public bool IsValidValue(ushort a) => Info.HasNoDataVal == false || a != Info.NoDataValue;

    // -----------------------------------------------------------------------
    // ITypeConverter: Conversion
    // -----------------------------------------------------------------------

    /// <summary>
    /// Converts to double without clamping
    /// </summary>
    public double ToDouble(ushort a) => a;

    /// <summary>
    /// Converts to float without clamping
    /// </summary>
    public float ToFloat(ushort a) => a;

    /// <summary>
    /// Converts to int without clamping
    /// </summary>
    public int ToInt(ushort a) => a;

    /// <summary>
    /// Converts to this band's pixel type without clamping
    /// </summary>
    public ushort ToPixelType(double a)
        {
        // This is the same half-up rounding as SetDouble. With no clamping, out-of-range inputs
        // are not limited here.
        return (ushort)(a + 0.5);
        }

    /// <summary>
    /// Converts the given double to this band's pixel type
    /// </summary>
    public ushort ClampToPixelType(double a)
        {
        // The 0.5 offset is added before Math.Max and Math.Min, so the bounds apply to the shifted
        // value and the cast then drops the fraction. For example, with a range of 0..65535, an
        // input of 70000.0 is bounded to 65535.
        ushort v = (ushort)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));
        // No substitution happens when the band has no no-data value.
        if (Info.HasNoDataVal)
            {
            // This compares after rounding. With NoDataValue 0, an input of 0.3 gives 0.8, which
            // becomes 0, and is replaced by FallbackValue.
            if (v == Info.NoDataValue)
                v = Info.FallbackValue;
            }
        // The result is within the possible range and differs from NoDataValue unless
        // FallbackValue equals it.
        return v;
        }
    }
