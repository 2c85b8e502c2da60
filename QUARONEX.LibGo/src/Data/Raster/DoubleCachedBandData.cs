/*
 * Holds one double band backed by a block cache, with typed pixel accessors, NaN-aware no-data
 * tests and pass-through conversion to the pixel type. All reads and writes go through the indexer
 * of `data`, which the private constructor builds once. Reads into narrower integers round in one
 * of two ways. Signed targets use the Round helpers. Unsigned targets add 0.5 and cast. Writes
 * from the shown integer and float types widen to double exactly.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster
{
    public readonly struct DoubleCachedBandData : IBandData<double>, IToPixelTypeConverter<double>
    {
        /// <summary>
        /// The struct names itself as a type argument, so the cached store is specialised for this
        /// type.
        /// </summary>
        private readonly CachedBandDataClass<double, DoubleCachedBandData, SimpleBlockProviderWrap<double,DoubleCachedBandData>> data;

        public BandDataMode BandDataMode => BandDataMode.Cached;

        /// <summary>
        /// The receiver is ignored. The result is a fresh struct, boxed as IBandData&lt;double&gt;.
        /// </summary>
        public IBandData<double> Create(DataRasterInfo<double> rasterInfo, IBandReaderWriter<double> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            return new DoubleCachedBandData(rasterInfo, bandReaderWriter, bandInfo, manager);
        }

        private DoubleCachedBandData(DataRasterInfo<double> rasterInfo, IBandReaderWriter<double> bandReaderWriter,
            BandInfo bandInfo, CacheManager manager)
        {
            Info = rasterInfo;
            // The store receives the already-assigned Info.
            data = new(Info, bandReaderWriter, bandInfo, manager);
        }

        public IBandDataClass<double> BandDataClass => data;

        public DataRasterInfo<double> Info { get; }
        public int BlockCountX => data.BlockCountX;
        public int BlockCountY => data.BlockCountY;
        public int BlockSizeX => data.BlockSizeX;
        public int BlockSizeY => data.BlockSizeY;

        public double this[int x, int y]
        {
            get => data[x, y];
            set => data[x, y] = value;
        }

        public double GetDouble(int x, int y) => data[x, y];

        public void SetDouble(int x, int y, double val) => data[x, y] = val;

        /// <summary>
        /// Narrowing to float keeps about 7 significant digits, and values beyond float range
        /// become infinity.
        /// </summary>
        public float GetFloat(int x, int y) => (float)data[x, y];

        public void SetFloat(int x, int y, float val) => data[x, y] = val;

        public int GetInt(int x, int y) => Round.Int(data[x, y]);

        public void SetInt(int x, int y, int val) => data[x, y] = val;

        /// <summary>
        /// Adds 0.5 and then truncates: 2.5 gives 3.0 and then 3, and 2.4 gives 2.9 and then 2.
        /// Inputs above -0.5 and below 0 read as 0.
        /// </summary>
        public uint GetUInt(int x, int y) => (uint)(data[x, y] + 0.5);

        public void SetUInt(int x, int y, uint val) => data[x, y] = val;

        public short GetShort(int x, int y) => Round.Short(data[x, y]);

        public void SetInt(int x, int y, short val) => data[x, y] = val;

        public ushort GetUShort(int x, int y) => (ushort)(data[x, y] + 0.5);

        public void SetUShort(int x, int y, ushort val) => data[x, y] = val;

        public sbyte GetSByte(int x, int y) => Round.SByte(data[x, y]);

        public void SetSByte(int x, int y, sbyte val) => data[x, y] = val;

        public byte GetByte(int x, int y) => (byte)(data[x, y] + 0.5);

        public void SetByte(int x, int y, byte val) => data[x, y] = val;

        public bool IsEqual(double a, double b) => a == b;

        public bool IsDifferent(double a, double b) => a != b;

        /// <summary>
        /// NaN always counts as no-data, whether or not Info declares a value. The NaN test is
        /// needed because NaN == NaN is false, so the equality test alone would miss it.
        /// </summary>
        public bool IsNoDataValue(double a) => Double.IsNaN(a) || (Info.HasNoDataVal && (a == Info.NoDataValue));

        /// <summary>
        /// The exact negation of IsNoDataValue.
        /// </summary>
        public bool IsValidValue(double a) => !Double.IsNaN(a) && (!Info.HasNoDataVal || (a != Info.NoDataValue));

        public double ToDouble(double a) => a;

        public float ToFloat(double a) => (float)a;

        public int ToInt(double a) => Round.Int(a);

        /// <summary>
        /// Double input already is the pixel type, so no rounding or clamping happens.
        /// </summary>
        public double ToPixelType(double a) => a;

        public double ClampToPixelType(double a)
        {
            // No range clamping happens here. Unlike IsNoDataValue, this test does not check
            // HasNoDataVal, so any input equal to Info.NoDataValue becomes FallbackValue. A NaN
            // input is returned unchanged because it never compares equal.
            if (a == Info.NoDataValue)
                a = Info.FallbackValue;
            return a;
        }

    }
}
