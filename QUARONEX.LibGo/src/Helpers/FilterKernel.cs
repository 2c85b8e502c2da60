/*
 * Builds 2D convolution kernels for raster filtering, either from named filter types through
 * Create or from a tab-separated text file. Each kernel keeps a row-major Kernel2D array whose
 * width and height come from an IndexExtent that must contain (0,0), and FilterCenter marks where
 * that origin sits in the array. Kernels built from two 1D lines, or found separable by
 * checkSeparable, also keep KernelX and KernelY so a caller can apply them as two passes.
 * TotalWeightSum is recomputed from Kernel2D on construction and by UpdateKernel.
 * CreateNormalizedKernel returns a new kernel scaled to sum to one and leaves the original
 * unchanged.
 */
namespace QUARONEX.LibGo.Helpers;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Indices;

public class FilterKernel
{
    /// <summary>
    /// The gradient and Laplacian factories set this true, and LoadFromFile sets it when any weight
    /// is negative; the smoothing kernels leave it false.
    /// </summary>
    public bool NonZeroWeightedMustBeDefined;
    /// <summary>
    /// False for the gradient and Laplacian kernels; LoadFromFile sets it only when both dimensions
    /// are odd, so that a true centre cell exists.
    /// </summary>
    public bool CenterPixelMustBeDefined;
    /// <summary>
    /// Every factory here passes 0.0; CreateNormalizedKernel scales it by the same factor as the
    /// weights so it stays in proportion to them.
    /// </summary>
    public double MinWeightSum;
    public readonly IndexExtent FilterExtent;
    public readonly Index2 FilterSize; // size of the filter extent.
    public readonly Index2 FilterCenter; // Center index of the filter kernel. It has a range of (0,0) to (FilterSize.X - 1, FilterSize.Y - 1)
    /// <summary>
    /// Cell (x, y) is stored at x + y * FilterSize.X. The array reference is fixed but its entries
    /// can change, and UpdateKernel refreshes the sum and separability after such edits.
    /// </summary>
    public readonly double[] Kernel2D;
    /// <summary>
    /// A rank or neighbourhood filter computed from the values under the kernel instead of its weights; null for a weighted kernel.
    /// </summary>
    public DataFilter.FilterType? NeighbourhoodFilter;

    /// <summary>
    /// Sets hasSize false for the fixed-shape types listed, which ignore any filterSize argument;
    /// every other type takes a size.
    /// </summary>
    public static void GetFilterParameters(DataFilter.FilterType filterType, out bool hasSize)
    {
        switch (filterType)
        {
            case DataFilter.FilterType.Prewitt3X:
            case DataFilter.FilterType.Prewitt3Y:
            case DataFilter.FilterType.Sobel3X:
            case DataFilter.FilterType.Sobel3Y:
            case DataFilter.FilterType.Laplacian3:
            case DataFilter.FilterType.Laplacian3Diag:
            case DataFilter.FilterType.Laplacian3Iso:
            case DataFilter.FilterType.Outliers3x3:
            case DataFilter.FilterType.Outliers5x5:
                hasSize = false;
                break;
            default:
                hasSize = true;
                break;
        }
    }

    /// <summary>
    /// filterSize, invDistExp, lat and gaussSigma are used only by the types that need them; a type
    /// not listed throws NotSupportedException. p_normalizeSum scales the weights to sum to one.
    /// </summary>
    public static FilterKernel Create(DataFilter.FilterType type, int filterSize = -1, double invDistExp = 4.0, double lat = 0.0, double gaussSigma = -1.0, bool centerPixelMustBeDefined = true, bool p_normalizeSum = false)
    {
        // Builds the kernel unnormalized through the recursive call and then rescales it. Any
        // kernel whose weights sum to zero, such as the Laplacians or the Prewitt/Sobel gradients,
        // throws in CreateNormalizedKernel.
        if (p_normalizeSum)
            return Create(type, filterSize, invDistExp, lat, gaussSigma, centerPixelMustBeDefined).CreateNormalizedKernel();
        if (DataFilter.IsNeighbourhoodFilter(type))
        {
            // The box gives the window; the band computes the filter from the window's values.
            var window = CreateBox(type == DataFilter.FilterType.Outliers3x3 ? 3 : type == DataFilter.FilterType.Outliers5x5 ? 5 : filterSize, centerPixelMustBeDefined);
            window.NeighbourhoodFilter = type;
            return window;
        }
        switch (type)
        {
            case DataFilter.FilterType.Prewitt3X:
                return CreatePrewitt3X();
            case DataFilter.FilterType.Prewitt3Y:
                return CreatePrewitt3Y();
            case DataFilter.FilterType.Sobel3X:
                return CreateSobel3X();
            case DataFilter.FilterType.Sobel3Y:
                return CreateSobel3Y();
            case DataFilter.FilterType.Laplacian3:
                return CreateLaplacian3();
            case DataFilter.FilterType.Laplacian3Diag:
                return CreateLaplacian3Diag();
            case DataFilter.FilterType.Laplacian3Iso:
                return CreateLaplacian3Iso();

            case DataFilter.FilterType.Box:
                return CreateBox(filterSize, centerPixelMustBeDefined);
            case DataFilter.FilterType.Gaussian:
                return CreateGauss(filterSize, gaussSigma, centerPixelMustBeDefined);
            case DataFilter.FilterType.GaussianAnisotrop:
                return CreateGaussAnisotrop(filterSize, lat, gaussSigma, centerPixelMustBeDefined);
            case DataFilter.FilterType.Circle:
                return CreateCircle(filterSize, centerPixelMustBeDefined);
            case DataFilter.FilterType.InverseDist:
                return CreateInvDist(filterSize, centerPixelMustBeDefined);
            case DataFilter.FilterType.InvDistSquared:
                return CreateInvDistSquared(filterSize, centerPixelMustBeDefined);
            case DataFilter.FilterType.InvDistQuad:
                return CreateInvDistQuad(filterSize, centerPixelMustBeDefined);
            case DataFilter.FilterType.InvDistCustom:
                return CreateInvDist(filterSize, invDistExp, centerPixelMustBeDefined);
        }
        throw new NotSupportedException($"Filter Type {type} is not supported.");
    }

    public static FilterKernel CreateGauss(int filterSize, double sigma, bool centerPixelMustBeDefined)
    {
        return CreateGauss(filterSize, filterSize, sigma, sigma, centerPixelMustBeDefined);
    }

    /// <summary>
    /// The extent comes from the lengths that gaussFilterLineDouble returns, not from the requested
    /// sizes, with the origin at length / 2. A 5-tap line gives -2..2, and an even 4-tap line gives
    /// -2..1.
    /// </summary>
    public static FilterKernel CreateGauss(int filterSizeX, int filterSizeY, double sigmaX, double sigmaY, bool centerPixelMustBeDefined)
    {
        var kernelX = DataFilter.gaussFilterLineDouble(filterSizeX, sigmaX);
        var kernelY = DataFilter.gaussFilterLineDouble(filterSizeY, sigmaY);
        var filterCenter = new Index2(kernelX.Length / 2, kernelY.Length / 2);
        var filterExtent = new IndexExtent(-filterCenter, new Index2(kernelX.Length - 1 - filterCenter.X, kernelY.Length - 1 - filterCenter.Y));
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernelX, kernelY);
    }

    public static FilterKernel CreateGaussAnisotrop(int filterSize, double lat, double sigmaY, bool centerPixelMustBeDefined)
    {
        if (filterSize < 0)
        {
            throw new ArgumentOutOfRangeException("filterSize");
        }
        // Even sizes round up to the next odd number: 6 gives right 3 and a size of 7.
        int right = filterSize / 2;
        filterSize = right * 2 + 1;
        // An unset sigma defaults to a third of the half-width, so size 7 gives sigma 1.
        if (sigmaY <= 0.0)
        {
            sigmaY = right / 3.0;
        }
        // Only the ratio matters here: earthScale cancels, leaving xScale = 1 / cos(lat). At lat
        // 60, cos is 0.5 and sigmaX becomes twice sigmaY, which widens the blur across longitude;
        // at lat 0 the two sigmas match.
        var earthRadius = 6378137;
        var earthScale = 2.0 * Math.PI * earthRadius / 360;
        var latScale = earthScale * Math.Cos(lat * Math.PI / 180);
        var xScale = earthScale / latScale;
        var sigmaX = xScale * sigmaY;

        var kernelX = DataFilter.gaussFilterLineDouble(filterSize, sigmaX);
        var kernelY = DataFilter.gaussFilterLineDouble(filterSize, sigmaY);
        // The extent is fixed at ±right while both lines come from gaussFilterLineDouble, so the
        // constructor throws if that helper returns any length other than filterSize.
        var filterExtent = new IndexExtent(-right, -right, right, right);
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernelX, kernelY);
    }

    public static FilterKernel CreateCircle(int filterSize, bool centerPixelMustBeDefined)
    {
        if (filterSize < 0)
        {
            throw new ArgumentOutOfRangeException("filterSize");
        }
        int right = filterSize / 2;
        filterSize = right * 2 + 1;
        var kernel = new double[filterSize * filterSize];

        // A cell counts when dx² + dy² ≤ right² + right. For size 5, right is 2 and the bound is
        // 6: offset (2,1) at 5 is inside, the corner (2,2) at 8 is outside, which leaves 21 cells
        // of weight 1/21.
        var max = (right + 1) * right; // +1 because diagonals should be included.

        var sum = 0.0;
        for (int y = 0; y < filterSize; ++y)
        {
            for (int x = 0; x < filterSize; ++x)
            {
                var k = (x - right) * (x - right) + (y - right) * (y - right) <= max ? 1 : 0;
                sum += k;
                kernel[x + y * filterSize] = k;
            }
        }
        // Dividing by the cell count makes the weights sum to one; sum is at least one because the
        // centre cell always passes the test.
        for (int i = 0; i < kernel.Length; ++i)
        {
            kernel[i] /= sum;
        }

        var filterExtent = new IndexExtent(-right, -right, right, right);
        // Passing false skips the separability check, so a circle kernel is never split into two
        // passes.
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernel, false);
    }

    public static FilterKernel CreateBox(int filterSize, bool centerPixelMustBeDefined)
    {
        if (filterSize < 0)
        {
            throw new ArgumentOutOfRangeException("filterSize");
        }
        // Rounds up to an odd size: 4 and 5 both give 5, and 0 gives 1.
        filterSize = filterSize / 2 * 2 + 1;
        return CreateBox(filterSize, filterSize, centerPixelMustBeDefined);
    }

    /// <summary>
    /// Each axis gets equal weights of 1/n, so the product kernel sums to one. No rounding happens
    /// in this overload, and an even size puts the origin at n / 2, giving an extent of -2..1 for n
    /// = 4.
    /// </summary>
    public static FilterKernel CreateBox(int filterSizeX, int filterSizeY, bool centerPixelMustBeDefined)
    {
        var kernelX = new double[filterSizeX];
        var kernelXValue = 1.0 / kernelX.Length;
        for (int i = 0; i < kernelX.Length; ++i)
        {
            kernelX[i] = kernelXValue;
        }

        var kernelY = new double[filterSizeY];
        var kernelYValue = 1.0 / kernelY.Length;
        for (int i = 0; i < kernelY.Length; ++i)
        {
            kernelY[i] = kernelYValue;
        }

        var center = new Index2(kernelX.Length / 2, kernelY.Length / 2);
        var filterExtent = new IndexExtent(-center, new Index2(kernelX.Length - 1 - center.X, kernelY.Length - 1 - center.Y));
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernelX, kernelY);
    }

    public static FilterKernel CreateInvDist(int filterSize, double exp, bool centerPixelMustBeDefined)
    {
        // Exponents 1, 2 and 4 use the dedicated factories. The exponent-1 factory gives the
        // centre a weight of 2, where the general branch below uses 4.
        if (exp == 1)
        {
            return CreateInvDist(filterSize, centerPixelMustBeDefined);
        }
        else if (exp == 2)
        {
            return CreateInvDistSquared(filterSize, centerPixelMustBeDefined);
        }
        else if (exp == 4)
        {
            return CreateInvDistQuad(filterSize, centerPixelMustBeDefined);
        }
        else
        {
            if (filterSize < 0)
            {
                throw new ArgumentOutOfRangeException("filterSize");
            }
            int right = filterSize / 2;
            filterSize = right * 2 + 1;
            var kernel = new double[(filterSize) * (filterSize)];

            // The term below is the squared distance, so raising it to exp/2 gives 1 / d^exp. With
            // exp 3, an orthogonal neighbour weighs 1 and a diagonal 2^-1.5 ≈ 0.354 before
            // normalising.
            exp = exp * 0.5;
            var center = right;

            var sum = 0.0;
            for (int y = 0; y < filterSize; ++y)
            {
                for (int x = 0; x < filterSize; ++x)
                {
                    double k;
                    if (x == center && y == center)
                    {
                        // The distance is zero at the centre, so the centre gets a fixed weight
                        // instead of a division by zero.
                        k = 4.0;
                    }
                    else
                    {
                        k = Math.Pow(1.0 / ((x - center) * (x - center) + (y - center) * (y - center)), exp);
                    }
                    sum += k;
                    kernel[x + y * filterSize] = k;
                }
            }
            for (int i = 0; i < kernel.Length; ++i)
            {
                kernel[i] /= sum;
            }

            var filterExtent = new IndexExtent(-right, -right, right, right);
            return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernel, false);
        }
    }

    public static FilterKernel CreateInvDistQuad(int filterSize, bool centerPixelMustBeDefined)
    {
        if (filterSize < 0)
        {
            throw new ArgumentOutOfRangeException("filterSize");
        }
        int right = filterSize / 2;
        filterSize = right * 2 + 1;
        var kernel = new double[(filterSize) * (filterSize)];

        var center = right;

        var sum = 0.0;
        for (int y = 0; y < filterSize; ++y)
        {
            for (int x = 0; x < filterSize; ++x)
            {
                double k;
                if (x == center && y == center)
                {
                    // For size 3 the raw weights are 4 at the centre, 1 for orthogonal neighbours
                    // and 0.25 for diagonals. They sum to 9, so the centre ends at 4/9 ≈ 0.44.
                    k = 4.0;
                }
                else
                {
                    k = 1.0 / ((x - center) * (x - center) + (y - center) * (y - center));
                    k = k * k;
                }
                sum += k;
                kernel[x + y * filterSize] = k;
            }
        }
        for (int i = 0; i < kernel.Length; ++i)
        {
            kernel[i] /= sum;
        }

        var filterExtent = new IndexExtent(-right, -right, right, right);
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernel, false);
    }

    public static FilterKernel CreateInvDistSquared(int filterSize, bool centerPixelMustBeDefined)
    {
        if (filterSize < 0)
        {
            throw new ArgumentOutOfRangeException("filterSize");
        }
        int right = filterSize / 2;
        filterSize = right * 2 + 1;
        var kernel = new double[(filterSize) * (filterSize)];

        var center = right;

        var sum = 0.0;
        for (int y = 0; y < filterSize; ++y)
        {
            for (int x = 0; x < filterSize; ++x)
            {
                double k;
                if (x == center && y == center)
                {
                    // For size 3 the raw weights are 4 at the centre, 1 for orthogonal neighbours
                    // and 0.5 for diagonals. They sum to 10, so the centre ends at 0.4.
                    k = 4.0;
                }
                else
                {
                    k = 1.0 / ((x - center) * (x - center) + (y - center) * (y - center));
                }
                sum += k;
                kernel[x + y * filterSize] = k;
            }
        }
        for (int i = 0; i < kernel.Length; ++i)
        {
            kernel[i] /= sum;
        }

        var filterExtent = new IndexExtent(-right, -right, right, right);
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernel, false);
    }

    public static FilterKernel CreateInvDist(int filterSize, bool centerPixelMustBeDefined)
    {
        int right = filterSize / 2;
        filterSize = right * 2 + 1;
        var kernel = new double[(filterSize) * (filterSize)];

        var center = right;

        var sum = 0.0;
        for (int y = 0; y < filterSize; ++y)
        {
            for (int x = 0; x < filterSize; ++x)
            {
                double k;
                if (x == center && y == center)
                {
                    // For size 3 the raw weights are 2 at the centre, 1 for orthogonal neighbours
                    // and 1/√2 ≈ 0.707 for diagonals, about 8.83 in total before normalising.
                    k = 2.0;
                }
                else
                {
                    k = Math.Sqrt(1.0 / ((x - center) * (x - center) + (y - center) * (y - center)));
                }
                sum += k;
                kernel[x + y * filterSize] = k;
            }
        }
        for (int i = 0; i < kernel.Length; ++i)
        {
            kernel[i] /= sum;
        }

        var filterExtent = new IndexExtent(-right, -right, right, right);
        return new FilterKernel(false, centerPixelMustBeDefined, 0.0, filterExtent, kernel, false);
    }

    /// <summary>
    /// The gradient kernels pass X and Y lines whose product forms the 3×3 kernel. Their weights
    /// sum to zero and include negatives, so every nonzero-weighted cell must be defined while the
    /// centre need not be.
    /// </summary>
    public static FilterKernel CreatePrewitt3X()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 1, 0, -1 }, new double[] { 1, 1, 1 });
    }

    public static FilterKernel CreatePrewitt3Y()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 1, 1, 1 }, new double[] { 1, 0, -1 });
    }

    /// <summary>
    /// Same layout as Prewitt, but the smoothing line gives the middle row or column a weight of 2.
    /// </summary>
    public static FilterKernel CreateSobel3X()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 1, 0, -1 }, new double[] { 1, 2, 1 });
    }

    public static FilterKernel CreateSobel3Y()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 1, 2, 1 }, new double[] { 1, 0, -1 });
    }

    /// <summary>
    /// A 2×2 kernel whose extent of 0..1 puts the origin at the top-left cell rather than at a
    /// centre.
    /// </summary>
    public static FilterKernel CreateRobertsCross2X()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(0, 0, 1, 1), new double[] { 1, 0, 0, -1 }, false);
    }

    public static FilterKernel CreateRobertsCross2Y()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(0, 0, 1, 1), new double[] { 0, 1, -1, 0 }, false);
    }

    /// <summary>
    /// Every Laplacian here sums to zero; for Iso, 4·0.25 + 4·0.5 − 3 = 0. CreateNormalizedKernel
    /// therefore rejects them.
    /// </summary>
    public static FilterKernel CreateLaplacian3()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 0, 1, 0, 1, -4, 1, 0, 1, 0 }, false);
    }

    public static FilterKernel CreateLaplacian3Diag()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 1, 1, 1, 1, -8, 1, 1, 1, 1 }, false);
    }

    public static FilterKernel CreateLaplacian3Iso()
    {
        return new FilterKernel(true, false, 0.0, new IndexExtent(-1, -1, 1, 1), new double[] { 0.25, 0.5, 0.25, 0.5, -3, 0.5, 0.25, 0.5, 0.25 }, false);
    }

    /// <summary>
    /// Reads tab-separated rows of invariant-culture numbers and skips blank lines; every row must
    /// have the same number of columns. SaveToFile writes this same format.
    /// </summary>
    public static FilterKernel LoadFromFile(string file)
    {
        using (var fh = FS.OpenFile(file))
        {
            var sr = new StreamReader(fh.Stream);
            string line;
            int rowCount = 0;
            int columnCount = -1;
            var kernel = new List<double>();
            while ((line = sr.ReadLine()) != null)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    var strRow = line.Split("\t", StringSplitOptions.RemoveEmptyEntries);
                    if (columnCount == -1)
                    {
                        columnCount = strRow.Length;
                    }
                    else if (columnCount != strRow.Length)
                    {
                        throw new Exception("Not all lines have the same number of entries.");
                    }
                    // double.Parse throws on any entry that is not a number.
                    kernel.AddRange(strRow.Select(k => double.Parse(k, NumberFormatInfo.InvariantInfo)));
                    ++rowCount;
                }
            }

            if (rowCount <= 0 || columnCount <= 0)
            {
                throw new Exception("Invalid number of rows/columns.");
            }

            // The origin is placed at size / 2 on each axis: 3 columns give -1..1 and 4 columns
            // give -2..1. A saved kernel whose origin lies elsewhere, such as the 0..1 Roberts
            // extent, comes back with its origin moved to -1..0.
            var left = columnCount / 2;
            var top = rowCount / 2;
            var right = columnCount - 1 - left;
            var bottom = rowCount - 1 - top;

            var kernelArr = kernel.ToArray();
            var hasNegatives = kernelArr.Any(w => w < 0);
            // A true centre exists only when both dimensions are odd.
            var centerDefined = left == right && top == bottom;

            // Passing true requests the separability check, so a loaded kernel that factors into
            // two lines gains KernelX and KernelY.
            return new FilterKernel(hasNegatives, centerDefined, 0.0, new IndexExtent(-left, -top, right, bottom), kernelArr, true);
        }
    }

    /// <summary>
    /// The sum of all Kernel2D entries; it is zero for the gradient and Laplacian kernels.
    /// </summary>
    public double TotalWeightSum { get; private set; }
    /// <summary>
    /// When true, KernelX and KernelY hold lines whose product reproduces Kernel2D.
    /// </summary>
    public bool IsSeparable { get; private set; }
    public double[] KernelX { get; private set; }
    public double[] KernelY { get; private set; }

    /// <summary>
    /// Checks the extent and the array length, then lets UpdateKernel compute the sum. If
    /// checkSeparable is set and both sides are wider than one cell, UpdateKernel also tries to
    /// factor the kernel.
    /// </summary>
    public FilterKernel(bool nonZeroWeightedMustBeDefined, bool centerPixelMustBeDefined, double minWeightSum, IndexExtent filterExtent, double[] kernel2D, bool checkSeparable)
    {
        this.NonZeroWeightedMustBeDefined = nonZeroWeightedMustBeDefined;
        this.CenterPixelMustBeDefined = centerPixelMustBeDefined;
        this.MinWeightSum = minWeightSum;
        if (!filterExtent.Contains(Index2.Zero))
        {
            throw new Exception("The filter extent must contain (0,0).");
        }
        this.FilterExtent = filterExtent;
        this.FilterSize = this.FilterExtent.Size;
        // Throws unless width × height equals the array length, for example 9 entries for an
        // extent of -1..1 on both axes.
        if (this.FilterSize.X * this.FilterSize.Y != kernel2D.Length)
        {
            throw new Exception("2D Kernel Array does not match specified FilterRadius");
        }
        // Negating the extent start gives the array position of (0,0): a start of (-2,-1) means a
        // centre of (2,1).
        this.FilterCenter = -this.FilterExtent.Start;
        this.Kernel2D = kernel2D;

        this.UpdateKernel(checkSeparable);
    }

    public FilterKernel(bool nonZeroWeightedMustBeDefined, bool centerPixelMustBeDefined, double minWeightSum, IndexExtent filterExtent, double[] filterLineX, double[] filterLineY)
    {
        this.NonZeroWeightedMustBeDefined = nonZeroWeightedMustBeDefined;
        this.CenterPixelMustBeDefined = centerPixelMustBeDefined;
        this.MinWeightSum = minWeightSum;
        if (!filterExtent.Contains(Index2.Zero))
        {
            throw new Exception("The filter extent must contain (0,0).");
        }
        this.FilterExtent = filterExtent;
        this.FilterSize = this.FilterExtent.Size;
        if (this.FilterSize.X != filterLineX.Length ||
            this.FilterSize.Y != filterLineY.Length)
        {
            throw new Exception("2D Kernel Array does not match specified FilterRadius");
        }
        this.FilterCenter = -this.FilterExtent.Start;
        // A one-row or one-column kernel keeps its lines but is not flagged as separable.
        this.IsSeparable = this.FilterSize.X > 1 && this.FilterSize.Y > 1;
        this.KernelX = filterLineX;
        this.KernelY = filterLineY;
        // Kernel2D is built from the two lines through create2DKernelFrom1DMultiply, and its sum
        // is taken from that product.
        this.Kernel2D = DataFilter.create2DKernelFrom1DMultiply(filterLineX, filterLineY);
        this.TotalWeightSum = this.Kernel2D.Sum();
    }

    /// <summary>
    /// Takes precomputed values with no validation or recomputation; CreateNormalizedKernel uses it
    /// and passes a sum it already knows to be 1.
    /// </summary>
    private FilterKernel(bool nonZeroWeightedMustBeDefined, bool centerPixelMustBeDefined, double minWeightSum, double totalWeightSum, IndexExtent filterExtent, double[] kernel2D, bool isSeparable, double[] kernelX, double[] kernelY)
    {
        this.NonZeroWeightedMustBeDefined = nonZeroWeightedMustBeDefined;
        this.CenterPixelMustBeDefined = centerPixelMustBeDefined;
        this.MinWeightSum = minWeightSum;
        this.TotalWeightSum = totalWeightSum;
        this.FilterExtent = filterExtent;
        this.FilterSize = this.FilterExtent.Size;
        this.FilterCenter = -this.FilterExtent.Start;
        this.Kernel2D = kernel2D;
        this.IsSeparable = isSeparable;
        this.KernelX = kernelX;
        this.KernelY = kernelY;
    }

    /// <summary>
    /// Call this after changing Kernel2D entries in place. When checkSeparable is false, or the
    /// kernel is one cell wide or high, it clears KernelX and KernelY.
    /// </summary>
    public void UpdateKernel(bool checkSeparable)
    {
        this.TotalWeightSum = this.Kernel2D.Sum();
        if (checkSeparable && this.FilterSize.X > 1 && this.FilterSize.Y > 1)
        {
            this.checkSeparable();
        }
        else
        {
            this.IsSeparable = false;
            this.KernelX = null;
            this.KernelY = null;
        }
    }

    /// <summary>
    /// Takes the centre row as the X candidate and the centre column as the Y candidate, multiplies
    /// them, then scales so the largest-magnitude cell matches Kernel2D, because the centre weight
    /// is counted in both lines. For a 3×3 box of 1/9 each, the product is 1/81 and the factor is
    /// 9. Y becomes all 1s, so X·Y gives back 1/9.
    /// </summary>
    private void checkSeparable()
    {
        var possibleKernelX = new double[this.FilterSize.X];
        for (int i = 0; i < possibleKernelX.Length; ++i)
        {
            possibleKernelX[i] = this.Kernel2D[this.FilterCenter.Y * this.FilterSize.X + i];
        }
        var possibleKernelY = new double[this.FilterSize.Y];
        for (int i = 0; i < possibleKernelY.Length; ++i)
        {
            possibleKernelY[i] = this.Kernel2D[i * this.FilterSize.X + this.FilterCenter.X];
        }
        var fullKernel = DataFilter.create2DKernelFrom1DMultiply(possibleKernelX, possibleKernelY);
        var indexMax = -1;
        var valMax = 0.0;
        for (int i = 0; i < fullKernel.Length; ++i)
        {
            var absVal = Math.Abs(fullKernel[i]);
            if (indexMax < 0 || absVal > valMax)
            {
                valMax = absVal;
                indexMax = i;
            }
        }
        var faktor = this.Kernel2D[indexMax] / fullKernel[indexMax];
        for (int i = 0; i < fullKernel.Length; ++i)
        {
            fullKernel[i] *= faktor;
        }
        // Only Y is scaled, so the stored lines multiply to the scaled fullKernel that is compared
        // below.
        for (int i = 0; i < possibleKernelY.Length; ++i)
        {
            possibleKernelY[i] *= faktor;
        }
        // If the candidates do not reproduce the kernel, it is treated as not separable and the
        // lines are dropped.
        if (DataFilter.isSameFilterKernel(fullKernel, this.Kernel2D))
        {
            this.IsSeparable = true;
            this.KernelX = possibleKernelX;
            this.KernelY = possibleKernelY;
        }
        else
        {
            this.IsSeparable = false;
            this.KernelX = null;
            this.KernelY = null;
        }
    }

    public FilterKernel CreateNormalizedKernel()
    {
        // Zero-sum kernels, such as the Laplacians and gradients, cannot be scaled to sum to one.
        if (this.TotalWeightSum == 0.0)
        {
            throw new Exception("This Kernel cannot be normalized.");
        }
        var factor = 1.0 / this.TotalWeightSum;

        var newKernel2D = new double[this.Kernel2D.Length];
        for (int i = 0; i < newKernel2D.Length; ++i)
        {
            newKernel2D[i] = factor * this.Kernel2D[i];
        }

        double[] newKernelX = null;
        double[] newKernelY = null;

        if (this.IsSeparable)
        {
            // X is copied unscaled and only Y takes the factor, so their product carries the
            // factor exactly once.
            newKernelX = new double[this.KernelX.Length];
            for (int i = 0; i < newKernelX.Length; ++i)
            {
                newKernelX[i] = this.KernelX[i];
            }

            newKernelY = new double[this.KernelY.Length];
            for (int i = 0; i < newKernelY.Length; ++i)
            {
                newKernelY[i] = factor * this.KernelY[i];
            }
        }

        // MinWeightSum is scaled along with the weights. The sum is set to 1.0 directly instead of
        // being recomputed.
        return new FilterKernel(this.NonZeroWeightedMustBeDefined, this.CenterPixelMustBeDefined, this.MinWeightSum * factor, 1.0,
            this.FilterExtent, newKernel2D, this.IsSeparable, newKernelX, newKernelY);
    }

    /// <summary>
    /// Writes one tab-separated line per kernel row using invariant-culture numbers, which
    /// LoadFromFile reads back; the extent origin is not saved.
    /// </summary>
    public void SaveToFile(string file)
    {
        var kernel = this.Kernel2D;
        using (var fh = FS.CreateFile(file))
        {
            using (var sr = new StreamWriter(fh.Stream))
            {
                for (int y = 0; y < this.FilterSize.Y; ++y)
                {
                    sr.WriteLine(string.Join("\t", kernel.Skip(y * this.FilterSize.X).Take(this.FilterSize.X).Select(k => k.ToString(NumberFormatInfo.InvariantInfo))));
                }
            }
        }
    }
}
