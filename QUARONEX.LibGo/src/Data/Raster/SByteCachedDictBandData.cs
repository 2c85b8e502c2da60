/*
 * Keeps a band of sbyte pixels in a block cache organised by dictionary and reads and writes
 * single pixels through its indexer. The typed Get methods widen or reinterpret the stored sbyte.
 * The typed Set methods narrow incoming values with plain casts, except floating-point input,
 * which goes through Round.SByte. Nodata checks and ClampToPixelType use the nodata value,
 * fallback value and range held in Info.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.IO;
using QUARONEX.LibGo.IO.Serialization;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// sbyte, cached in unordered dictionary
    /// </summary>
    public readonly struct SByteCachedDictBandData : IBandData<sbyte>, IToPixelTypeConverter<sbyte>
    {
        /// <summary>
        /// Shared pixel store. Writes through this field from a readonly struct compile only
        /// because it is a reference type, so copies of this struct see the same data.
        /// </summary>
        private readonly CachedBandDataClass<sbyte, SByteCachedDictBandData, DictBlockProviderWrap<sbyte, SByteCachedDictBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.CachedDict;

        /// <summary>
        /// Because the constructor is private, instances are created here, typically from a default
        /// value of the struct.
        /// </summary>
        public IBandData<sbyte> Create(DataRasterInfo<sbyte> rasterInfo, IBandReaderWriter<sbyte> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            return new SByteCachedDictBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private SByteCachedDictBandData(DataRasterInfo<sbyte> rasterInfo, IBandReaderWriter<sbyte> bandReaderWriter, Datasets.BandInfo bandInfo, CacheManager manager)
        {
            // Info is set first because the next line passes it to the cache constructor.
            Info = rasterInfo;
            data = new CachedBandDataClass<sbyte, SByteCachedDictBandData, DictBlockProviderWrap<sbyte, SByteCachedDictBandData>>(Info, bandReaderWriter, bandInfo, manager);
        }


        //--------------------------------------------------

        public DataRasterInfo<sbyte> Info { get; }

        public IBandDataClass<sbyte> BandDataClass => data;

        public int BlockCountX => data.BlockCountX;

        public int BlockCountY => data.BlockCountY;

        public int BlockSizeX => data.BlockSizeX;

        public int BlockSizeY => data.BlockSizeY;


        //--------------------------------------------------

        public sbyte this[int x, int y] { get => data[x, y]; set => data[x, y] = value; }

        public double GetDouble(int x, int y)
        {
            return data[x, y];
        }

        public void SetDouble(int x, int y, double val)
        {
            // Floating-point input is rounded by Round.SByte instead of being truncated by a cast.
            data[x, y] = Round.SByte(val);
        }

        public float GetFloat(int x, int y)
        {
            return data[x, y];
        }

        public void SetFloat(int x, int y, float val)
        {
            data[x, y] = Round.SByte(val);
        }

        public int GetInt(int x, int y)
        {
            return data[x, y];
        }

        public void SetInt(int x, int y, int val)
        {
            // The cast keeps only the low 8 bits: 200 is stored as -56, and 256 as 0.
            data[x, y] = (sbyte)val;
        }

        public uint GetUInt(int x, int y)
        {
            // Sign extension makes a stored -1 read as 4294967295.
            return (uint)data[x, y];
        }

        public void SetUInt(int x, int y, uint val)
        {
            data[x, y] = (sbyte)val;
        }

        public short GetShort(int x, int y)
        {
            return data[x, y];
        }

        public void SetInt(int x, int y, short val)
        {
            data[x, y] = (sbyte)val;
        }

        public ushort GetUShort(int x, int y)
        {
            // A stored -1 reads as 65535.
            return (ushort)data[x, y];
        }

        public void SetUShort(int x, int y, ushort val)
        {
            data[x, y] = (sbyte)val;
        }

        public sbyte GetSByte(int x, int y)
        {
            return data[x, y];
        }

        public void SetSByte(int x, int y, sbyte val)
        {
            data[x, y] = val;
        }

        public byte GetByte(int x, int y)
        {
            // Reinterprets the bits: a stored -1 reads as 255.
            return (byte)data[x, y];
        }

        public void SetByte(int x, int y, byte val)
        {
            // Bytes above 127 wrap, so 200 is stored as -56.
            data[x, y] = (sbyte)val;
        }


        //--------------------------------------------------

        public bool IsEqual(sbyte a, sbyte b)
        {
            return a == b;
        }

        public bool IsDifferent(sbyte a, sbyte b)
        {
            return a != b;
        }


        //--------------------------------------------------

        public bool IsNoDataValue(sbyte a)
        {
            // Returns false for every value when HasNoDataVal is false. IsValidValue returns the
            // exact opposite.
            return Info.HasNoDataVal && a == Info.NoDataValue;
        }

        public bool IsValidValue(sbyte a)
        {
            return !Info.HasNoDataVal || a != Info.NoDataValue;
        }


        //--------------------------------------------------

        public double ToDouble(sbyte a)
        {
            return a;
        }

        public float ToFloat(sbyte a)
        {
            return a;
        }

        public int ToInt(sbyte a)
        {
            return a;
        }

        public sbyte ToPixelType(double a)
        {
            return Round.SByte(a);
        }

        public sbyte ClampToPixelType(double a)
        {
            // Clamps to PossibleMinValue..PossibleMaxValue, then rounds. With a range of
            // -128..127, an input of 500 ends as 127.
            sbyte val = Round.SByte(MiscHelpers.Clamp(a, Info.PossibleMinValue, Info.PossibleMaxValue));
            // Stops a computed pixel from equalling nodata. If nodata is -128 and the clamped
            // result is -128, FallbackValue is stored instead.
            if (Info.HasNoDataVal && val == Info.NoDataValue)
            {
                val = Info.FallbackValue;
            }
            return val;
        }
    }
}
