/*
 * Wraps a band of long pixels in a dictionary-backed block cache and exposes it through the
 * IBandData accessors. Each accessor reads or writes one pixel through the cache indexer and
 * converts between long and the requested type. Widening conversions lose nothing, while narrowing
 * ones keep only the low bits. ClampToPixelType bounds a double to the raster's possible range,
 * rounds it with Round.Long, and swaps a nodata collision for FallbackValue.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.IO;
using QUARONEX.LibGo.IO.Serialization;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// long, cached in unordered dictionary
    /// </summary>
    public readonly struct LongCachedDictBandData : IBandData<long>, IToPixelTypeConverter<long>
    {
        /// <summary>
        /// Cache object holding the pixels. Because this readonly struct writes through the field's
        /// indexer, the field is a reference type, so copies of the struct share one pixel store.
        /// </summary>
        private readonly CachedBandDataClass<long, LongCachedDictBandData, DictBlockProviderWrap<long, LongCachedDictBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.CachedDict;

        /// <summary>
        /// Factory entry point, needed because the constructor is private. Calling it on a default
        /// struct value yields an instance wired to a new cache.
        /// </summary>
        public IBandData<long> Create(DataRasterInfo<long> rasterInfo, IBandReaderWriter<long> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            return new LongCachedDictBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private LongCachedDictBandData(DataRasterInfo<long> rasterInfo, IBandReaderWriter<long> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            // Info has to be set before the cache is created, because the cache is constructed
            // from it.
            Info = rasterInfo;
            data = new CachedBandDataClass<long, LongCachedDictBandData, DictBlockProviderWrap<long, LongCachedDictBandData>>(Info, bandReaderWriter, bandInfo, manager);
        }


        //--------------------------------------------------

        public DataRasterInfo<long> Info { get; }

        public IBandDataClass<long> BandDataClass => data;

        public int BlockCountX => data.BlockCountX;

        public int BlockCountY => data.BlockCountY;

        public int BlockSizeX => data.BlockSizeX;

        public int BlockSizeY => data.BlockSizeY;


        //--------------------------------------------------

        public long this[int x, int y] { get => data[x, y]; set => data[x, y] = value; }

        public double GetDouble(int x, int y)
        {
            return data[x, y];
        }

        public void SetDouble(int x, int y, double val)
        {
            // Round.Long handles the rounding, so a fractional double never reaches the store
            // directly.
            data[x, y] = Round.Long(val);
        }

        public float GetFloat(int x, int y)
        {
            // The explicit float cast loses precision for large values: 16777217 reads as
            // 16777216.
            return (float)data[x, y];
        }

        public void SetFloat(int x, int y, float val)
        {
            data[x, y] = Round.Int(val);
        }

        public int GetInt(int x, int y)
        {
            // Truncates to the low 32 bits, so a stored 4294967296 reads as 0.
            return (int)data[x, y];
        }

        public void SetInt(int x, int y, int val)
        {
            data[x, y] = val;
        }

        public uint GetUInt(int x, int y)
        {
            return (uint)data[x, y];
        }

        public void SetUInt(int x, int y, uint val)
        {
            // A uint always fits in long, so this store needs no cast and never changes the value.
            data[x, y] = val;
        }

        public short GetShort(int x, int y)
        {
            return (short)data[x, y];
        }

        public void SetInt(int x, int y, short val)
        {
            data[x, y] = val;
        }

        public ushort GetUShort(int x, int y)
        {
            return (ushort)data[x, y];
        }

        public void SetUShort(int x, int y, ushort val)
        {
            data[x, y] = val;
        }

        public sbyte GetSByte(int x, int y)
        {
            return (sbyte)data[x, y];
        }

        public void SetSByte(int x, int y, sbyte val)
        {
            data[x, y] = val;
        }

        public byte GetByte(int x, int y)
        {
            return (byte)data[x, y];
        }

        public void SetByte(int x, int y, byte val)
        {
            data[x, y] = val;
        }


        //--------------------------------------------------

        public bool IsEqual(long a, long b)
        {
            return a == b;
        }

        public bool IsDifferent(long a, long b)
        {
            return a != b;
        }


        //--------------------------------------------------

        public bool IsNoDataValue(long a)
        {
            // Only true when the band actually declares a nodata value. IsValidValue below returns
            // the opposite answer for every input.
            return Info.HasNoDataVal && a == Info.NoDataValue;
        }

        public bool IsValidValue(long a)
        {
            return !Info.HasNoDataVal || a != Info.NoDataValue;
        }


        //--------------------------------------------------

        public double ToDouble(long a)
        {
            return a;
        }

        public float ToFloat(long a)
        {
            return a;
        }

        public int ToInt(long a)
        {
            // Same truncation as GetInt: only the low 32 bits are kept.
            return (int)a;
        }

        public long ToPixelType(double a)
        {
            return Round.Int(a);
        }

        public long ClampToPixelType(double a)
        {
            // Clamping to PossibleMinValue..PossibleMaxValue happens before rounding. For a range
            // of 0..100, 100.7 is clamped to 100 before Round.Long sees it.
            long val = Round.Long(MiscHelpers.Clamp(a, Info.PossibleMinValue, Info.PossibleMaxValue));
            // A clamped and rounded result equal to NoDataValue is replaced by FallbackValue, so
            // computed pixels are not mistaken for missing ones.
            if (Info.HasNoDataVal && val == Info.NoDataValue)
            {
                val = Info.FallbackValue;
            }
            return val;
        }
    }
}
