/*
 * Stores a band of uint pixels in a dictionary-backed block cache and converts them to and from
 * other numeric types one pixel at a time. Floating-point input is rounded by adding 0.5 and
 * casting, rather than through a Round helper. ClampToPixelType applies the same half-up shift
 * before clamping to the range in Info. It also substitutes FallbackValue when the result equals
 * the nodata value.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.IO;
using QUARONEX.LibGo.IO.Serialization;
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// uint, cached in unordered dictionary
    /// </summary>
    public readonly struct UIntCachedDictBandData : IBandData<uint>, IToPixelTypeConverter<uint>
    {
        /// <summary>
        /// Cache holding the pixels. It is a reference type, since this readonly struct writes
        /// through it, so copies of the struct share the store.
        /// </summary>
        private readonly CachedBandDataClass<uint, UIntCachedDictBandData, DictBlockProviderWrap<uint, UIntCachedDictBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.CachedDict;

        /// <summary>
        /// Factory method used in place of the private constructor.
        /// </summary>
        public IBandData<uint> Create(DataRasterInfo<uint> rasterInfo, IBandReaderWriter<uint> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            return new UIntCachedDictBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private UIntCachedDictBandData(DataRasterInfo<uint> rasterInfo, IBandReaderWriter<uint> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            // Info is set first because the cache is built from it.
            Info = rasterInfo;
            data = new CachedBandDataClass<uint, UIntCachedDictBandData, DictBlockProviderWrap<uint, UIntCachedDictBandData>>(Info, bandReaderWriter, bandInfo, manager);
        }


        //--------------------------------------------------

        public DataRasterInfo<uint> Info { get; }

        public IBandDataClass<uint> BandDataClass => data;

        public int BlockCountX => data.BlockCountX;

        public int BlockCountY => data.BlockCountY;

        public int BlockSizeX => data.BlockSizeX;

        public int BlockSizeY => data.BlockSizeY;


        //--------------------------------------------------

        public uint this[int x, int y] { get => data[x, y]; set => data[x, y] = value; }

        public double GetDouble(int x, int y)
        {
            return data[x, y];
        }

        public void SetDouble(int x, int y, double val)
        {
            // Adding 0.5 and then truncating rounds halves up for non-negative input: 2.5 becomes
            // 3.0 and is stored as 3, while 2.4 becomes 2.9 and is stored as 2.
            data[x, y] = (uint)(val + 0.5);
        }

        public float GetFloat(int x, int y)
        {
            return data[x, y];
        }

        public void SetFloat(int x, int y, float val)
        {
            data[x, y] = (uint)(val + 0.5f);
        }

        public int GetInt(int x, int y)
        {
            // Reinterprets the bits: a stored 4294967295 reads as -1.
            return (int)data[x, y];
        }

        public void SetInt(int x, int y, int val)
        {
            // Negative ints wrap: -1 is stored as 4294967295.
            data[x, y] = (uint)val;
        }

        public uint GetUInt(int x, int y)
        {
            return data[x, y];
        }

        public void SetUInt(int x, int y, uint val)
        {
            data[x, y] = val;
        }

        public short GetShort(int x, int y)
        {
            // Keeps the low 16 bits: a stored 70000 reads as 4464.
            return (short)data[x, y];
        }

        public void SetInt(int x, int y, short val)
        {
            data[x, y] = (uint)val;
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
            // The sbyte is sign-extended, so -1 is stored as 4294967295.
            data[x, y] = (uint)val;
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

        public bool IsEqual(uint a, uint b)
        {
            return a == b;
        }

        public bool IsDifferent(uint a, uint b)
        {
            return a != b;
        }


        //--------------------------------------------------

        public bool IsNoDataValue(uint a)
        {
            // Returns false for every input when the band has no nodata value. IsValidValue
            // negates this test.
            return Info.HasNoDataVal && a == Info.NoDataValue;
        }

        public bool IsValidValue(uint a)
        {
            return !Info.HasNoDataVal || a != Info.NoDataValue;
        }


        //--------------------------------------------------

        public double ToDouble(uint a)
        {
            return a;
        }

        public float ToFloat(uint a)
        {
            return a;
        }

        public int ToInt(uint a)
        {
            return (int)a;
        }

        public uint ToPixelType(double a)
        {
            // Uses the same add-0.5-and-truncate rounding as SetDouble.
            return (uint)(a + 0.5);
        }

        public uint ClampToPixelType(double a)
        {
            // The 0.5 is added before clamping, so the bounds apply to the shifted value. With a
            // range of 0..100, 99.8 becomes 100.3 and is clamped to 100, and -3 becomes -2.5 and
            // is clamped to 0. The cast then truncates.
            uint val = (uint)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));
            // A result equal to NoDataValue is swapped for FallbackValue, so computed pixels stay
            // distinguishable from missing ones.
            if (Info.HasNoDataVal && val == Info.NoDataValue)
            {
                val = Info.FallbackValue;
            }
            return val;
        }
    }
}
