/*
 * Holds one raster band of int pixels in a block cache backed by a dictionary, and gives typed
 * access to it. Every read or write goes through the indexer of the wrapped CachedBandDataClass.
 * The Get/Set pairs convert between int and the other numeric types on the way in or out.
 * Floating-point input is rounded with Round.Int. ClampToPixelType also bounds the result to the
 * raster's possible range and keeps it off the nodata value.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.IO;
using QUARONEX.LibGo.IO.Serialization;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// int, cached in unordered dictionary
    /// </summary>
    public readonly struct IntCachedDictBandData : IBandData<int>, IToPixelTypeConverter<int>
    {
        /// <summary>
        /// Pixel store. The struct is readonly yet writes through this field's indexer, so the
        /// field must be a reference type, and every copy of the struct reads and writes the same
        /// pixels. Passing this struct's own type as a type argument binds the cache to these
        /// members.
        /// </summary>
        private readonly CachedBandDataClass<int, IntCachedDictBandData, DictBlockProviderWrap<int, IntCachedDictBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.CachedDict;

        /// <summary>
        /// The constructor is private, so this instance method is the only way to get a working
        /// instance. It can be called on a default value of the struct, which has no cache of its
        /// own.
        /// </summary>
        public IBandData<int> Create(DataRasterInfo<int> rasterInfo, IBandReaderWriter<int> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            return new IntCachedDictBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private IntCachedDictBandData(DataRasterInfo<int> rasterInfo, IBandReaderWriter<int> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            // Info is assigned before the cache is built because the cache constructor is handed
            // Info.
            Info = rasterInfo;
            data = new CachedBandDataClass<int, IntCachedDictBandData, DictBlockProviderWrap<int, IntCachedDictBandData>>(Info, bandReaderWriter, bandInfo, manager);
        }


        //--------------------------------------------------

        public DataRasterInfo<int> Info { get; }

        public IBandDataClass<int> BandDataClass => data;

        public int BlockCountX => data.BlockCountX;

        public int BlockCountY => data.BlockCountY;

        public int BlockSizeX => data.BlockSizeX;

        public int BlockSizeY => data.BlockSizeY;


        //--------------------------------------------------

        public int this[int x, int y] { get => data[x, y]; set => data[x, y] = value; }

        public double GetDouble(int x, int y)
        {
            return data[x, y];
        }

        public void SetDouble(int x, int y, double val)
        {
            data[x, y] = Round.Int(val);
        }

        /// <summary>
        /// An int converted to float keeps only 24 bits of precision, so a stored 16777217 reads
        /// back as 16777216.
        /// </summary>
        public float GetFloat(int x, int y)
        {
            return data[x, y];
        }

        public void SetFloat(int x, int y, float val)
        {
            data[x, y] = Round.Int(val);
        }

        public int GetInt(int x, int y)
        {
            return data[x, y];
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
            // In the default unchecked context, uint values above int.MaxValue wrap: 4294967295 is
            // stored as -1.
            data[x, y] = (int)val;
        }

        public short GetShort(int x, int y)
        {
            // Only the low 16 bits survive, so a stored 70000 reads as 4464.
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
            // Only the low 8 bits survive: a stored 300 reads as 44, and -1 reads as 255.
            return (byte)data[x, y];
        }

        public void SetByte(int x, int y, byte val)
        {
            data[x, y] = val;
        }


        //--------------------------------------------------

        public bool IsEqual(int a, int b)
        {
            return a == b;
        }

        public bool IsDifferent(int a, int b)
        {
            return a != b;
        }


        //--------------------------------------------------

        public bool IsNoDataValue(int a)
        {
            // Returns false whenever the band has no nodata value, even if NoDataValue still holds
            // a number. IsValidValue is the exact negation of this test.
            return Info.HasNoDataVal && a == Info.NoDataValue;
        }

        public bool IsValidValue(int a)
        {
            return !Info.HasNoDataVal || a != Info.NoDataValue;
        }


        //--------------------------------------------------

        public double ToDouble(int a)
        {
            return a;
        }

        public float ToFloat(int a)
        {
            return a;
        }

        public int ToInt(int a)
        {
            return a;
        }

        public int ToPixelType(double a)
        {
            return Round.Int(a);
        }

        public int ClampToPixelType(double a)
        {
            // The value is clamped to PossibleMinValue..PossibleMaxValue before rounding. With a
            // range of 0..100, an input of 250.4 becomes 100.
            int val = Round.Int(MiscHelpers.Clamp(a, Info.PossibleMinValue, Info.PossibleMaxValue));
            // Keeps computed results from being read as nodata. With nodata -9999, an input of
            // -9999 survives clamping and rounding unchanged, so it is replaced by FallbackValue.
            if (Info.HasNoDataVal && val == Info.NoDataValue)
            {
                val = Info.FallbackValue;
            }
            return val;
        }
    }
}
