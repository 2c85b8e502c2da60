/*
 * Exposes a double raster band whose pixels live in a CachedBandDataClass built on the
 * DictBlockProviderWrap block provider, and converts between double pixels and the other numeric
 * types. Each pixel accessor forwards to the backing indexer. Integer getters round through the
 * Round helpers or by adding 0.5 and truncating. Setters widen their argument to double without
 * rounding. NaN always counts as no-data, whether or not the raster declares a no-data value.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct DoubleCachedDictBandData : IBandData<double>, IToPixelTypeConverter<double>
{
	public BandDataMode BandDataMode => BandDataMode.CachedDict;

	/// <summary>
	/// Uses none of the instance's state, so even a default instance can act as a factory for a
	/// real band.
	/// </summary>
	public IBandData<double> Create(DataRasterInfo<double> rasterInfo, IBandReaderWriter<double> bandReaderWriter, 
															  BandInfo bandInfo, CacheManager manager)
	{
		return new DoubleCachedDictBandData(rasterInfo,bandReaderWriter,bandInfo,manager);
	}

	public DataRasterInfo<double> Info { get; }

	/// <summary>
	/// Reference to the backing class: copies of this readonly struct share it, so every copy reads
	/// and writes the same blocks.
	/// </summary>
	private readonly CachedBandDataClass<double,DoubleCachedDictBandData, DictBlockProviderWrap<double, DoubleCachedDictBandData>> data;

	public IBandDataClass<double> BandDataClass => data;

	private DoubleCachedDictBandData(DataRasterInfo<double> rasterInfo, IBandReaderWriter<double> bandReaderWriter,
																		 BandInfo bandInfo, CacheManager manager) {
		Info = rasterInfo;
		data = new CachedBandDataClass<double, DoubleCachedDictBandData, DictBlockProviderWrap<double, DoubleCachedDictBandData>>(
			Info,bandReaderWriter,bandInfo,manager
		);
	}

public int BlockCountX => data.BlockCountX;

public int BlockCountY => data.BlockCountY;
public int BlockSizeX => data.BlockSizeX;
public int BlockSizeY => data.BlockSizeY;

public double this[int x, int y]{
	get{ return data[x,y]; }
	set{ data[x,y] = value; }
}

public double GetDouble(int x, int y) => data[x,y];

public void SetDouble(int x, int y, double val) => data[x,y] = val;

/// <summary>
/// Narrowing to float drops precision, e.g. 0.1 comes back as the nearest float and not exactly
/// 0.1.
/// </summary>
public float GetFloat(int x, int y) => (float)data[x,y];

public void SetFloat(int x, int y, float val) => data[x,y] = val;

public int GetInt(int x, int y) => Round.Int(data[x,y]);

public void SetInt(int x, int y, int val) => data[x,y] = val;

/// <summary>
/// Adding 0.5 then truncating rounds half up for non-negative values, e.g. 7.5 → 8 and 7.49 → 7.
/// </summary>
public uint GetUInt(int x, int y) => (uint)(data[x,y]+0.5);

public void SetUInt(int x, int y, uint val) => data[x,y] = val;

public short GetShort(int x, int y) => Round.Short(data[x,y]);

public void SetInt(int x, int y, short val) => data[x,y] = val;

public ushort GetUShort(int x, int y) => (ushort)(data[x,y]+0.5);

public void SetUShort(int x, int y, ushort val) => data[x,y] = val;

public sbyte GetSByte(int x, int y) => Round.SByte(data[x,y]);

public void SetSByte(int x, int y, sbyte val) => data[x,y] = val;

/// <summary>
/// Same half-up rounding as GetUInt, e.g. 199.6 → 200.1 → 200.
/// </summary>
public byte GetByte(int x, int y) => (byte)(data[x,y]+0.5);

public void SetByte(int x, int y, byte val) => data[x,y] = val;

public bool IsEqual(double a, double b) => a==b;

public bool IsDifferent(double a, double b) => a!=b;

/// <summary>
/// NaN is treated as no-data even when the raster declares no no-data value; IsValidValue is the
/// exact negation.
/// </summary>
public bool IsNoDataValue(double a) => double.IsNaN(a) || (Info.HasNoDataVal && a == Info.NoDataValue);

public bool IsValidValue(double a) => !double.IsNaN(a) && (!Info.HasNoDataVal || a != Info.NoDataValue);

public double ToDouble(double a) => a;

public float ToFloat(double a) => (float)a;

public int ToInt(double a) => Round.Int(a);

public double ToPixelType(double a) => a;

/// <summary>
/// No range clamping is needed for double. Only an exact match with NoDataValue is swapped for
/// FallbackValue, and NaN never compares equal, so NaN passes through unchanged.
/// </summary>
public double ClampToPixelType(double a) {
	if(a==Info.NoDataValue) a=Info.FallbackValue;
	return a;
}
}
