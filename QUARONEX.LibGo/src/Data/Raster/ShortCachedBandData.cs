/*
 * Holds one short band backed by a block cache, exposing typed pixel accessors, no-data tests and
 * rounding conversion from double. Each accessor goes through the indexer of `data`, which the
 * private constructor builds once from Info and the given reader/writer, band info and cache
 * manager. Float and double writes round through Round.Short. Wider integer writes, and reads into
 * unsigned or narrower types, cast and keep the low bits.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct ShortCachedBandData : IBandData<short>, IToPixelTypeConverter<short>
    {
        /// <summary>
        /// The struct passes itself as a type argument, tying the store to this type.
        /// </summary>
        private readonly CachedBandDataClass<short, ShortCachedBandData, SimpleBlockProviderWrap<short,ShortCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        public IBandData<short> Create(DataRasterInfo<short> rasterInfo, IBandReaderWriter<short> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            // The receiver is ignored. The fresh struct is returned boxed as IBandData<short>.
            return new ShortCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private ShortCachedBandData(DataRasterInfo<short> rasterInfo, IBandReaderWriter<short> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            Info = rasterInfo;
            // Info must be assigned before it is handed to the store here.
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<short> BandDataClass => data;

        public DataRasterInfo<short> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public short this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        public void SetDouble(int x, int y, double val) => data[x, y] = Round.Short(val);

        public float GetFloat(int x, int y) => data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = Round.Short(val);

        public int GetInt(int x, int y) => data[x, y];

        /// <summary>
        /// Keeps the low 16 bits in an unchecked context, so 70000 stores 4464.
        /// </summary>
        public void SetInt(int x, int y, int val) => data[x, y] = (short)val;

        /// <summary>
        /// The sign is extended, so -1 reads as 4294967295.
        /// </summary>
        public uint GetUInt(int x, int y) => (uint)data[x, y];

        public void SetUInt(int x, int y, uint val) => data[x, y] = (short)val;

        public short GetShort(int x, int y) => data[x, y];

        public void SetInt(int x, int y, short val) => data[x, y] = val;

        public ushort GetUShort(int x, int y) => (ushort)data[x, y];

        /// <summary>
        /// Ushort values above 32767 wrap: 40000 stores -25536.
        /// </summary>
        public void SetUShort(int x, int y, ushort val) => data[x, y] = (short)val;

        /// <summary>
        /// Keeps the low 8 bits, so a stored 300 reads as 44.
        /// </summary>
        public sbyte GetSByte(int x, int y) => (sbyte)data[x, y];

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

        public byte GetByte(int x, int y) => (byte)data[x, y];

        /// <summary>
        /// Byte widens to short exactly, so no conversion step is needed.
        /// </summary>
        public void SetByte(int x, int y, byte val) => data[x, y] = val;

        public bool IsEqual(short a, short b) => a == b;

        public bool IsDifferent(short a, short b) => a != b;

        /// <summary>
        /// True only when Info declares a no-data value and `a` equals it. IsValidValue is its
        /// negation.
        /// </summary>
        public bool IsNoDataValue(short a) => Info.HasNoDataVal && (a == Info.NoDataValue);

        public bool IsValidValue(short a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

        public double ToDouble(short a) => a;

        public float ToFloat(short a) => a;

        public int ToInt(short a) => a;

        public short ToPixelType(double a) => Round.Short(a);

        public short ClampToPixelType(double a)
        {
            // Clamping happens before rounding. With bounds -100..100, an input of -250.7 clamps
            // to -100 and stores -100.
            var val = Round.Short(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
            // A result equal to the no-data value is replaced by FallbackValue.
            if (Info.HasNoDataVal && (val == Info.NoDataValue))
                val = Info.FallbackValue;
            return val;
        }

    }
}
