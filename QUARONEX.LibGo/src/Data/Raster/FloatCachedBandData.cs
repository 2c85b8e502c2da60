/*
 * Holds one float band backed by a block cache, exposing typed pixel reads and writes, NaN-aware
 * no-data tests and double-to-float conversion. Each accessor forwards to the indexer of `data`,
 * which the private constructor builds once from Info and the given reader/writer, band info and
 * cache manager. Integer reads round. Signed targets use the Round helpers, and unsigned targets
 * add 0.5f before the cast. Integer writes convert implicitly to float and can lose precision for
 * large values.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct FloatCachedBandData : IBandData<float>, IToPixelTypeConverter<float>
    {
        /// <summary>
        /// The struct supplies itself as a type argument, tying the store and wrapper to this type.
        /// </summary>
        private readonly CachedBandDataClass<float, FloatCachedBandData, SimpleBlockProviderWrap<float, FloatCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        public IBandData<float> Create(DataRasterInfo<float> rasterInfo, IBandReaderWriter<float> bandReaderWriter, BandInfo bandInfo,
            CacheManager manager)
        {
            // The receiver is unused. The new struct comes back boxed as IBandData<float>.
            return new FloatCachedBandData(rasterInfo,bandReaderWriter,bandInfo, manager);
        }

        private FloatCachedBandData(DataRasterInfo<float> rasterInfo, IBandReaderWriter<float> bandReaderWriter, BandInfo bandInfo,
            CacheManager manager)
        {
            Info = rasterInfo;
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<float> BandDataClass => data;

        public DataRasterInfo<float> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public float this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        /// <summary>
        /// Doubles outside float range become infinity, and the rest keep about 7 significant
        /// digits.
        /// </summary>
        public void SetDouble(int x, int y, double val) => data[x, y] = (float)val;

        public float GetFloat(int x, int y) => data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = val;

        public int GetInt(int x, int y) => Round.Int(data[x, y]);

        /// <summary>
        /// Ints above 2^24 lose precision as floats: 16777217 is stored as 16777216.
        /// </summary>
        public void SetInt(int x, int y, int val) => data[x, y] = val;

        /// <summary>
        /// Half-up rounding for non-negative values: 7.5f reads as 8.
        /// </summary>
        public uint GetUInt(int x, int y) => (uint)(data[x, y] + 0.5f);

        public void SetUInt(int x, int y, uint val) => data[x, y] = val;

        public short GetShort(int x, int y) => Round.Short(data[x, y]);

        public void SetInt(int x, int y, short val) => data[x, y] = val;

        public ushort GetUShort(int x, int y) => (ushort)(data[x, y] + 0.5f);

        public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

        public sbyte GetSByte(int x, int y) => Round.SByte(data[x, y]);

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

        public byte GetByte(int x, int y) => (byte)(data[x, y] + 0.5f);

        public void SetByte(int x, int y, byte val) => data[x, y] = val;

        public bool IsEqual(float a, float b) => a == b;

        public bool IsDifferent(float a, float b) => a != b;

        /// <summary>
        /// NaN is always no-data. The separate NaN test is needed because NaN never equals
        /// anything, itself included.
        /// </summary>
        public bool IsNoDataValue(float a) => Single.IsNaN(a) || (Info.HasNoDataVal && (a == Info.NoDataValue));

        public bool IsValidValue(float a) => !Single.IsNaN(a) && (!Info.HasNoDataVal || (a != Info.NoDataValue));

        public double ToDouble(float a) => a;

        public float ToFloat(float a) => a;

        public int ToInt(float a) => Round.Int(a);

        /// <summary>
        /// Narrowing only. There is no clamp and no no-data substitution.
        /// </summary>
        public float ToPixelType(double a) => (float)a;

        public float ClampToPixelType(double a)
        {
            // The double is narrowed first, so the no-data comparison is done in float. A double
            // that differs from NoDataValue only beyond float precision is therefore still
            // replaced.
            var val = (float)a;
            // HasNoDataVal is not consulted here. Any value equal to Info.NoDataValue becomes
            // FallbackValue, and NaN passes through.
            if (val == Info.NoDataValue)
                val = Info.FallbackValue;
            return val;
        }

    }
}
