/*
 * Builds normalized 1D and 2D weighting kernels (box, disk, Gaussian and the inverse-distance
 * family) in float and double, computes per-pixel rank and neighbourhood statistics from a window,
 * and applies a square kernel to a row-major float raster. Kernels are flat arrays indexed x + y *
 * size with an odd side length, which confirmValidFilter checks before any filtering. filter
 * either pads the raster by repeating edge pixels or runs a direct pass that only fills cells
 * whose whole window fits. Further helpers derive 2D kernels from 1D lines and compare or rescale
 * kernels in place.
 */
using System;
using System.Linq;

namespace QUARONEX.LibGo.Helpers
{
    public static class DataFilter
    {
        public enum FilterType
        {
            Box,
            Circle,
            Gaussian,
            GaussLowPass = Gaussian, // name the GDAL contour lines give it
            GaussianAnisotrop,
            InverseDist,
            InvDistSquared,
            InvDistQuad,
            InvDistCustom,
            Prewitt3X,
            Prewitt3Y,
            Sobel3X,
            Sobel3Y,
            Laplacian3,
            Laplacian3Diag,
            Laplacian3Iso,
            Custom,
            // Rank and neighbourhood filters: NeighbourhoodValue computes them from the window's values.
            Minimum, Maximum, MeanExcludingCenter, Median, Mode, StandardDeviation, Pepper, Salt, Kuwahara, MeanShift, Outliers3x3, Outliers5x5
        }

        /// <summary>
        /// This relies on declaration order: every member declared after Minimum counts, so new
        /// kernel types must be inserted before Minimum.
        /// </summary>
        public static bool IsNeighbourhoodFilter(FilterType type) => type >= FilterType.Minimum;

        /// <summary>
        /// One pixel of a rank or neighbourhood filter: window holds the size x size values around
        /// it row by row, NaN where undefined; null (no data) when the centre is undefined. Pepper
        /// and Salt lift a centre below all its neighbours to their minimum, or lower one above all
        /// to their maximum; the outlier filters replace a centre more than two standard deviations
        /// from its neighbours' mean by their median; Kuwahara gives the mean of the least varying
        /// of the four corner quadrants; MeanShift moves from the centre value to the mean of the
        /// values within one standard deviation of it until it settles.
        /// </summary>
        public static double? NeighbourhoodValue(FilterType type, double[] window, int size)
        {
            // For an odd size * size window, Length / 2 is the centre cell, for example index 4 of
            // 9 when size is 3.
            double centre = window[window.Length / 2];
            if (double.IsNaN(centre))
                return null;
            // all keeps the centre and others drops it by index, so a neighbour equal in value to
            // the centre still counts. Because the centre is not NaN here, all is never empty.
            var all = window.Where(v => !double.IsNaN(v)).ToArray();
            var others = window.Where((v, i) => i != window.Length / 2 && !double.IsNaN(v)).ToArray();
            switch (type)
            {
                case FilterType.Minimum: return all.Min();
                case FilterType.Maximum: return all.Max();
                case FilterType.MeanExcludingCenter: return others.Length > 0 ? others.Average() : null;
                case FilterType.Median: return median(all);
                // Ties in count go to the smallest value, so {1, 1, 2, 2, 3} gives 1.
                case FilterType.Mode: return all.GroupBy(v => v).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).First().Key;
                case FilterType.StandardDeviation: return standardDeviation(all);
                // A centre below every neighbour becomes their minimum: centre 2 with neighbours
                // whose minimum is 5 gives 5. A centre equal to the minimum is left alone.
                case FilterType.Pepper: return others.Length > 0 && centre < others.Min() ? others.Min() : centre;
                case FilterType.Salt: return others.Length > 0 && centre > others.Max() ? others.Max() : centre;
                // Both outlier types run identical code; the 3x3 or 5x5 extent comes only from the
                // window the caller passes.
                case FilterType.Outliers3x3:
                case FilterType.Outliers5x5:
                    // The deviation is that of the neighbours alone. If they are all equal it is
                    // 0, so any differing centre is replaced: eight 10s around 50 give 10.
                    return others.Length > 1 && Math.Abs(centre - others.Average()) > 2 * standardDeviation(others) ? median(others) : centre;
                case FilterType.Kuwahara:
                    // Each quadrant is (r+1) x (r+1) cells starting at row qy and column qx, so
                    // the quadrants share the centre row and column. For size 5, r is 2 and the
                    // quadrants are 3x3 at offsets (0,0), (0,2), (2,0) and (2,2).
                    int r = size / 2;
                    // k walks a quadrant row by row. Every quadrant contains the non-NaN centre,
                    // so none is empty after NaN removal. OrderBy is stable, so on equal deviation
                    // the first quadrant in the order top-left, top-right, bottom-left,
                    // bottom-right wins.
                    return new[] { 0, r }.SelectMany(qy => new[] { 0, r }.Select(qx => Enumerable.Range(0, (r + 1) * (r + 1))
                        .Select(k => window[(qy + k / (r + 1)) * size + qx + k % (r + 1)]).Where(v => !double.IsNaN(v)).ToArray()))
                        .OrderBy(standardDeviation).First().Average();
                case FilterType.MeanShift:
                    // The bandwidth h is the deviation of the whole window, and the shift starts
                    // from the centre value.
                    double h = standardDeviation(all), m = centre;
                    // Runs at most 20 steps and stops early once the mean repeats exactly. If all
                    // values are equal, h is 0, the first mean equals the centre and the loop ends
                    // at once.
                    for (int i = 0; i < 20; i++)
                    {
                        double next = all.Where(v => Math.Abs(v - m) <= h).Average();
                        if (next == m)
                            break;
                        m = next;
                    }
                    return m;
                default:
                    throw new NotSupportedException();
            }
        }

        private static double median(double[] values)
        {
            // Sorts its argument in place; NeighbourhoodValue only passes arrays freshly built
            // with ToArray, so the window keeps its order. Even counts average the two middle
            // values: {1, 3, 4, 8} gives 3.5.
            Array.Sort(values);
            int n = values.Length;
            return n % 2 == 1 ? values[n / 2] : (values[n / 2 - 1] + values[n / 2]) / 2;
        }

        private static double standardDeviation(double[] values)
        {
            double mean = values.Average();
            // This is the population deviation: the sum of squares is divided by the count, not by
            // count minus one.
            return Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / values.Length);
        }

        /// <summary>
        /// Derives the side length and half-width from a flat kernel length. A length of 25 gives
        /// maskRes 5 and mid 2. A length of 16 gives 4 and fails the odd test. A length of 10 gives
        /// 3 and fails because 9 is not 10.
        /// </summary>
        public static void confirmValidFilter(int filterLength, out int maskRes, out int mid)
        {
            maskRes = (int)Math.Sqrt(filterLength);
            mid = maskRes / 2;
            if (maskRes != 2 * mid + 1 || maskRes * maskRes != filterLength)
            {
                throw new Exception("Filterkernel is not quadratic with odd width.");
            }
        }

        /// <summary>
        /// Calculates the side length of the gauss filter based on the sigma.
        /// </summary>
        public static int determineGaussFilterSize(double sigma)
        {
            // Covers three sigma on each side of the centre: sigma 1.5 gives 2 * ceil(4.5) + 1 =
            // 11.
            return 2 * (int)Math.Ceiling(3 * sigma) + 1;
        }

        #region Create Line Filter

        /// <summary>
        /// gaussSigma is only read for Gaussian. Any type without a case here throws
        /// NotSupportedException.
        /// </summary>
        public static float[] createFilterLine(FilterType type, int filterSize, double gaussSigma = -1)
        {
            switch (type)
            {
                case FilterType.Box:
                    return boxFilterLine(filterSize);
                // In one dimension a disk is a segment, so Circle shares the box line.
                case FilterType.Circle:
                    return boxFilterLine(filterSize);
                case FilterType.Gaussian:
                    return gaussFilterLine(filterSize, gaussSigma);
                case FilterType.InverseDist:
                    return invDistFilterLine(filterSize);
                case FilterType.InvDistSquared:
                    return invDistSquaredFilterLine(filterSize);
                case FilterType.InvDistQuad:
                    return invDistQuadFilterLine(filterSize);
                default:
                    throw new NotSupportedException();

            }
        }

        private static float[] invDistQuadFilterLine(int filterSize)
        {

            // Rounds an even size up to the next odd one, so 4 becomes 5 and 5 stays 5. Every
            // builder below uses the same rounding, so the centre is a whole index.
            filterSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[filterSize];
            float t;
            int middle = filterSize / 2;
            double sum = 0;

            for (int ix = 0; ix < filterSize; ix++)
            {
                // The centre cell would be 1/0, so it gets the fixed weight 4 instead. For size 5
                // the raw weights are 0.0625, 1, 4, 1, 0.0625, which sum to 6.125, so the
                // normalized centre is about 0.653.
                if (ix == middle)
                    t = 4;//2*sqrt(2)+1
                else
                {
                    // This is 1/d², and squaring it gives 1/d⁴. Example: offset 2 gives 0.0625.
                    t = (float)(1.0 / ((ix - middle) * (ix - middle)));
                    t *= t;
                }
                sum += t;
                filter[ix] = t;
            }

            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = (float)(filter[ix] / sum);

            return filter;
        }


        private static float[] invDistSquaredFilterLine(int filterSize)
        {

            filterSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[filterSize];
            float t;
            int middle = filterSize / 2;
            double sum = 0;

            for (int ix = 0; ix < filterSize; ix++)
            {
                // For size 5 the raw weights are 0.25, 1, 4, 1, 0.25, which sum to 6.5; the
                // normalized centre is about 0.615.
                if (ix == middle)
                    t = 4;//2*sqrt(2)+1
                else
                    t = 1f / ((ix - middle) * (ix - middle));
                sum += t;
                filter[ix] = t;
            }

            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = (float)(filter[ix] / sum);

            return filter;
        }

        private static float[] invDistFilterLine(int filterSize)
        {

            filterSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[filterSize];
            float t;
            int middle = filterSize / 2;
            double sum = 0;

            for (int ix = 0; ix < filterSize; ix++)
            {
                // The centre gets the fixed weight 4. The other cells get 1/|d|.
                if (ix == middle)
                    t = 4;//2*sqrt(2)+1
                else
                    t = (float)Math.Sqrt(1.0 / ((ix - middle) * (ix - middle)));
                // For size 5 the raw weights are 0.5, 1, 4, 1, 0.5, which sum to 7.
                sum += t;
                filter[ix] = t;
            }

            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = (float)(filter[ix] / sum);

            return filter;
        }

        private static float[] gaussFilterLine(int filterSize, double gaussSigma)
        {

            filterSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[filterSize];
            double mid = (filterSize - 1) / 2.0;
            float t;
            double sum = 0;

            // The default sigma places the edge cells at three sigma. For size 7, mid is 3 and
            // sigma 1, so an edge cell's raw weight is exp(-4.5), about 0.011.
            if (gaussSigma <= 0)
                gaussSigma = mid / 3;//make it vanish to ~border (examples use 3 sigmas over integration size...)

            // k folds the Gaussian's -1/(2 sigma²) into one factor, so each tap costs one multiply
            // and one Exp.
            double k = -0.5 / (gaussSigma * gaussSigma);

            for (int ix = 0; ix < filterSize; ix++)
            {
                t = (float)(Math.Exp((ix - mid) * (ix - mid) * k));
                sum += t;
                filter[ix] = t;
            }
            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = (float)(filter[ix] / sum);

            return filter;
        }

        private static float[] boxFilterLine(int filterSize)
        {
            filterSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[filterSize];
            // Every tap is 1/size, so a width of 5 gives five taps of 0.2.
            float mul = 1f / filterSize;

            for (int i = 0; i < filterSize; i++)
                filter[i] = mul;

            return filter;
        }

        #endregion

        #region Create Kernel Filter

        public static float[] createFilterKernel(FilterType type, int filterSize, double gaussSigma = -1)
        {
            switch (type)
            {
                case FilterType.Box:
                    return boxFilterKernel(filterSize);
                // Unlike the line builders, Circle gets its own disk-shaped kernel here.
                case FilterType.Circle:
                    return circleFilterKernel(filterSize);
                case FilterType.Gaussian:
                    return gaussFilterKernel(filterSize, gaussSigma);
                case FilterType.InverseDist:
                    return invDistFilterKernel(filterSize);
                case FilterType.InvDistSquared:
                    return invDistSquaredFilterKernel(filterSize);
                case FilterType.InvDistQuad:
                    return invDistQuadFilterKernel(filterSize);
                default:
                    throw new NotSupportedException();

            }
        }

        private static float[] gaussFilterKernel(int filterSize, double gaussSigma)
        {

            // The kernel is usedSize² cells, row-major, with the same odd rounding as the lines.
            int usedSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[usedSize * usedSize];

            double mid = (usedSize - 1) / 2.0;
            float t;
            double sum = 0;

            if (gaussSigma <= 0)
                gaussSigma = mid / 3.0;//make it vanish to ~border (examples use 3 sigmas over integration size...)
            double k = -0.5 / (gaussSigma * gaussSigma);

            for (int iy = 0; iy < usedSize; iy++)
                for (int ix = 0; ix < usedSize; ix++)
                {
                    // The exponent adds the squared x and y offsets, so each weight equals the
                    // product of two 1D Gaussian taps before normalization.
                    t = (float)(Math.Exp(((ix - mid) * (ix - mid) + (iy - mid) * (iy - mid)) * k));
                    sum += t;
                    filter[ix + iy * usedSize] = t;
                }

            //normalize with multiplication
            for (int i = 0; i < filter.Length; i++)
                filter[i] = (float)(filter[i] / sum);

            return filter;
        }

        private static float[] circleFilterKernel(int filterSize)
        {

            int usedSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[usedSize * usedSize];

            int mid = (usedSize - 1) / 2;
            // Integer squared distances up to mid² + mid are exactly those below (mid + 0.5)², so
            // the disk reaches half a cell past mid. For size 5 the threshold is 6: offsets like
            // (2,1) with 5 are kept, the four corners with 8 are dropped, and each of the 21 cells
            // gets 1/21.
            int iterator = (mid + 1) * mid;//=(mid*mid+mid);
            float t;
            double sum = 0;

            for (int iy = 0; iy < usedSize; iy++)
                for (int ix = 0; ix < usedSize; ix++)
                {

                    t = ((ix - mid) * (ix - mid) + (iy - mid) * (iy - mid) <= iterator) ? 1 : 0;

                    sum += t;
                    filter[ix + iy * usedSize] = t;
                }
            //normalize with multiplication
            for (int i = 0; i < filter.Length; i++)
                filter[i] = (float)(filter[i] / sum);

            return filter;
        }

        private static float[] boxFilterKernel(int filterSize)
        {

            int usedSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[usedSize * usedSize];
            // Every weight is 1/usedSize², for example 1/9 for size 3.
            float mul = 1f / filter.Length;

            for (var i = 0; i < filter.Length; i++)
                filter[i] = mul;

            return filter;
        }

        private static float[] invDistSquaredFilterKernel(int filterSize)
        {
            int usedSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[usedSize * usedSize];
            float t;
            double mid = (usedSize - 1) / 2.0;

            double sum = 0;

            for (int iy = 0; iy < usedSize; iy++)
                for (int ix = 0; ix < usedSize; ix++)
                {
                    // mid is a double, but for an odd usedSize it is integral, so this equality
                    // holds only at the centre. The other cells get 1 over the squared Euclidean
                    // distance. For size 3 the edges get 1 and the diagonals 0.5, summing to 10,
                    // so the centre becomes 0.4.
                    if (ix == mid && iy == mid)
                        t = 4;//2*sqrt(2)+1
                    else
                    {
                        //Nicht wirklich inv. dist?!!
                        t = (float)(1.0 / ((ix - mid) * (ix - mid) + (iy - mid) * (iy - mid)));
                    }
                    sum += t;
                    filter[ix + iy * usedSize] = t;
                }

            //normalize with multiplication
            for (int i = 0; i < filter.Length; i++)
                filter[i] = (float)(filter[i] / sum);

            return filter;
        }

        private static float[] invDistQuadFilterKernel(int filterSize)
        {
            int usedSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[usedSize * usedSize];
            float t;
            double mid = (usedSize - 1) / 2.0;

            double sum = 0;

            for (int iy = 0; iy < usedSize; iy++)
                for (int ix = 0; ix < usedSize; ix++)
                {
                    if (ix == mid && iy == mid)
                        t = 4;//2*sqrt(2)+1
                    else
                    {
                        //Nicht wirklich inv. dist?!!
                        t = (float)(1.0 / ((ix - mid) * (ix - mid) + (iy - mid) * (iy - mid)));
                        // Squaring again gives 1/d⁴. For size 3 the diagonals drop to 0.25 and the
                        // sum is 9.
                        t *= t;
                    }
                    sum += t;
                    filter[ix + iy * usedSize] = t;
                }

            //normalize with multiplication
            for (int i = 0; i < filter.Length; i++)
                filter[i] = (float)(filter[i] / sum);

            return filter;
        }

        private static float[] invDistFilterKernel(int filterSize)
        {
            int usedSize = (filterSize / 2) * 2 + 1;
            float[] filter = new float[usedSize * usedSize];
            float t;
            double mid = (usedSize - 1) / 2.0;

            double sum = 0;

            for (int iy = 0; iy < usedSize; iy++)
                for (int ix = 0; ix < usedSize; ix++)
                {
                    // The centre weight here is 2, not the 4 used by the other inverse-distance
                    // builders. For size 3 the edges get 1 and the diagonals about 0.707, summing
                    // to about 8.83.
                    if (ix == mid && iy == mid)
                        t = 2;
                    else
                    {
                        // mid is a double, so this division is in floating point and the square
                        // root yields 1/d.
                        t = (float)Math.Sqrt(1 / ((ix - mid) * (ix - mid) + (iy - mid) * (iy - mid)));
                    }
                    sum += t;
                    filter[ix + iy * usedSize] = t;
                }

            //normalize with multiplication
            for (int i = 0; i < filter.Length; i++)
                filter[i] = (float)(filter[i] / sum);

            return filter;
        }

        #endregion

        #region Create Line Filter DOUBLE

        /// <summary>
        /// Creates a one-dimensional filter line of the specified type. The filter kernel is normalized.
        /// </summary>
        /// <param name="type">The type of the resulting kernel.</param>
        /// <param name="filterSize">The filter size. The filter size will be adjusted to an odd number.</param>
        /// <param name="gaussSigma">The value for sigma (stdev)  in the gaussian filter. If less then 0, a value is automatically computed.</param>
        /// <returns></returns>
        public static double[] createFilterLineDouble(FilterType type, int filterSize, double gaussSigma = -1)
        {
            // This rejects non-positive sizes before dispatching; among the builders only the
            // public Gaussian one checks its size again by itself.
            if (filterSize <= 0) throw new ArgumentOutOfRangeException("filterSize");

            switch (type)
            {
                case FilterType.Box:
                    return boxFilterLineDouble(filterSize);
                case FilterType.Circle:
                    return boxFilterLineDouble(filterSize);
                case FilterType.Gaussian:
                    return gaussFilterLineDouble(filterSize, gaussSigma);
                case FilterType.InverseDist:
                    return invDistFilterLineDouble(filterSize);
                case FilterType.InvDistSquared:
                    return invDistSquaredFilterLineDouble(filterSize);
                case FilterType.InvDistQuad:
                    return invDistQuadFilterLineDouble(filterSize);
                default:
                    throw new NotSupportedException();
            }
        }

        private static double[] invDistSquaredFilterLineDouble(int filterSize)
        {
            filterSize = (filterSize / 2) * 2 + 1;
            double[] filter = new double[filterSize];
            double t;
            int middle = filterSize / 2;
            double sum = 0;

            for (int ix = 0; ix < filterSize; ix++)
            {
                if (ix == middle)
                    t = 4;//2*sqrt(2)+1
                else
                {
                    t = 1.0 / ((ix - middle) * (ix - middle));
                }
                sum += t;
                filter[ix] = t;
            }

            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = filter[ix] / sum;

            return filter;
        }

        private static double[] invDistQuadFilterLineDouble(int filterSize)
        {
            filterSize = (filterSize / 2) * 2 + 1;
            double[] filter = new double[filterSize];
            double t;
            int middle = filterSize / 2;
            double sum = 0;

            for (int ix = 0; ix < filterSize; ix++)
            {
                if (ix == middle)
                    t = 4;//2*sqrt(2)+1
                else
                {
                    // Squaring 1/d² gives 1/d⁴.
                    t = 1.0 / ((ix - middle) * (ix - middle));
                    // For size 5 the raw weights are 0.0625, 1, 4, 1, 0.0625, the same as the
                    // float version.
                    t *= t;
                }
                sum += t;
                filter[ix] = t;
            }

            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = filter[ix] / sum;

            return filter;
        }

        private static double[] invDistFilterLineDouble(int filterSize)
        {

            filterSize = (filterSize / 2) * 2 + 1;
            double[] filter = new double[filterSize];
            double t;
            int middle = filterSize / 2;
            double sum = 0;

            for (int ix = 0; ix < filterSize; ix++)
            {
                if (ix == middle)
                    t = 4;//2*sqrt(2)+1
                else
                    t = Math.Sqrt(1.0 / ((ix - middle) * (ix - middle)));
                sum += t;
                filter[ix] = t;
            }

            //normalize with multiplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = filter[ix] / sum;

            return filter;
        }

        public static double[] gaussFilterLineDouble(int filterSize, double gaussSigma)
        {
            if (filterSize < 0) throw new ArgumentOutOfRangeException("filterSize");

            // middle * 2 + 1 rounds an even size up, so 6 becomes 7 and middle is 3. For odd sizes
            // the integer middle matches the float builder's double mid.
            int middle = filterSize / 2;
            filterSize = middle * 2 + 1;
            double[] filter = new double[filterSize];

            double t;
            double sum = 0;


            if (gaussSigma <= 0)
                gaussSigma = middle / 3.0; //make it vanish to ~border (examples use 3 sigmas over integration size...)
            double k = -0.5 / (gaussSigma * gaussSigma);

            for (int ix = 0; ix < filter.Length; ix++)
            {
                t = Math.Exp((ix - middle) * (ix - middle) * k);
                sum += t;
                filter[ix] = t;
            }

            //normalize with muplication
            for (int ix = 0; ix < filter.Length; ix++)
                filter[ix] = filter[ix] / sum;

            return filter;
        }

        private static double[] boxFilterLineDouble(int filterSize)
        {
            filterSize = (filterSize / 2) * 2 + 1;
            double[] filter = new double[filterSize];
            double mul = 1.0 / filterSize;

            for (int i = 0; i < filterSize; i++)
                filter[i] = mul;

            return filter;
        }

        #endregion

        #region Create Kernel Filter

        /// <summary>
        /// Forwards the arguments unchanged to FilterKernel.Create, with a fixed true as the last
        /// argument.
        /// </summary>
        [Obsolete("Use FilterKernel.Create() instead.")]
        public static FilterKernel CreateFilterKernel(DataFilter.FilterType type, int filterSize = -1, double invDistExp = 4.0, double lat = 0.0, double gaussSigma = -1)
        {
            return FilterKernel.Create(type, filterSize, invDistExp, lat, gaussSigma, true);
        }

        #endregion

        public static float[] filter(float[] source, int w, int h, float[] kern, bool withBorder)
        {
            // The bordered path pads by repeating edge pixels, so every output cell gets a value.
            // The direct path leaves a frame of zeros kn2 cells wide.
            if (withBorder)
            {
                return filterWithBorder(source, w, h, kern);
            }
            else
            {
                return filterDirectly(source, w, h, kern);
            }
        }

        /// <summary>
        /// The padded pass uses this overload on the enlarged raster.
        /// </summary>
        private static float[] filter(float[] source, int w, int h, float[] kern)
        {
            return filterDirectly(source, w, h, kern);
        }

        /// <summary>
        /// Instead of padding, this clips the window at the raster edge and skips cells equal to
        /// noDataVal. It divides by the sum of the weights it used, so each result is a weighted
        /// mean of the valid neighbours only.
        /// </summary>
        public static float[] filterWithBorder(float[] source, int w, int h, float[] kern, float noDataVal)
        {
            var result = new float[source.Length];


            confirmValidFilter(kern.Length, out int kernSize, out int kn2);

            float t, sum, t2;
            int x2a, x2b, y2a, y2b;

            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {

                    // A no-data centre stays no-data even if its neighbours hold values.
                    if (source[x + y * w] == noDataVal)
                    {
                        result[x + y * w] = noDataVal;
                        continue;
                    }

                    t = 0;
                    sum = 0;
                    var yb = Math.Max(y - kn2, 0);
                    x2a = Math.Max(x - kn2, 0);
                    y2b = Math.Min(y + kn2, h - 1);
                    x2b = Math.Min(x + kn2, w - 1);

                    for (int y2 = yb; y2 <= y2b; y2++)
                    {
                        for (int x2 = x2a; x2 <= x2b; x2++)
                        {
                            if (source[x2 + y2 * w] != noDataVal)
                            {
                                // x2 - x + kn2 maps a source column back to a kernel column. At x
                                // = 0 with kn2 = 1, x2 starts at 0, so only kernel columns 1 and 2
                                // are read.
                                t2 = kern[(x2 - x + kn2) + ((y2 - y + kn2) * kernSize)];
                                sum += t2;
                                t += source[x2 + y2 * w] * t2;
                            }
                        }
                    }
                    // Dividing by the summed weights rather than 1 keeps clipped and gap-filled
                    // windows from pulling values toward zero.
                    result[x + y * w] = t / sum;
                }
            }

            return result;
        }

        public static float[] filterWithBorder(float[] sourceOrig, int widthOrig, int heightOrig, float[] kern)
        {
            confirmValidFilter(kern.Length, out var kernSize, out var kn2);

            // The border adds kn2 cells on each side, so a 100x50 raster with a 5x5 kernel becomes
            // 104x54.
            int width = widthOrig + 2 * kn2;
            int height = heightOrig + 2 * kn2;

            //add a border arounf the orig array to simply get values outside the arrays
            var sourceBorder = new float[width * height];
            int x2, y2;

            for (int y = 0; y < height; y++)
            {
                // Clamping copies the nearest edge pixel into each border cell, and the corners
                // take the corner pixel.
                y2 = Math.Max(0, Math.Min(heightOrig - 1, y - kn2));
                for (int x = 0; x < width; x++)
                {
                    x2 = Math.Max(0, Math.Min(widthOrig - 1, x - kn2));
                    sourceBorder[x + y * width] = sourceOrig[x2 + y2 * widthOrig];
                }
            }

            // filterDirectly leaves the outer kn2 frame of this padded result at 0. The crop below
            // removes exactly that frame, so no zeros reach the output.
            var resultBorder = filter(sourceBorder, width, height, kern);

            //remove the decorator border
            var result = new float[sourceOrig.Length];
            for (int y = 0; y < heightOrig; y++)
                for (int x = 0; x < widthOrig; x++)
                    result[x + y * widthOrig] = resultBorder[x + kn2 + ((y + kn2) * width)];

            return result;
        }

        /// <summary>
        /// Slides the kernel over the raster without flipping it: kern[k2 + i2 * kernSize]
        /// multiplies the source at (x + k2, y + i2), and the sum goes to the window's centre cell.
        /// </summary>
        public static float[] filterDirectly(float[] source, int w, int h, float[] kern)
        {
            var result = new float[source.Length];
            confirmValidFilter(kern.Length, out var kernSize, out var kn2);

            float t;

            // Only windows that fit entirely inside the raster are visited, so the outer kn2 rows
            // and columns stay 0. If w or h is smaller than kernSize, the whole result is 0.
            for (int y = 0; y <= h - kernSize; y++)
            {
                for (int x = 0; x <= w - kernSize; x++)
                {
                    t = 0;
                    for (var i2 = 0; i2 < kernSize; i2++)
                    {
                        for (var k2 = 0; k2 < kernSize; k2++)
                        {
                            t += source[x + k2 + ((y + i2) * w)] * kern[k2 + (i2 * kernSize)];
                        }
                    }
                    result[(x + kn2) + ((y + kn2) * w)] = t;
                }
            }
            return result;
        }


        /// <summary>
        /// Creates a twodimensonal kernel based on a normalized 1D kernel, which was created c.H. on an (0,0) (line approximation). The filterfunction is NOT sampled from x (✗(✗-0,5)). Source: http://homepages.inf.ed.ac.uk/rbf/HIPR2/filtops.htm;
        /// </summary>
        /// <returns></returns>
        public static double[] create2DKernelFrom1DHuang(double[] filterLine)
        {
            // Fills each cell with the line's value at that cell's Euclidean distance from the
            // centre, reading only the taps right of the middle. Cells farther than middle get 0,
            // and the result is not renormalized. For cell offset (1,1) the distance is about
            // 1.414, so it blends taps middle+1 and middle+2 through MiscHelpers.Lerp with weight
            // 0.414.
            double[] result = new double[filterLine.Length * filterLine.Length];
            int middle = filterLine.Length / 2;

            // Distances within 1e-8 above a whole number count as exact, so on-axis cells read a
            // tap directly instead of interpolating.
            double range = 1e-8;
            for (int y = 0; y < filterLine.Length; y++)
            {
                for (int x = 0; x < filterLine.Length; x++)
                {
                    double dist = Math.Sqrt(MiscHelpers.Square(x - middle) + MiscHelpers.Square(y - middle));
                    int distLow = (int)dist;
                    double distDiff = dist - distLow;

                    double t = 0; //over limit
                    // When distLow equals middle and a fraction remains, neither branch assigns,
                    // so such cells stay 0; the corners of a 3x3 at distance about 1.414 are an
                    // example.
                    if (distLow <= middle)
                    {
                        if (distDiff < range)
                        {
                            t = filterLine[middle + distLow];
                        }
                        else if (distLow < middle)
                        {
                            t = MiscHelpers.Lerp(filterLine[middle + distLow], filterLine[middle + distLow + 1], distDiff);
                        }
                    }

                    result[x + y * filterLine.Length] = t;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates a twodimensonal kernel based on a normalized 1D kernel by multiplication (filterY*filterX). Source: http://homepages.inf.ed.ac.uk/rbf/HIPR2/filtops.htm;
        /// </summary>
        /// <returns></returns>
        public static double[] create2DKernelFrom1DMultiply(double[] filterLineX, double[] filterLineY)
        {
            // Builds the outer product, with x varying fastest. The lines may differ in length,
            // giving a rectangle filterLineX.Length wide. Two lines that each sum to 1 give a
            // kernel that sums to 1.
            double[] result = new double[filterLineX.Length * filterLineY.Length];
            for (int y = 0; y < filterLineY.Length; y++)
            {
                for (int x = 0; x < filterLineX.Length; x++)
                {
                    result[x + y * filterLineX.Length] = filterLineX[x] * filterLineY[y];
                }
            }
            return result;
        }


        public static bool isSameFilterKernel(double[] a, double[] b)
        {
            if (a.Length != b.Length) return false;
            // The tolerance is a thousandth of a's largest magnitude divided by its length: a
            // maximum of 0.5 over 25 entries allows 2e-5. Because it comes from a alone, swapping
            // the arguments can change the answer.
            double range = a.Max(v => Math.Abs(v)) / a.Length / 1000;
            for (int i = 0; i < a.Length; i++)
            {
                if (Math.Abs(a[i] - b[i]) > range)
                    return false;
            }
            return true;
        }

        public static void normalizeFilterToSum(double[] filter, double desiredSum = 1)
        {
            // Scales in place so the entries add up to desiredSum. A kernel that sums to 4 is
            // multiplied by 0.25 by default.
            double sum = filter.Sum();
            multiplyFilter(filter, desiredSum / sum);
        }

        public static void normalizeFilterToMax(double[] filter, double desiredMax = 1)
        {
            // Here the largest entry is scaled to desiredMax, so a maximum of 0.25 multiplies
            // every entry by 4 by default.
            double sum = filter.Max();
            multiplyFilter(filter, desiredMax / sum);
        }

        public static void multiplyFilter(double[] filter, double factor)
        {
            for (int i = 0; i < filter.Length; i++)
            {
                filter[i] *= factor;
            }
        }
    }
}
