/*
 * Maps the values of one raster band onto bytes by a linear stretch whose parameters are fixed
 * once in the constructor from full band statistics. Every read, whether a pixel, a bilinear
 * sample or a value passed in directly, goes through stretchValue, which subtracts min, multiplies
 * by factor, adds offset and clamps. When the band's no-data value is in use, byte 0 is kept for
 * no-data and valid values fill 1 to 255.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Raster;

    public class ToByteStretcher : IToByteStretcher
    {
        public readonly StretchMode stretchMode;
        public readonly IBandPixels plane;
        public readonly double min;
        public readonly double factor;
        public readonly double noDataVal;
        public readonly byte offset;
        public readonly bool hasNoDataVal;
        public const double STD_DEV_FACTOR = 2.0;

        /// <summary>
        /// stdDevFactor only matters in StdDev mode, and it is overwritten with STD_DEV_FACTOR when
        /// Default mode is resolved.
        /// </summary>
        public ToByteStretcher(ProcessInfo processInfo, IBandPixels _plane, StretchMode _stretchMode, double stdDevFactor)
        {
            this.plane = _plane;
            this.stretchMode = _stretchMode;
            this.noDataVal = this.plane.Info.DoubleNoDataValue;
            this.plane.Flush();
            BandStats bandStats = this.plane.Band.ComputeStats(processInfo, GetStatsMode.Full);
            this.factor = 0.0;
            this.min = 0.0;
            double maxValue;
            // No-data is reserved only when the band defines one and its count is either unknown
            // or positive; valid values then get 254 steps starting at byte 1.
            if (this.plane.Info.HasNoDataVal && (!bandStats.noDataValCntIsAccurate || bandStats.noDataValCnt > 0L))
            {
                maxValue = 254.0;
                this.offset = 1;
                this.hasNoDataVal = true;
            }
            else
            {
                maxValue = 255.0;
                this.offset = 0;
                this.hasNoDataVal = false;
            }
            if (this.stretchMode == StretchMode.Default)
            {
                stdDevFactor = STD_DEV_FACTOR;
                // Default picks MinMax when the band is flat or its range is narrower than the
                // four-deviation window: min 0, max 30 and σ 10 give 30 < 40, so MinMax; otherwise
                // StdDev.
                if (bandStats.stdDev == 0.0 || (bandStats.max - bandStats.min) < (2.0 * stdDevFactor * bandStats.stdDev))
                {
                    this.stretchMode = StretchMode.MinMax;
                }
                else
                {
                    this.stretchMode = StretchMode.StdDev;
                }
            }
            if (this.stretchMode == StretchMode.MinMax)
            {
                this.min = bandStats.min;
                // Zero deviation means a constant band, so min drops to 0: a constant 50 gives
                // factor 255/50 = 5.1 and maps to 255, while a constant 0 still divides by zero
                // and reaches the fallback below.
                if (bandStats.stdDev == 0.0)
                {
                    this.min = 0.0;
                }
                this.factor = maxValue / (bandStats.max - this.min);
            }
            else if (this.stretchMode == StretchMode.StdDev)
            {
                // Example: mean 100, σ 10 and factor 2 give min 80 and factor 255/40 = 6.375, so
                // 80 to 120 covers the byte range.
                this.min = bandStats.mean - (stdDevFactor * bandStats.stdDev);
                this.factor = maxValue / ((2.0 * stdDevFactor) * bandStats.stdDev);
            }
            // A zero factor, which None mode leaves unset, or an infinite one becomes
            // maxValue/255, that is 1.0 or 254/255.
            if ((this.factor == 0.0) || double.IsPositiveInfinity(this.factor))
            {
                this.factor = maxValue / 255.0;
            }
        }

        public byte this[int x, int y]
        {
            get
            {
                return this.stretchValue(this.plane.GetDouble(x, y));
            }
        }

        public byte getBilinearB(double x, double y)
        {
            return this.stretchValue(this.plane.GetBilinear(x, y));
        }

        /// <summary>
        /// Returns the stretched byte widened to double, not the raw interpolated value.
        /// </summary>
        public double getBilinear(double x, double y)
        {
            return this.getBilinearB(x, y);
        }

        /// <summary>
        /// Example: val 90, min 80, factor 6.375 and offset 0 give (int)63.75 = 63; results below
        /// offset clamp to offset and results above 255 clamp to 255.
        /// </summary>
        public byte stretchValue(double val)
        {
            byte offset;
            if (val == this.noDataVal)
            {
                return 0;
            }
            int stretched = this.offset + ((int)((val - this.min) * this.factor));
            if (stretched > 0xff)
            {
                offset = 0xff;
            }
            else if (stretched < this.offset)
            {
                offset = this.offset;
            }
            else
            {
                offset = (byte)stretched;
            }
            return offset;
        }

        /// <summary>
        /// True for byte input with no reserved no-data, factor exactly 1 and min 0, where
        /// stretchValue returns each byte unchanged apart from one equal to the band's no-data
        /// value.
        /// </summary>
        public bool isIdentical
        {
            get
            {
                return (this.plane.Info.PixelType == RasterPixelType.PT_UCHAR) && (!this.hasNoDataVal && ((this.factor == 1.0) && (this.offset == this.min)));
            }
        }

        public enum StretchMode
        {
            None,
            MinMax,
            StdDev,
            Default
        }
    }
}
