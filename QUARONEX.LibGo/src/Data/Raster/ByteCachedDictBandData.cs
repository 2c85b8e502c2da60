/*
 * Exposes a byte raster band whose pixels live in a CachedBandDataClass built on the
 * DictBlockProviderWrap block provider, and converts between byte pixels and the other numeric
 * types. The struct keeps only the raster info and that backing object, and each pixel accessor
 * forwards to the backing indexer. Setters that take floating values round by adding 0.5 and
 * truncating. ClampToPixelType also keeps the result inside the raster's value range and away from
 * the no-data value.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct ByteCachedDictBandData : IBandData<byte>, IToPixelTypeConverter<byte>
{
	public BandDataMode BandDataMode => BandDataMode.CachedDict;

	/// <summary>
	/// Uses none of the instance's state, so even a default instance can act as a factory for a
	/// real band.
	/// </summary>
	public IBandData<byte> Create(DataRasterInfo<byte> rasterInfo, IBandReaderWriter<byte> bandReaderWriter, 
															  BandInfo bandInfo, CacheManager manager)
	{
		return new ByteCachedDictBandData(rasterInfo,bandReaderWriter,bandInfo,manager);
	}

	public DataRasterInfo<byte> Info { get; }

	/// <summary>
	/// Reference to the backing class: copies of this readonly struct share it, so an edit made
	/// through any copy lands in the same cached blocks.
	/// </summary>
	private readonly CachedBandDataClass<byte, ByteCachedDictBandData, DictBlockProviderWrap<byte,ByteCachedDictBandData>> data;

	public IBandDataClass<byte> BandDataClass => data;

	private ByteCachedDictBandData(DataRasterInfo<byte> rasterInfo, IBandReaderWriter<byte> bandReaderWriter,
																		BandInfo bandInfo, CacheManager manager) {
		Info = rasterInfo;
		data = new CachedBandDataClass<byte, ByteCachedDictBandData, DictBlockProviderWrap<byte, ByteCachedDictBandData>>(
			Info,bandReaderWriter,bandInfo,manager
		);
	}

public int BlockCountX => data.BlockCountX;

public int BlockCountY => data.BlockCountY;
public int BlockSizeX => data.BlockSizeX;
public int BlockSizeY => data.BlockSizeY;

public byte this[int x, int y]{
	get{ return data[x,y]; }
	set{ data[x,y] = value; }
}

public double GetDouble(int x, int y) => data[x,y];

/// <summary>
/// Adding 0.5 before the cast rounds half up for non-negative input, e.g. 12.5 → 13.0 → 13 and 12.4
/// → 12.9 → 12; no range clamping is done here.
/// </summary>
public void SetDouble(int x, int y, double val) => data[x,y] = (byte)(val+0.5);

public float GetFloat(int x, int y) => data[x,y];

public void SetFloat(int x, int y, float val) => data[x,y] = (byte)(val+0.5f);

public int GetInt(int x, int y) => data[x,y];

/// <summary>
/// In the default unchecked context only the low 8 bits are kept, e.g. 300 (0x12C) stores 44
/// (0x2C).
/// </summary>
public void SetInt(int x, int y, int val) => data[x,y] = (byte)val;

public uint GetUInt(int x, int y) => data[x,y];

public void SetUInt(int x, int y, uint val) => data[x,y] = (byte)val;

public short GetShort(int x, int y) => data[x,y];

public void SetInt(int x, int y, short val) => data[x,y] = (byte)val;

public ushort GetUShort(int x, int y) => data[x,y];

public void SetUShort(int x, int y, ushort val) => data[x,y] = (byte)val;

/// <summary>
/// Reinterprets the stored byte as signed, e.g. 200 reads back as -56.
/// </summary>
public sbyte GetSByte(int x, int y) => (sbyte)data[x,y];

public void SetSByte(int x, int y, sbyte val) => data[x,y] = (byte)val;

public byte GetByte(int x, int y) => data[x,y];

public void SetByte(int x, int y, byte val) => data[x,y] = val;

public bool IsEqual(byte a, byte b) => a==b;

public bool IsDifferent(byte a, byte b) => a!=b;

/// <summary>
/// A value counts as no-data only when the raster declares a no-data value; IsValidValue is the
/// exact negation.
/// </summary>
public bool IsNoDataValue(byte a) => Info.HasNoDataVal && a == Info.NoDataValue;

public bool IsValidValue(byte a) => !Info.HasNoDataVal || a != Info.NoDataValue;

public double ToDouble(byte a) => a;

public float ToFloat(byte a) => a;

public int ToInt(byte a) => a;

public byte ToPixelType(double a) => (byte)(a+0.5);

public byte ClampToPixelType(double a) {
	// Rounds by adding 0.5, then clamps to the raster's possible range, e.g. with range 0..255,
	// 254.7 → 255.2 → 255 and -3 → -2.5 → 0.
	byte newVal = (byte)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a+0.5));
	// A result that equals the no-data value is replaced with FallbackValue, so a computed value
	// is never later read as missing.
	if(Info.HasNoDataVal && newVal == Info.NoDataValue) newVal = Info.FallbackValue;
	return newVal;
}
}
