/*
 * Holds one long band backed by a block cache, giving typed pixel accessors, no-data tests and
 * conversion from double. Each accessor goes through the indexer of `data`, which the private
 * constructor builds once from Info, the reader/writer, band info and cache manager. Reads into
 * narrower integer types cast and keep only the low bits. Reads into float and double convert
 * implicitly and lose precision for large magnitudes.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    /// <summary>
    /// Cached view of one long band. Float inputs go through Round.Int, so values set from
    /// float are limited to the int range.
    /// </summary>
    public readonly struct LongCachedBandData : IBandData<long>, IToPixelTypeConverter<long>
    {
        /// <summary>
        /// The struct names itself as a type argument, binding the store and wrapper to this type.
        /// </summary>
        private readonly CachedBandDataClass<long, LongCachedBandData, SimpleBlockProviderWrap<long,LongCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        public IBandData<long> Create(DataRasterInfo<long> rasterInfo, IBandReaderWriter<long> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            // The receiver is ignored. The fresh struct is returned boxed as IBandData<long>.
            return new LongCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private LongCachedBandData(DataRasterInfo<long> rasterInfo, IBandReaderWriter<long> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            Info = rasterInfo;
            // The store is created from the Info assigned just above.
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<long> BandDataClass => data;

        public DataRasterInfo<long> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public long this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        /// <summary>
        /// Doubles round through Round.Long, so they keep the full long range.
        /// </summary>
        public void SetDouble(int x, int y, double val) => data[x, y] = Round.Long(val);

        /// <summary>
        /// Longs above 2^24 in magnitude lose precision when converted to float.
        /// </summary>
        public float GetFloat(int x, int y) => data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = Round.Int(val);

        /// <summary>
        /// Keeps the low 32 bits, so 4294967297 reads as 1.
        /// </summary>
        public int GetInt(int x, int y) => (int)data[x, y];

        public void SetInt(int x, int y, int val) => data[x, y] = val;

        /// <summary>
        /// Negative values wrap, so -1 reads as 4294967295.
        /// </summary>
        public uint GetUInt(int x, int y) => (uint)data[x, y];

        public void SetUInt(int x, int y, uint val) => data[x, y] = val;

        public short GetShort(int x, int y) => (short)data[x, y];

        public void SetInt(int x, int y, short val) => data[x, y] = val;

        public ushort GetUShort(int x, int y) => (ushort)data[x, y];

        public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

        public sbyte GetSByte(int x, int y) => (sbyte)data[x, y];

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

        public byte GetByte(int x, int y) => (byte)data[x, y];

        public void SetByte(int x, int y, byte val) => data[x, y] = val;

        public bool IsEqual(long a, long b) => a == b;

        public bool IsDifferent(long a, long b) => a != b;

        public bool IsNoDataValue(long a) => Info.HasNoDataVal && (a == Info.NoDataValue);

        public bool IsValidValue(long a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

        /// <summary>
        /// Conversion is exact only up to 2^53 in magnitude.
        /// </summary>
        public double ToDouble(long a) => a;

        public float ToFloat(long a) => a;

        /// <summary>
        /// Truncates to the low 32 bits, as GetInt does.
        /// </summary>
        public int ToInt(long a) => (int)a;

        /// <summary>
        /// Rounds through Round.Int, so the result lies within the int range before widening to
        /// long. ClampToPixelType uses Round.Long instead.
        /// </summary>
        public long ToPixelType(double a) => Round.Int(a);

        /// <summary>
        /// The clamp bounds come from Info, and rounding keeps the full long range.
        /// </summary>
        public long ClampToPixelType(double a)
        {
            // With bounds -10..10, an input of 12.6 clamps to 10, and Round.Long returns 10.
            long val = Round.Long(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
            // A value that lands on the no-data value is replaced with FallbackValue.
            if (Info.HasNoDataVal && (val == Info.NoDataValue))
                val = Info.FallbackValue;
            return val;
        }

    }
}
