/*
 * Describes a band's data state and a typed raster's no-data handling. BandInfo records whether a
 * band belongs to a new raster and whether it holds any data, along with its band and block stats.
 * DataRasterInfo adds the no-data and fallback values in the pixel type and the possible value
 * range, all derived from the pixel type and the nullable no-data value, and derives them again
 * whenever that value changes.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster
{
    public sealed class BandInfo
    {
        public readonly bool IsNewRaster, HasData;
        public readonly BandStats BandStats;
        public readonly BandBlockStats BlockStats;
        public BandInfo(RasterInformation info, bool isExistingRaster, BandStats bandStats, BandBlockStats blockStats)
        {
            // HasData begins as the opposite of IsNewRaster but can then turn false on its own: a
            // 100 x 50 existing raster whose accurate no-data count is 5000 has no data while
            // still not counting as new.
            this.IsNewRaster = !isExistingRaster;
            this.HasData = isExistingRaster;
            // is especially relevant when isExistingRaster=true, but we have empty external data
            // resulting in all pixels being no data -> caused index exception in all sorts of situations
            if (this.HasData && bandStats != null && bandStats.noDataValCntIsAccurate && bandStats.noDataValCnt == info.Width * info.Height) HasData = false;

            this.BandStats = bandStats;
            this.BlockStats = blockStats;

        }
    }
    public sealed class DataRasterInfo<TPixelType> : RasterInformation
        where TPixelType : unmanaged, System.IConvertible, System.IComparable<TPixelType>
    {
        public TPixelType NoDataValue { get; private set; }
        public TPixelType FallbackValue { get; private set; }


        private double possibleMinValue, possibleMaxValue;
        public double PossibleMinValue { get { return possibleMinValue; } }
        public double PossibleMaxValue { get { return possibleMaxValue; } }

        public bool KeepBlockStats;
        public bool KeepBlockHist;

        public DataRasterInfo(RasterInformation other) : base(other)
        {
            NoDataValue = NumericConverter<TPixelType>.GetNoDataValue(this.NullableNoDataValue);
            RasterHelpers.GetPossibleMinMax(this.PixelType, this.NullableNoDataValue, out possibleMinValue, out possibleMaxValue, out double fallbackVal);
            FallbackValue = NumericConverter<TPixelType>.Converter.FromDouble(fallbackVal);
        }

        /// <summary>
        /// Recomputes the derived values only when the base reports a change, and passes that
        /// result on.
        /// </summary>
        public override bool SetNoDataVal(double? newNoDataVal)
        {
            bool change = base.SetNoDataVal(newNoDataVal);
            if (change)
            {
                NoDataValue = NumericConverter<TPixelType>.GetNoDataValue(this.NullableNoDataValue);                
                RasterHelpers.GetPossibleMinMax(this.PixelType, this.NullableNoDataValue, out possibleMinValue, out possibleMaxValue, out double fallbackVal);
                FallbackValue = NumericConverter<TPixelType>.Converter.FromDouble(fallbackVal);
            }
            return change;
        }    
    }
}
