/*
 * Exposes a float raster band whose pixels live in a CachedBandDataClass built on the
 * DictBlockProviderWrap block provider, and converts between float pixels and the other numeric
 * types. Each pixel accessor forwards to the backing indexer. Integer getters round through the
 * Round helpers or by adding 0.5f and truncating. Double inputs are narrowed to float. NaN always
 * counts as no-data, whether or not the raster declares a no-data value.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct FloatCachedDictBandData : IBandData<float>, IToPixelTypeConverter<float>
{
	public BandDataMode BandDataMode => BandDataMode.CachedDict;

	/// <summary>
	/// Uses none of the instance's state, so even a default instance can act as a factory for a
	/// real band.
	/// </summary>
	public IBandData<float> Create(DataRasterInfo<float> rasterInfo, IBandReaderWriter<float> bandReaderWriter, 
																   BandInfo bandInfo, CacheManager manager)
	{
		return new FloatCachedDictBandData(rasterInfo,bandReaderWriter,bandInfo,manager);
	}

	public DataRasterInfo<float> Info { get; }

	/// <summary>
	/// Reference to the backing class: copies of this readonly struct share it, so every copy reads
	/// and writes the same blocks.
	/// </summary>
	private readonly CachedBandDataClass<float, FloatCachedDictBandData, DictBlockProviderWrap<float, FloatCachedDictBandData>> data;

	public IBandDataClass<float> BandDataClass => data;

	private FloatCachedDictBandData(DataRasterInfo<float> rasterInfo, IBandReaderWriter<float> bandReaderWriter,
																	BandInfo bandInfo, CacheManager manager) {
		Info = rasterInfo;
		data = new CachedBandDataClass<float, FloatCachedDictBandData, DictBlockProviderWrap<float, FloatCachedDictBandData>>(
			Info,bandReaderWriter,bandInfo,manager
		);
	}

public int BlockCountX => data.BlockCountX;

public int BlockCountY => data.BlockCountY;
public int BlockSizeX => data.BlockSizeX;
public int BlockSizeY => data.BlockSizeY;

public float this[int x, int y]{
	get{ return data[x,y]; }
	set{ data[x,y] = value; }
}

public double GetDouble(int x, int y) => data[x,y];

/// <summary>
/// Narrowing to float can lose precision, e.g. 16777217.0 is stored as 16777216.
/// </summary>
public void SetDouble(int x, int y, double val) => data[x,y] = (float)val;

public float GetFloat(int x, int y) => data[x,y];

public void SetFloat(int x, int y, float val) => data[x,y] = val;

public int GetInt(int x, int y) => Round.Int(data[x,y]);

/// <summary>
/// Ints beyond 2^24 in magnitude are not exactly representable as float and are stored rounded.
/// </summary>
public void SetInt(int x, int y, int val) => data[x,y] = val;

/// <summary>
/// Adding 0.5f then truncating rounds half up for non-negative values, e.g. 3.5 → 4 and 3.4 → 3.
/// </summary>
public uint GetUInt(int x, int y) => (uint)(data[x,y]+0.5f);

public void SetUInt(int x, int y, uint val) => data[x,y] = val;

public short GetShort(int x, int y) => Round.Short(data[x,y]);

public void SetInt(int x, int y, short val) => data[x,y] = val;

public ushort GetUShort(int x, int y) => (ushort)(data[x,y]+0.5f);

public void SetUShort(int x, int y, ushort val) => data[x,y] = val;

public sbyte GetSByte(int x, int y) => Round.SByte(data[x,y]);

public void SetSByte(int x, int y, sbyte val) => data[x,y] = val;

public byte GetByte(int x, int y) => (byte)(data[x,y]+0.5f);

public void SetByte(int x, int y, byte val) => data[x,y] = val;

public bool IsEqual(float a, float b) => a==b;

public bool IsDifferent(float a, float b) => a!=b;

/// <summary>
/// NaN is treated as no-data even when the raster declares no no-data value; IsValidValue is the
/// exact negation.
/// </summary>
public bool IsNoDataValue(float a) => float.IsNaN(a) || (Info.HasNoDataVal && a == Info.NoDataValue );

public bool IsValidValue(float a) => !float.IsNaN(a) && (!Info.HasNoDataVal || a != Info.NoDataValue);

public double ToDouble(float a) => a;

public float ToFloat(float a) => a;

public int ToInt(float a) => Round.Int(a);

public float ToPixelType(double a) => (float)a;

public float ClampToPixelType(double a) {
	// The value is narrowed before comparing, so a double that only rounds to the no-data value as
	// a float is also replaced with FallbackValue; NaN never matches and passes through.
	var newVal = (float)a;
	if(newVal==Info.NoDataValue) newVal=Info.FallbackValue;
	return newVal;
}
}
