/*
 * Holds one sbyte band backed by a block cache, with typed pixel accessors, no-data tests and
 * conversion from double. Every accessor forwards to the indexer of `data`, which the private
 * constructor builds once. Float and double writes round through Round.SByte. Integer writes cast
 * to sbyte and keep the low 8 bits. Unsigned reads of negative pixels wrap.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct SByteCachedBandData : IBandData<sbyte>, IToPixelTypeConverter<sbyte>
    {
        /// <summary>
        /// The struct supplies itself as a type argument, specialising the store for this type.
        /// </summary>
        private readonly CachedBandDataClass<sbyte, SByteCachedBandData, SimpleBlockProviderWrap<sbyte,SByteCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        public IBandData<sbyte> Create(DataRasterInfo<sbyte> rasterInfo, IBandReaderWriter<sbyte> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            // The receiver is not used. The new struct is boxed as IBandData<sbyte>.
            return new SByteCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private SByteCachedBandData(DataRasterInfo<sbyte> rasterInfo, IBandReaderWriter<sbyte> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            Info = rasterInfo;
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<sbyte> BandDataClass => data;

        public DataRasterInfo<sbyte> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public sbyte this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        public void SetDouble(int x, int y, double val) => data[x, y] = Round.SByte(val);

        public float GetFloat(int x, int y) => data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = Round.SByte(val);

        public int GetInt(int x, int y) => data[x, y];

        /// <summary>
        /// Keeps the low 8 bits in an unchecked context, so 200 stores -56.
        /// </summary>
        public void SetInt(int x, int y, int val) => data[x, y] = (sbyte)val;

        /// <summary>
        /// The sign is extended before reinterpretation, so -1 reads as 4294967295.
        /// </summary>
        public uint GetUInt(int x, int y) => (uint)data[x, y];

        public void SetUInt(int x, int y, uint val) => data[x, y] = (sbyte)val;

        public short GetShort(int x, int y) => data[x, y];

        public void SetInt(int x, int y, short val) => data[x, y] = (sbyte)val;

        /// <summary>
        /// -1 reads as 65535.
        /// </summary>
        public ushort GetUShort(int x, int y) => (ushort)data[x, y];

        public void SetUShort(int x, int y, ushort val) => data[x, y] = (sbyte)val;

        public sbyte GetSByte(int x, int y) => data[x, y];

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

        /// <summary>
        /// -1 reads as 255.
        /// </summary>
        public byte GetByte(int x, int y) => (byte)data[x, y];

        /// <summary>
        /// Byte values above 127 wrap: 200 stores -56.
        /// </summary>
        public void SetByte(int x, int y, byte val) => data[x, y] = (sbyte)val;

        public bool IsEqual(sbyte a, sbyte b) => a == b;

        public bool IsDifferent(sbyte a, sbyte b) => a != b;

        /// <summary>
        /// True only when Info declares a no-data value and `a` equals it. IsValidValue is its
        /// negation.
        /// </summary>
        public bool IsNoDataValue(sbyte a) => Info.HasNoDataVal && (a == Info.NoDataValue);

        public bool IsValidValue(sbyte a) => !Info.HasNoDataVal || (a != Info.NoDataValue);

        public double ToDouble(sbyte a) => a;

        public float ToFloat(sbyte a) => a;

        public int ToInt(sbyte a) => a;

        public sbyte ToPixelType(double a) => Round.SByte(a);

        public sbyte ClampToPixelType(double a)
        {
            // Clamps to Info's bounds before rounding. With bounds -128..127, an input of 300.2
            // clamps to 127 and stores 127.
            var val = Round.SByte(a.Clamp(Info.PossibleMinValue, Info.PossibleMaxValue));
            // A clamped result equal to the no-data value becomes FallbackValue.
            if (Info.HasNoDataVal && (val == Info.NoDataValue))
                val = Info.FallbackValue;
            return val;
        }

    }
}
