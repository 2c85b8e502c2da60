/*
 * Keeps a band of ushort pixels in a dictionary-backed block cache and converts single pixels
 * between ushort and the other numeric types. Floating-point input is rounded by adding 0.5 and
 * casting. Integer input is narrowed with plain casts that keep the low 16 bits. Reads into int,
 * uint and double widen without loss. ClampToPixelType bounds the shifted value to Info's range
 * and substitutes FallbackValue for a nodata hit.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.IO;
using QUARONEX.LibGo.IO.Serialization;
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// ushort, cached in unordered dictionary
    /// </summary>
    public readonly struct UShortCachedDictBandData : IBandData<ushort>, IToPixelTypeConverter<ushort>
    {
        /// <summary>
        /// Shared cache object. It is a reference type because the readonly struct writes through
        /// it, so struct copies see identical pixels.
        /// </summary>
        private readonly CachedBandDataClass<ushort, UShortCachedDictBandData, DictBlockProviderWrap<ushort, UShortCachedDictBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.CachedDict;

        /// <summary>
        /// Instances come from here because the constructor is private.
        /// </summary>
        public IBandData<ushort> Create(DataRasterInfo<ushort> rasterInfo, IBandReaderWriter<ushort> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            return new UShortCachedDictBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private UShortCachedDictBandData(DataRasterInfo<ushort> rasterInfo, IBandReaderWriter<ushort> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            // Set before the cache, which receives Info when constructed.
            Info = rasterInfo;
            data = new CachedBandDataClass<ushort, UShortCachedDictBandData, DictBlockProviderWrap<ushort, UShortCachedDictBandData>>(Info, bandReaderWriter, bandInfo, manager);
        }


        //--------------------------------------------------

        public DataRasterInfo<ushort> Info { get; }

        public IBandDataClass<ushort> BandDataClass => data;

        public int BlockCountX => data.BlockCountX;

        public int BlockCountY => data.BlockCountY;

        public int BlockSizeX => data.BlockSizeX;

        public int BlockSizeY => data.BlockSizeY;


        //--------------------------------------------------

        public ushort this[int x, int y] { get => data[x, y]; set => data[x, y] = value; }

        public double GetDouble(int x, int y)
        {
            return data[x, y];
        }

        public void SetDouble(int x, int y, double val)
        {
            // Adding 0.5 and truncating rounds half-up for non-negative input: 3.5 becomes 4.0 and
            // is stored as 4, while 3.4 becomes 3.9 and is stored as 3.
            data[x, y] = (ushort)(val + 0.5);
        }

        public float GetFloat(int x, int y)
        {
            return data[x, y];
        }

        public void SetFloat(int x, int y, float val)
        {
            data[x, y] = (ushort)(val + 0.5f);
        }

        public int GetInt(int x, int y)
        {
            // Every ushort fits in int, so this read never changes the value.
            return data[x, y];
        }

        public void SetInt(int x, int y, int val)
        {
            // Keeps the low 16 bits: 70000 is stored as 4464, and -1 as 65535.
            data[x, y] = (ushort)val;
        }

        public uint GetUInt(int x, int y)
        {
            return data[x, y];
        }

        public void SetUInt(int x, int y, uint val)
        {
            data[x, y] = (ushort)val;
        }

        public short GetShort(int x, int y)
        {
            // Values above 32767 reinterpret as negative: a stored 65535 reads as -1.
            return (short)data[x, y];
        }

        public void SetInt(int x, int y, short val)
        {
            data[x, y] = (ushort)val;
        }

        public ushort GetUShort(int x, int y)
        {
            return data[x, y];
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
            // Negative sbytes wrap: -1 is stored as 65535.
            data[x, y] = (ushort)val;
        }

        public byte GetByte(int x, int y)
        {
            // Keeps the low 8 bits: a stored 300 reads as 44.
            return (byte)data[x, y];
        }

        public void SetByte(int x, int y, byte val)
        {
            data[x, y] = val;
        }


        //--------------------------------------------------

        public bool IsEqual(ushort a, ushort b)
        {
            return a == b;
        }

        public bool IsDifferent(ushort a, ushort b)
        {
            return a != b;
        }


        //--------------------------------------------------

        public bool IsNoDataValue(ushort a)
        {
            // Returns false for every input unless HasNoDataVal is set. IsValidValue is its exact
            // negation.
            return Info.HasNoDataVal && a == Info.NoDataValue;
        }

        public bool IsValidValue(ushort a)
        {
            return !Info.HasNoDataVal || a != Info.NoDataValue;
        }


        //--------------------------------------------------

        public double ToDouble(ushort a)
        {
            return a;
        }

        public float ToFloat(ushort a)
        {
            return a;
        }

        public int ToInt(ushort a)
        {
            return a;
        }

        public ushort ToPixelType(double a)
        {
            // The same shift-and-truncate rounding as SetDouble.
            return (ushort)(a + 0.5);
        }

        public ushort ClampToPixelType(double a)
        {
            // The shift precedes clamping, so the range limits the shifted value. With a range of
            // 0..1000, 999.7 becomes 1000.2 and is clamped to 1000, and -2 becomes -1.5 and is
            // clamped to 0.
            ushort val = (ushort)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));
            // If the clamped pixel equals NoDataValue, FallbackValue is stored instead, keeping
            // computed output apart from missing data.
            if (Info.HasNoDataVal && val == Info.NoDataValue)
            {
                val = Info.FallbackValue;
            }
            return val;
        }
    }
}
