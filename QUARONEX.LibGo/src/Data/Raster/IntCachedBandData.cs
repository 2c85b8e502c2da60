/*
 * Holds one int band backed by a block cache, offering typed pixel accessors, no-data tests and
 * rounding conversion from double. All accessors forward to the indexer of `data`, which the
 * private constructor builds once. Float and double writes go through Round.Int. Writes from uint
 * convert with an unchecked cast. Reads into narrower types cast and keep the low bits, so they
 * can wrap.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct IntCachedBandData : IBandData<int>, IToPixelTypeConverter<int>
    {
        /// <summary>
        /// The struct passes itself as a type argument, so the cached store is specialised per
        /// pixel type.
        /// </summary>
        private readonly CachedBandDataClass<int, IntCachedBandData, SimpleBlockProviderWrap<int,IntCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        public IBandData<int> Create(DataRasterInfo<int> rasterInfo, IBandReaderWriter<int> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            // The receiver is not used. This returns a new struct boxed as IBandData<int>.
            return new IntCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private IntCachedBandData(DataRasterInfo<int> rasterInfo, IBandReaderWriter<int> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            Info = rasterInfo;
            // Info is set first because the store is built from it.
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<int> BandDataClass => data;
        public DataRasterInfo<int> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public int this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        public void SetDouble(int x, int y, double val) => data[x, y] = Round.Int(val);

        public float GetFloat(int x, int y) => data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = Round.Int(val);

        public int GetInt(int x, int y) => data[x, y];

        public void SetInt(int x, int y, int val) => data[x, y] = val;

        /// <summary>
        /// The cast reinterprets the bits, so -1 reads as 4294967295.
        /// </summary>
        public uint GetUInt(int x, int y) => (uint)data[x, y];

        /// <summary>
        /// In an unchecked context, 3000000000 stores as -1294967296.
        /// </summary>
        public void SetUInt(int x, int y, uint val) => data[x, y] = (int)val;

        /// <summary>
        /// Keeps the low 16 bits, so 70000 reads as 4464.
        /// </summary>
        public short GetShort(int x, int y) => (short)data[x, y];

        public void SetInt(int x, int y, short val) => data[x, y] = val;

        public ushort GetUShort(int x, int y) => (ushort)data[x, y];

        public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

        public sbyte GetSByte(int x, int y) => (sbyte)data[x, y];

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

        public byte GetByte(int x, int y) => (byte)data[x, y];

        public void SetByte(int x, int y, byte val) => data[x, y] = val;
        public bool IsEqual(int a, int b) => a == b;

        public bool IsDifferent(int a, int b) => a != b;

        /// <summary>
        /// True only when Info declares a no-data value and `a` equals it. IsValidValue is its
        /// negation.
        /// </summary>
        public bool IsNoDataValue(int a) => Info.HasNoDataVal && (a == Info.NoDataValue);

        public bool IsValidValue(int a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

        public double ToDouble(int a) => a;

        public float ToFloat(int a) => a;

        public int ToInt(int a) => a;

        public int ToPixelType(double a) => Round.Int(a);

        public int ClampToPixelType(double a)
        {
            // Clamping happens before rounding, so Round.Int always gets an in-range input. With
            // bounds 0..100, an input of 250.4 clamps to 100 and stores 100.
            var val = Round.Int(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
            // A result equal to the no-data value becomes FallbackValue, so it is not read as
            // missing.
            if (Info.HasNoDataVal && (val == Info.NoDataValue))
                val = Info.FallbackValue;
            return val;
        }

    }
}
