/*
 * Holds one byte band whose pixels live in a block cache, and offers per-pixel reads and writes in
 * each primitive type, no-data tests and double-to-byte conversion. Every pixel accessor goes
 * through the indexer of the single `data` store, which the private constructor builds once from
 * Info, the reader/writer, band info and cache manager. Writes from floating types add 0.5 before
 * the byte cast. Writes from integer types keep the low 8 bits. ClampToPixelType also keeps
 * results inside Info's range and off the no-data value.
 */
using System;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct ByteCachedBandData : IBandData<byte>, IToPixelTypeConverter<byte>
    {
        /// <summary>
        /// The struct passes itself as a type argument, so the store and its block-provider wrapper
        /// are bound to this exact type rather than to the interface.
        /// </summary>
        private readonly CachedBandDataClass<byte, ByteCachedBandData, SimpleBlockProviderWrap<byte,ByteCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        /// <summary>
        /// Works as a factory on any instance, including a default one. The receiver is not used,
        /// and the new struct is returned boxed as IBandData&lt;byte&gt;.
        /// </summary>
        public IBandData<byte> Create(DataRasterInfo<byte> rasterInfo, IBandReaderWriter<byte> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            return new ByteCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private ByteCachedBandData(DataRasterInfo<byte> rasterInfo, IBandReaderWriter<byte> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            Info = rasterInfo;
            // Info is assigned first because it is passed into the store here.
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<byte> BandDataClass => data;

        public DataRasterInfo<byte> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public byte this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        /// <summary>
        /// Rounds half up for non-negative input: 3.5 becomes 4.0 and then 4, and 3.49 becomes 3.99
        /// and then 3. Nothing clamps the value here; ClampToPixelType does that.
        /// </summary>
        public void SetDouble(int x, int y, double val) => data[x, y] = (byte)(val + 0.5);

        public float GetFloat(int x, int y) => data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = (byte)(val + 0.5f);

        public int GetInt(int x, int y) => data[x, y];

        /// <summary>
        /// In an unchecked context the cast keeps the low 8 bits, so 300 stores 44.
        /// </summary>
        public void SetInt(int x, int y, int val) => data[x, y] = (byte)val;

        public uint GetUInt(int x, int y) => data[x, y];

        public void SetUInt(int x, int y, uint val) => data[x, y] = (byte)val;

        public short GetShort(int x, int y) => data[x, y];

        /// <summary>
        /// This overload takes a short. Int arguments bind to the int overload above.
        /// </summary>
        public void SetInt(int x, int y, short val) => data[x, y] = (byte)val;

        public ushort GetUShort(int x, int y) => data[x, y];

        public void SetUShort(int x, int y, ushort val) => data[x, y] = (byte)val;

        /// <summary>
        /// The cast reinterprets the bits, so a stored 200 reads as -56.
        /// </summary>
        public sbyte GetSByte(int x, int y) => (sbyte)data[x, y];

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = (byte)val;

        public byte GetByte(int x, int y) => data[x, y];

        public void SetByte(int x, int y, byte val) => data[x, y] = val;

        public bool IsEqual(byte a, byte b) => a == b;

        public bool IsDifferent(byte a, byte b) => a != b;

        /// <summary>
        /// True only when Info declares a no-data value and `a` equals it. IsValidValue below is
        /// its exact negation.
        /// </summary>
        public bool IsNoDataValue(byte a) => Info.HasNoDataVal && (a == Info.NoDataValue);

        public bool IsValidValue(byte a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

        public double ToDouble(byte a) => a;

        public float ToFloat(byte a) => a;

        public int ToInt(byte a) => a;

        public byte ToPixelType(double a) => (byte)(a + 0.5);

        public byte ClampToPixelType(double a)
        {
            // The 0.5 is added before clamping, and the cast then truncates. With bounds 0..255,
            // an input of 254.7 gives 255.2, clamps to 255 and stores 255. An input of -3 gives
            // -2.5 and clamps to 0.
            var val = (byte)Math.Min(Info.PossibleMaxValue, Math.Max(Info.PossibleMinValue, a + 0.5));
            // A converted value that lands on the no-data value is swapped for FallbackValue, so
            // it is not later read as missing.
            if (Info.HasNoDataVal && (val == Info.NoDataValue))
                val = Info.FallbackValue;
            return val;
        }
    }
}
