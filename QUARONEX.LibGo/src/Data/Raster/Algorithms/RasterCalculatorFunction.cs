/*
 * Supplies the base for per-pixel raster calculator expressions: a subclass implements Compute,
 * reads pixels through the shared input and writes results into the output buffer, while
 * CurrentIndex gives the pixel being computed. The class adds helper functions grouped by Category
 * attributes: filter factories, statistics over square windows, slope, aspect and surface normal
 * from a 3x3 gradient, clamping to the output pixel type, and RGB/HSV conversion. Filters are
 * built once by the static factories and applied through Filtered or FilteredAt, which call
 * Filter.GetFilteredValue. For separable kernels a Filter keeps per-input column sums, so moving
 * one pixel right in the same row computes just one new column. NaN is treated as no data
 * throughout, and Dispose also disposes the input.
 */
using System;
using System.ComponentModel;
using System.Linq;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public abstract class RasterCalculatorFunction : RasterMathEx, IDisposable
    {
        /// <summary>
        /// Input pixels shared by Compute and by helpers that take no explicit input; Dispose
        /// disposes it, so the calculator owns it.
        /// </summary>
        public readonly RasterCalculatorInputsPixels input;
        /// <summary>
        /// Caller-supplied result buffer; the output property setter copies into it rather than
        /// replacing it, so the caller's reference stays valid.
        /// </summary>
        public readonly double[] _output;
        /// <summary>
        /// Value range of the output pixel type, found once in the constructor and used only by
        /// ClampToPixelType.
        /// </summary>
        private readonly double possibleMin, possibleMax;
        /// <summary>
        /// Taken from the input at construction; each Output Info property reads it again on every
        /// access instead of caching a value.
        /// </summary>
        public readonly PixelIndex CurrentIndex;

        /// <summary>
        /// Implemented by each concrete calculator; the helpers below read the pixel position from
        /// CurrentIndex while it runs.
        /// </summary>
        public abstract void Compute();

        /// <summary>
        /// The size is converted with Round.Int, the kernel is created with its sum normalised, and
        /// the Filter is flagged to normalise again after any edit through its indexer.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateBoxFilter(double size)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            return new Filter(
                FilterKernel.Create(DataFilter.FilterType.Box, s, 4, 0, -1, p_normalizeSum: true), true);
        }
        /// <summary>
        /// Same construction as CreateBoxFilter, only with the circle kernel type.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateCircleFilter(double size)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            return new Filter(
                FilterKernel.Create(DataFilter.FilterType.Circle, s, 4, 0, -1, p_normalizeSum: true), true);
        }
        /// <summary>
        /// Passes -1 as sigma, where the two-argument overload passes the caller's value.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateGaussianFilter(double size)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            return new Filter(
                FilterKernel.Create(DataFilter.FilterType.Gaussian, s, 4, 0, -1, p_normalizeSum: true), true);
        }
        /// <summary>
        /// The caller's sigma replaces the -1 used by the one-argument overload; the rest matches
        /// it.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateGaussianFilter(double size, double sigma)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            return new Filter(
                FilterKernel.Create(DataFilter.FilterType.Gaussian, s, 4, 0, sigma, true), true);
        }
        /// <summary>
        /// Uses the plain inverse-distance type with the same fixed arguments as the box filter.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateInverseDistanceFilter(double size)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            return new Filter(
                FilterKernel.Create(DataFilter.FilterType.InverseDist, s, 4, 0, -1, true), true);
        }
        /// <summary>
        /// Switches to the custom inverse-distance type and passes the exponent where the other
        /// factories pass 4.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateInverseDistanceFilter(double size, double exponent)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            return new Filter(
                FilterKernel.Create(DataFilter.FilterType.InvDistCustom, s, exponent, 0, -1, true), true);
        }
        /// <summary>
        /// The fixed edge and Laplacian kernels below are wrapped with normalize false, so edits
        /// through the indexer keep their weights exactly as set.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreatePrewitt3X()
        {
            return new Filter(
                FilterKernel.CreatePrewitt3X(), false);
        }
        [Category("Filtering")]
        public static Filter CreatePrewitt3Y()
        {
            return new Filter(
                FilterKernel.CreatePrewitt3Y(), false);
        }
        [Category("Filtering")]
        public static Filter CreateSobel3X()
        {
            return new Filter(
                FilterKernel.CreateSobel3X(), false);
        }
        [Category("Filtering")]
        public static Filter CreateSobel3Y()
        {
            return new Filter(
                FilterKernel.CreateSobel3Y(), false);
        }
        [Category("Filtering")]
        public static Filter CreateRobertsCross2X()
        {
            return new Filter(
                FilterKernel.CreateRobertsCross2X(), false);
        }
        [Category("Filtering")]
        public static Filter CreateRobertsCross2Y()
        {
            return new Filter(
                FilterKernel.CreateRobertsCross2Y(), false);
        }
        [Category("Filtering")]
        public static Filter CreateLaplacian3()
        {
            return new Filter(
                FilterKernel.CreateLaplacian3(), false);
        }
        [Category("Filtering")]
        public static Filter CreateLaplacian3Diag()
        {
            return new Filter(
                FilterKernel.CreateLaplacian3Diag(), false);
        }
        [Category("Filtering")]
        public static Filter CreateLaplacian3Iso()
        {
            return new Filter(
                FilterKernel.CreateLaplacian3Iso(), false);
        }
        /// <summary>
        /// Builds a width by height kernel with every weight equal to val. The kernel's extent is
        /// centred on the pixel: for width 3, startX is 1 and endX is 1, giving offsets -1..1. For
        /// width 4, startX is 2 and endX is 1, giving -2..1, so even sizes reach one pixel further
        /// left or up and the kernel is not symmetrical.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateFilter(double width, double height, double val)
        {
            int sizeX = QUARONEX.LibGo.Helpers.Round.Int(width);
            int sizeY = QUARONEX.LibGo.Helpers.Round.Int(height);

            var kernel = new double[sizeX * sizeY];
            // A new double array is already all zeros, so filling is only needed for a nonzero
            // val.
            if (val != 0)
            {
                for (int i = 0; i < kernel.Length; i++)
                {
                    kernel[i] = val;
                }
            }

            var startX = sizeX / 2;
            var startY = sizeY / 2;

            var endX = sizeX - 1 - startX;
            var endY = sizeY - 1 - startY;

            // Symmetrical only when both axes have odd sizes, because then the start and end
            // offsets are equal.
            var symmetrical = startX == endX && startY == endY;

            return new Filter(new FilterKernel(true, symmetrical, 0,
                new IndexExtent(-startX, -startY, endX, endY),
                kernel, true), false);
        }
        /// <summary>
        /// An empty or null kernel gives an all-zero kernel that can be filled later through the
        /// Filter indexer. A kernel of any other length than width times height throws.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateFilter(double width, double height, bool ignoreNoDataAndScale = false, params double[] kernel)
        {
            int sizeX = QUARONEX.LibGo.Helpers.Round.Int(width);
            int sizeY = QUARONEX.LibGo.Helpers.Round.Int(height);

            if (kernel == null || kernel.Length == 0)
            {
                kernel = new double[sizeX * sizeY];
            }
            else if (kernel.Length != sizeX * sizeY)
            {
                throw new Exception("Specified filter kernel does not match specified size");
            }

            var startX = sizeX / 2;
            var startY = sizeY / 2;

            var endX = sizeX - 1 - startX;
            var endY = sizeY - 1 - startY;

            var symmetrical = startX == endX && startY == endY;

            // The one flag has two effects: it is inverted for the kernel's first argument and
            // passed straight through as the Filter's normalize setting.
            return new Filter(new FilterKernel(!ignoreNoDataAndScale, symmetrical, 0,
                new IndexExtent(-startX, -startY, endX, endY),
                kernel, true), ignoreNoDataAndScale);
        }
        /// <summary>
        /// With normalizeWeights the loaded kernel is normalised now, and the Filter will normalise
        /// it again after edits through its indexer.
        /// </summary>
        [Category("Filtering")]
        public static Filter CreateFilterFromFile(string filePath, bool normalizeWeights = false)
        {
            var kernel = FilterKernel.LoadFromFile(filePath);
            if (normalizeWeights)
            {
                kernel = kernel.CreateNormalizedKernel();
            }
            return new Filter(kernel, normalizeWeights);
        }

        protected RasterCalculatorFunction(RasterCalculatorInputsPixels input, double[] output)
        {
            this.input = input;
            _output = output;
            CurrentIndex = input.CurrentIndex;
            // Range depends on the pixel type and the optional no-data value of the current index.
            RasterHelpers.GetPossibleMinMax(CurrentIndex.PixelType, CurrentIndex.NullableNoDataValue, out possibleMin, out possibleMax);
        }

        /// <summary>
        /// The getter returns the shared buffer. The setter copies value element by element, so
        /// value must be at least as long as the buffer or an index exception is thrown, and any
        /// extra elements are ignored.
        /// </summary>
        public double[] output
        {
            get => _output;
            set
            {
                for (int i = 0; i < _output.Length; i++)
                {
                    _output[i] = value[i];
                }
            }
        }
        /// <summary>
        /// Pixel column of the current output pixel; y, mapX, mapY and the size values below read
        /// from CurrentIndex in the same way.
        /// </summary>
        [Category("Output Info")]
        public int x => CurrentIndex.X;
        [Category("Output Info")]
        public int y => CurrentIndex.Y;
        [Category("Output Info")]
        public double mapX => CurrentIndex.MapX;
        [Category("Output Info")]
        public double mapY => CurrentIndex.MapY;
        [Category("Output Info")]
        public int Width => CurrentIndex.Width;
        [Category("Output Info")]
        public int Height => CurrentIndex.Height;
        [Category("Output Info")]
        public double CellSizeX => CurrentIndex.CellSize.X;
        [Category("Output Info")]
        public double CellSizeY => CurrentIndex.CellSize.Y;

        /// <summary>
        /// Accepts fractional pixel coordinates and converts through CurrentIndex; the other three
        /// converters work the same way for the other axis or direction.
        /// </summary>
        [Category("Output Info")]
        public double PixelToMapX(double x)
        {
            return CurrentIndex.DPixelToMapX(x);
        }
        [Category("Output Info")]
        public double PixelToMapY(double y)
        {
            return CurrentIndex.DPixelToMapY(y);
        }
        [Category("Output Info")]
        public double MapToPixelX(double x)
        {
            return CurrentIndex.MapToDPixelX(x);
        }
        [Category("Output Info")]
        public double MapToPixelY(double y)
        {
            return CurrentIndex.MapToDPixelY(y);
        }

        /// <summary>
        /// Limits a value to the pixel type range. If the range were 0 to 255, 300 becomes 255 and
        /// -5 becomes 0. NaN fails both comparisons and is returned unchanged.
        /// </summary>
        [Category("Abs, Sign, Rounding")]
        public double ClampToPixelType(double value)
        {
            if (value > possibleMax)
            {
                value = possibleMax;
            }
            else if (value < possibleMin)
            {
                value = possibleMin;
            }
            return value;
        }

        /// <summary>
        /// Applies the filter centred on the current output pixel; FilteredAt takes any position.
        /// </summary>
        [Category("Filtering")]
        public double Filtered(RasterCalculatorInputPixels input, Filter filter)
        {
            return filter.GetFilteredValue(input, x, y);
        }
        [Category("Filtering")]
        public double FilteredAt(RasterCalculatorInputPixels input, Filter filter, int x, int y)
        {
            return filter.GetFilteredValue(input, x, y);
        }

        /// <summary>
        /// WindowMin, WindowMax and WindowMinMax all delegate to WindowMinMaxAt at the current
        /// pixel.
        /// </summary>
        [Category("Window Functions")]
        public double WindowMin(RasterCalculatorInputPixels input, double size)
        {
            WindowMinMaxAt(input, size, x, y, out var min, out _);
            return min;
        }
        [Category("Window Functions")]
        public double WindowMax(RasterCalculatorInputPixels input, double size)
        {
            WindowMinMaxAt(input, size, x, y, out _, out var max);
            return max;
        }
        [Category("Window Functions")]
        public void WindowMinMax(RasterCalculatorInputPixels input, double size, out double min, out double max)
        {
            WindowMinMaxAt(input, size, x, y, out min, out max);
        }
        /// <summary>
        /// The square window starts at x - s/2 and spans s pixels: for s 3 and x 10 it covers
        /// 9..11, and for s 4 it covers 8..11. The x and y parameters are reused as loop variables.
        /// NaN pixels are skipped, and if every pixel is NaN both results are NaN.
        /// </summary>
        [Category("Window Functions")]
        public void WindowMinMaxAt(RasterCalculatorInputPixels input, double size, int x, int y, out double min, out double max)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            int startX = x - s / 2;
            int startY = y - s / 2;
            int endX = startX + s;
            int endY = startY + s;
            // Sentinels that any real value replaces; the found flag, not these values, decides
            // the all-NaN case.
            min = double.MaxValue;
            max = double.MinValue;
            double d;
            bool found = false;
            for (y = startY; y < endY; y++)
            {
                for (x = startX; x < endX; x++)
                {
                    d = input[x, y];
                    if (double.IsNaN(d)) continue;
                    found = true;
                    if (d < min) min = d;
                    if (d > max) max = d;
                }
            }
            if (!found)
            {
                min = max = double.NaN;
            }
        }

        [Category("Window Functions")]
        public double WindowMean(RasterCalculatorInputPixels input, double size)
        {
            WindowMeanStdAt(input, size, x, y, out var mean, out _);
            return mean;
        }
        [Category("Window Functions")]
        public void WindowMeanStd(RasterCalculatorInputPixels input, double size, out double mean, out double std)
        {
            WindowMeanStdAt(input, size, x, y, out mean, out std);
        }
        /// <summary>
        /// Uses one pass of sum and sum of squares, giving the population standard deviation
        /// sqrt(E[d²] - mean²). For the values 2 and 4 the mean is 3 and the variance is 20/2 - 9 =
        /// 1, so std is 1. NaN pixels are skipped, and an all-NaN window gives NaN for both.
        /// </summary>
        [Category("Window Functions")]
        public void WindowMeanStdAt(RasterCalculatorInputPixels input, double size, int x, int y, out double mean, out double std)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            int startX = x - s / 2;
            int startY = y - s / 2;
            int endX = startX + s;
            int endY = startY + s;
            mean = 0;
            std = 0;
            double d;
            long count = 0;
            for (y = startY; y < endY; y++)
            {
                for (x = startX; x < endX; x++)
                {
                    d = input[x, y];
                    if (double.IsNaN(d)) continue;
                    count++;
                    mean += d;
                    std += d * d;
                }
            }
            if (count == 0)
            {
                mean = std = double.NaN;
                return;
            }
            mean /= count;
            std = Math.Sqrt(std / count - mean * mean);
        }

        [Category("Window Functions")]
        public double WindowMedian(RasterCalculatorInputPixels input, double size)
        {
            return WindowMedianAt(input, size, x, y);
        }
        /// <summary>
        /// Same window as WindowMinMaxAt. The non-NaN values are collected and sorted. An odd count
        /// returns the middle value; an even count averages the two middle values, so [1,3,5,7]
        /// gives (3+5)/2 = 4. It returns NaN when nothing is valid.
        /// </summary>
        [Category("Window Functions")]
        public double WindowMedianAt(RasterCalculatorInputPixels input, double size, int x, int y)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            int startX = x - s / 2;
            int startY = y - s / 2;
            int endX = startX + s;
            int endY = startY + s;
            double d;
            // Capacity s*s is the most values the window can hold.
            var list = new System.Collections.Generic.List<double>(s * s);
            for (y = startY; y < endY; y++)
            {
                for (x = startX; x < endX; x++)
                {
                    d = input[x, y];
                    if (double.IsNaN(d)) continue;
                    list.Add(d);
                }
            }
            if (list.Count == 0) return double.NaN;
            list.Sort();
            return (list.Count % 2 == 1) ? list[list.Count / 2] : (list[list.Count / 2] + list[list.Count / 2 - 1]) / 2.0;
        }

        [Category("Window Functions")]
        public bool WindowHasData(RasterCalculatorInputPixels input, double size)
        {
            return WindowHasDataAt(input, size, x, y);
        }
        /// <summary>
        /// Stops at the first non-NaN pixel found; WindowHasNoDataAt stops at the first NaN in the
        /// same way.
        /// </summary>
        [Category("Window Functions")]
        public bool WindowHasDataAt(RasterCalculatorInputPixels input, double size, int x, int y)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            int startX = x - s / 2;
            int startY = y - s / 2;
            int endX = startX + s;
            int endY = startY + s;
            for (y = startY; y < endY; y++)
            {
                for (x = startX; x < endX; x++)
                {
                    if (!double.IsNaN(input[x, y])) return true;
                }
            }
            return false;
        }
        [Category("Window Functions")]
        public bool WindowHasNoData(RasterCalculatorInputPixels input, double size)
        {
            return WindowHasNoDataAt(input, size, x, y);
        }
        [Category("Window Functions")]
        public bool WindowHasNoDataAt(RasterCalculatorInputPixels input, double size, int x, int y)
        {
            int s = QUARONEX.LibGo.Helpers.Round.Int(size);
            int startX = x - s / 2;
            int startY = y - s / 2;
            int endX = startX + s;
            int endY = startY + s;
            for (y = startY; y < endY; y++)
            {
                for (x = startX; x < endX; x++)
                {
                    if (double.IsNaN(input[x, y])) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The BandStats and BandCellSize functions pass through the input's own values without
        /// scanning any pixels.
        /// </summary>
        [Category("Input Info")]
        public double BandStatsMin(RasterCalculatorInputPixels input)
        {
            return input.Min;
        }
        [Category("Input Info")]
        public double BandStatsMax(RasterCalculatorInputPixels input)
        {
            return input.Max;
        }
        [Category("Input Info")]
        public double BandStatsMean(RasterCalculatorInputPixels input)
        {
            return input.Mean;
        }
        [Category("Input Info")]
        public double BandStatsStd(RasterCalculatorInputPixels input)
        {
            return input.StdDev;
        }
        [Category("Input Info")]
        public double BandCellSizeX(RasterCalculatorInputPixels input)
        {
            return input.CellSizeX;
        }
        [Category("Input Info")]
        public double BandCellSizeY(RasterCalculatorInputPixels input)
        {
            return input.CellSizeY;
        }

        [Category("Normal Computation")]
        public double Slope(RasterCalculatorInputPixels input)
        {
            return Slope(input, x, y);
        }
        /// <summary>
        /// Percent slope is the horizontal length of the normal divided by its vertical part, times
        /// 100. For nx 0.6, ny 0 and nz 0.8 this is 0.6/0.8*100 = 75. A NaN centre gives the
        /// default normal (0,0,1), so the slope is 0.
        /// </summary>
        [Category("Normal Computation")]
        public double Slope(RasterCalculatorInputPixels input, int x, int y)
        {
            Normal(input, x, y, out var nx, out var ny, out var nz);
            return (Math.Sqrt(nx * nx + ny * ny)) / nz * 100;
        }
        [Category("Normal Computation")]
        public double Aspect(RasterCalculatorInputPixels input)
        {
            return Aspect(input, x, y);
        }
        [Category("Normal Computation")]
        public double Aspect(RasterCalculatorInputPixels input, int x, int y)
        {
            Normal(input, x, y, out var nx, out var ny, out var nz);
            // nz is exactly 1 for the default normal that Normal returns when the centre pixel is
            // NaN, so that case gives NaN instead of an azimuth.
            if (nz == 1)
            {
                return double.NaN;
            }
            return GeometryHelpers.GetAzimuth(new DVector2(nx,ny));
        }

        [Category("Normal Computation")]
        public void Normal(RasterCalculatorInputPixels input, out double nx, out double ny, out double nz)
        {
            Normal(input, x, y, out nx, out ny, out nz);
        }
        /// <summary>
        /// Estimates the surface normal from the 3x3 neighbourhood with Sobel-style weights 1,2,1.
        /// The x component is east minus west, scaled by CurrentIndex.NCY. The y component is north
        /// minus south, scaled by NCX. The z component is CurrentIndex.NZ. The vector is normalised
        /// and all three components are negated.
        /// </summary>
        [Category("Normal Computation")]
        public void Normal(RasterCalculatorInputPixels input, int x, int y, out double nx, out double ny, out double nz)
        {
            // Default returned unchanged when the centre pixel is NaN.
            nx = 0;
            ny = 0;
            nz = 1 * 1;
            double c = input[x, y];
            if (double.IsNaN(c))
            {
                return;
            }

            int westX = x - 1;
            int eastX = x + 1;
            int northY = y - 1;
            int southY = y + 1;

            var northWest = input[westX, northY];
            var west = input[westX, y];
            var southWest = input[westX, southY];
            var north = input[x, northY];
            var south = input[x, southY];
            var northEast = input[eastX, northY];
            var east = input[eastX, y];
            var southEast = input[eastX, southY];

            // A missing neighbour takes the centre value, so it adds no gradient in its direction
            // instead of making the whole result NaN.
            if (double.IsNaN(northWest)) northWest = c;
            if (double.IsNaN(west)) west = c;
            if (double.IsNaN(southWest)) southWest = c;
            if (double.IsNaN(north)) north = c;
            if (double.IsNaN(south)) south = c;
            if (double.IsNaN(northEast)) northEast = c;
            if (double.IsNaN(east)) east = c;
            if (double.IsNaN(southEast)) southEast = c;

            // If all eight neighbours are equal, both differences are 0 and the normalised vector
            // is (0,0,±1).
            var n = new DVector3(
                CurrentIndex.NCY * (southEast + 2 * east + northEast - northWest - 2 * west - southWest),
                CurrentIndex.NCX * (northEast + 2 * north + northWest - southEast - 2 * south - southWest),
                CurrentIndex.NZ);
            n.Normalize();

            nx = n.X * -1;
            ny = n.Y * -1;
            nz = n.Z * -1;
        }

        /// <summary>
        /// Hue is found from whichever channel is largest, then divided by 360 so it lies in [0,1).
        /// Saturation is 1 - min/max, or 0 when max is 0, and value is max, so v uses the same
        /// scale as the inputs. For r 1, g 0.5 and b 0, red is largest with g &gt;= b, so h =
        /// 60*0.5/1 = 30, giving 30/360 ≈ 0.083, with s 1 and v 1.
        /// </summary>
        [Category("RGB-HSV")]
        public static void rgb2hsv(double r, double g, double b, out double h, out double s, out double v)
        {
            double red, green, blue;

            red = (r);
            green = (g);
            blue = (b);
            double maxrgb = Math.Max(red, Math.Max(green, blue));
            double minrgb = Math.Min(red, Math.Min(green, blue));

            {
                h = 0;
                // Grey pixels, where all channels are equal, get hue 0. Red is tested before
                // green, so a tie between them takes the red branch.
                if (maxrgb == minrgb)
                    h = 0;
                else if (maxrgb == red && green >= blue)
                    h = 60 * (green - blue) / (maxrgb - minrgb);
                else if (maxrgb == red && green < blue)
                    h = 60 * (green - blue) / (maxrgb - minrgb) + 360;
                else if (maxrgb == green)
                    h = 60 * (blue - red) / (maxrgb - minrgb) + 120;
                else if (maxrgb == blue)
                    h = 60 * (red - green) / (maxrgb - minrgb) + 240;

                h = h / 360;

                s = maxrgb == 0 ?
                        0 :
                        1 - minrgb / maxrgb;

                v = maxrgb;
            }
        }
        /// <summary>
        /// Inverse of rgb2hsv: hue times 6 picks one of six sectors, and f is the position within
        /// that sector. For h ≈ 0.083, s 1 and v 1, hue is 0.5, so i is 0, f is 0.5, p is 0 and t
        /// is 0.5, giving back r 1, g 0.5, b 0. An h below 0 or at 1 and above gives an i that
        /// matches no case, leaving the zero values set at the start.
        /// </summary>
        [Category("RGB-HSV")]
        public static void hsv2rgb(double h, double s, double v, out double r, out double g, out double b)
        {
            double hue, saturation, value;
            double f, p, q, t;
            int i;

            r = 0;
            g = 0;
            b = 0;

            // Zero saturation is grey, so all channels equal v whatever the hue.
            if (s == 0)
            {
                r = g = b = v;
                return;
            }

            hue = h;
            saturation = s;
            value = v;

            hue = 6 * hue;
            i = (int)Math.Floor(hue);
            f = hue - i;
            p = value * (1 - saturation);
            q = value * (1 - saturation * f);
            t = value * (1 - saturation * (1 - f));

            switch (i)
            {
                case 0:
                    r = value;
                    g = t;
                    b = p;
                    break;
                case 1:
                    r = q;
                    g = value;
                    b = p;
                    break;
                case 2:
                    r = p;
                    g = value;
                    b = t;
                    break;
                case 3:
                    r = p;
                    g = q;
                    b = value;
                    break;
                case 4:
                    r = t;
                    g = p;
                    b = value;
                    break;
                case 5:
                    r = value;
                    g = p;
                    b = q;
                    break;
            }
        }

        /// <summary>
        /// Standard dispose pattern; only the managed input is released, and only when disposing is
        /// true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                input.Dispose();
            }
        }

        /// <summary>
        /// Wraps a FilterKernel for use in calculator expressions. Edits through the indexer only
        /// mark the kernel as changed, and the change is applied lazily on the next
        /// GetFilteredValue call.
        /// </summary>
        public sealed class Filter
        {
            FilterKernel filterKernel = null;
            /// <summary>
            /// Indexes the 2D kernel row-major with a row width of FilterSize.X, using zero-based
            /// kernel positions rather than extent offsets. With width 3, (2,1) maps to element 5.
            /// </summary>
            public double this[int x, int y]
            {
                get
                {
                    return filterKernel.Kernel2D[y * filterKernel.FilterSize.X + x];
                }
                set
                {
                    filterKernel.Kernel2D[y * filterKernel.FilterSize.X + x] = value;
                    kernelWasAdjusted = true;
                }
            }
            bool kernelWasAdjusted = false;
            bool normalize = false;
            bool isSeparable;
            /// <summary>
            /// One cache entry per input, chosen by input.InputIndex, so one Filter can be used on
            /// several inputs without their column sums mixing.
            /// </summary>
            CachedFilteredColumns[] cachedFilteredColumns;
            public Filter(FilterKernel filterKernel, bool normalize)
            {
                this.filterKernel = filterKernel;
                this.normalize = normalize;
                this.isSeparable = filterKernel.IsSeparable;
            }
            /// <summary>
            /// Applies pending edits to the kernel. If the flag is not already set, any negative
            /// weight sets NonZeroWeightedMustBeDefined, which sends later calls down the plain
            /// weighted-sum path. The kernel is then normalised if requested and separability is
            /// checked again. The column cache is dropped because its sums were made with the old
            /// weights.
            /// </summary>
            private void checkFilterKernel()
            {
                filterKernel.UpdateKernel(true);
                if (!filterKernel.NonZeroWeightedMustBeDefined)
                {
                    if (filterKernel.Kernel2D.Any(w => w < 0))
                    {
                        filterKernel.NonZeroWeightedMustBeDefined = true;
                    }
                }
                if (normalize)
                {
                    filterKernel = filterKernel.CreateNormalizedKernel();
                }
                this.isSeparable = filterKernel.IsSeparable;
                cachedFilteredColumns = null;
            }
            /// <summary>
            /// Ring buffer: Add overwrites the oldest slot, and index 0 reads the oldest entry.
            /// With Length 3, adding a, b, c, d leaves data [d,b,c] and currentPos 1, so this[0] is
            /// b and this[2] is d.
            /// </summary>
            public class FixedLengthFiFo<T>
            {
                private readonly T[] data;
                public readonly int Length;
                private int currentPos;
                public FixedLengthFiFo(int length)
                {
                    Length = length;
                    data = new T[Length];
                }
                public T this[int index]
                {
                    get
                    {
                        return data[(index + currentPos) % Length];
                    }
                }
                public void Add(T val)
                {
                    data[currentPos] = val;
                    currentPos = (currentPos + 1) % Length;
                }
            }
            /// <summary>
            /// lastX and lastY start at int.MinValue, so the first call never meets the
            /// column-reuse condition.
            /// </summary>
            public struct CachedFilteredColumns
            {
                public FixedLengthFiFo<(double sum, double weight)> filteredCols;
                public int lastX, lastY;

                public CachedFilteredColumns(int filterSizeX)
                {
                    filteredCols = new FixedLengthFiFo<(double sum, double weight)>(filterSizeX);
                    lastX = lastY = int.MinValue;
                }
            }
            /// <summary>
            /// Returns the kernel-weighted value at (X,Y). In the NonZeroWeightedMustBeDefined
            /// paths, a NaN under any nonzero weight makes the result NaN. The other paths skip NaN
            /// pixels and rescale by the ratio of total weight to the weight actually used, or
            /// return NaN when that weight is not above MinWeightSum.
            /// </summary>
            public double GetFilteredValue(RasterCalculatorInputPixels input, int X, int Y)
            {
                if (kernelWasAdjusted)
                {
                    checkFilterKernel();
                    kernelWasAdjusted = false;
                }
                // Converts the kernel's relative extent into absolute pixel bounds; both ends are
                // inclusive in the loops below.
                int startX = X + filterKernel.FilterExtent.Start.X;
                int startY = Y + filterKernel.FilterExtent.Start.Y;
                int endX = X + filterKernel.FilterExtent.End.X;
                int endY = Y + filterKernel.FilterExtent.End.Y;
                int kernelI = 0;
                double w;
                double result = 0;
                if (isSeparable)
                {
                    var kernelX = filterKernel.KernelX;
                    var kernelY = filterKernel.KernelY;
                    // The cache is created lazily. ref is needed because CachedFilteredColumns is
                    // a struct, so changes must go back into the array element rather than into a
                    // copy.
                    if (cachedFilteredColumns == null)
                        cachedFilteredColumns = new CachedFilteredColumns[input.InputLength];
                    ref var cur = ref cachedFilteredColumns[input.InputIndex];
                    if (cur.filteredCols == null)
                        cur = new CachedFilteredColumns(kernelX.Length);
                    // When the previous call was the pixel just to the left in the same row, only
                    // the new rightmost column is computed and the ring buffer drops the oldest
                    // one. With extent -1..1, a call at X 5 fills columns 4, 5, 6, and the next
                    // call at X 6 adds only column 7, leaving 5, 6, 7 oldest first to line up with
                    // kernelX[0..2].
                    if (cur.lastY == Y && cur.lastX == X - 1)
                    {
                        startX = endX;
                    }
                    else
                    {
                        // lastY only changes here; on the reuse path it already equals Y.
                        cur.lastY = Y;
                    }
                    cur.lastX = X;
                    // Here NaN is not skipped, so it flows into the column sum and the result; the
                    // stored weight stays 0 because this path never rescales.
                    if (filterKernel.NonZeroWeightedMustBeDefined)
                    {
                        for (int kX = startX; kX <= endX; kX++)
                        {
                            double sum = 0;
                            kernelI = 0;
                            for (int kY = startY; kY <= endY; kY++)
                            {
                                w = kernelY[kernelI++];
                                if (w != 0)
                                    sum += w * input[kX, kY];
                            }
                            cur.filteredCols.Add((sum, 0));
                        }
                        kernelI = 0;
                        for (; kernelI < cur.filteredCols.Length; kernelI++)
                        {
                            w = kernelX[kernelI];
                            if (w != 0)
                            {
                                result += w * cur.filteredCols[kernelI].sum;
                            }
                        }
                    }
                    else
                    {
                        // Each column stores its weighted sum of valid pixels and the sum of
                        // weights it used, so rescaling later can allow for missing pixels.
                        for (int kX = startX; kX <= endX; kX++)
                        {
                            var sum = (value: 0.0, weight: 0.0);
                            kernelI = 0;
                            for (int kY = startY; kY <= endY; kY++)
                            {
                                w = kernelY[kernelI++];
                                if (w != 0)
                                {
                                    var val = input[kX, kY];
                                    if (double.IsNaN(val))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        sum.value += w * val;
                                        sum.weight += w;
                                    }
                                }
                            }
                            cur.filteredCols.Add(sum);
                        }
                        // This check comes after the columns are added, so the cache stays aligned
                        // with lastX even when NaN is returned early.
                        if (filterKernel.CenterPixelMustBeDefined && double.IsNaN(input[X, Y]))
                        {
                            return double.NaN;
                        }
                        double weightSum = 0;
                        kernelI = 0;
                        for (; kernelI < cur.filteredCols.Length; kernelI++)
                        {
                            w = kernelX[kernelI];
                            if (w != 0)
                            {
                                var cr = cur.filteredCols[kernelI];
                                result += w * cr.sum;
                                // Column weight times row weight gives the total kernel weight of
                                // the valid pixels.
                                weightSum += w * cr.weight;
                            }
                        }
                        // Rescales for missing pixels. With a 3x3 box of weights 1 and three NaN
                        // pixels, weightSum is 6, so the result is multiplied by 9/6.
                        if (weightSum > filterKernel.MinWeightSum)
                        {
                            result *= filterKernel.TotalWeightSum / weightSum;
                        }
                        else
                        {
                            result = double.NaN;
                        }
                    }
                }
                else
                {
                    // The 2D kernel is stored row-major, matching the row-then-column loop order,
                    // so kernelI walks it in step.
                    var kernel = filterKernel.Kernel2D;
                    if (filterKernel.NonZeroWeightedMustBeDefined)
                    {
                        for (int kY = startY; kY <= endY; kY++)
                        {
                            for (int kX = startX; kX <= endX; kX++)
                            {
                                w = kernel[kernelI++];
                                if (w != 0)
                                    result += w * input[kX, kY];
                            }
                        }
                    }
                    else
                    {
                        // Without a cache to keep aligned, the centre check can return before any
                        // pixels are read.
                        if (filterKernel.CenterPixelMustBeDefined && double.IsNaN(input[X, Y]))
                        {
                            return double.NaN;
                        }
                        double val, weightSum = 0;
                        for (int kY = startY; kY <= endY; kY++)
                        {
                            for (int kX = startX; kX <= endX; kX++)
                            {
                                w = kernel[kernelI++];
                                if (w != 0)
                                {
                                    val = input[kX, kY];
                                    if (!double.IsNaN(val))
                                    {
                                        weightSum += w;
                                        result += w * val;
                                    }
                                }
                            }
                        }
                        // Same rescaling rule as the separable path.
                        if (weightSum > filterKernel.MinWeightSum)
                        {
                            result *= filterKernel.TotalWeightSum / weightSum;
                        }
                        else
                        {
                            result = double.NaN;
                        }
                    }
                }
                return result;
            }
        }
    }
}
