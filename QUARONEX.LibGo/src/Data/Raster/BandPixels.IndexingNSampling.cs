using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class BandPixels<TPixelType, TBandData>
{
    /// <summary>
    /// Checks if the given pixel coordinate is valid for this raster
    /// </summary>
    /// <param name="x">X Pixel coordinate, in [0, Width)</param>
    /// <param name="y">Y Pixel coordinate, in [0, Height)</param>
    /// <returns>True if valid, otherwise false</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(int x, int y) => (uint)x < (uint)Size.X && (uint)y < (uint)Size.Y;

    /// <summary>
    /// Checks if the given pixel coordinate is valid for this raster
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x, 1: y) of the pixel, each in [0, Width) / [0, Height)</param>
    /// <returns>True if valid, otherwise false</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(Index2 index) => (uint)index.X < (uint)Size.X && (uint)index.Y < (uint)Size.Y;

    /// <summary>
    /// Checks if the given pixel coordinate is valid for this raster
    /// </summary>
    /// <param name="x">X Pixel coordinate, in [0, Width)</param>
    /// <param name="y">Y Pixel coordinate, in [0, Height)</param>
    /// <exception cref="IndexOutOfRangeException">When index is invalid</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(int x, int y)
    {
        // The same unsigned trick as IsValidIndex, so a negative x or y fails the test.
        if ((uint)x >= (uint)Size.X || (uint)y >= (uint)Size.Y)
        {
            ThrowHelper.ThrowIndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Checks if the given pixel coordinate is valid for this raster
    /// </summary>
    /// <param name="index">An array of 2 elements that represent the index (0: x,   1: y) of the pixel, each in [0, Width) / [0, Height)</param>
    /// <exception cref="IndexOutOfRangeException">When index is invalid</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(Index2 index)
    {
        if ((uint)index.X >= (uint)Size.X || (uint)index.Y >= (uint)Size.Y)
        {
            ThrowHelper.ThrowIndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Checks if the given range is valid of within the bounds of this raster
    /// </summary>
    /// <param name="indexExtent">The extent to check</param>
    /// <exception cref="IndexOutOfRangeException">When index is invalid</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRange(in IndexExtent indexExtent)
    {
        // End is inclusive here, since End.X must be at most Size.X - 1. An extent with Start
        // greater than End is not rejected.
        if (indexExtent.Start.X < 0
            || indexExtent.End.X >= Size.X
            || indexExtent.Start.Y < 0
            || indexExtent.End.Y >= Size.Y)
        {
            ThrowHelper.ThrowIndexOutOfRangeException();
        }
    }

    /// <summary>
    /// Tries to read a byte value
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetByte(int x, int y, out byte value)
    {
        if (IsValidIndex(x, y))
        {
            value = GetByteUnsafe(x, y);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read a byte value
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetByte(Index2 index, out byte value)
    {
        if (IsValidIndex(index))
        {
            value = GetByteUnsafe(index);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read an int value
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetInt(int x, int y, out int value)
    {
        if (IsValidIndex(x, y))
        {
            value = GetIntUnsafe(x, y);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read an int value
    /// </summary>
    /// <param name="index">index</param>
    /// <param name="value">The read value</param>
    /// <returns>True if the index is valid, otherwise false</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetInt(Index2 index, out int value)
    {
        if (IsValidIndex(index))
        {
            value = GetIntUnsafe(index);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read a float value
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetFloat(int x, int y, out float value)
    {
        if (IsValidIndex(x, y))
        {
            value = GetFloatUnsafe(x, y);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read a float value
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetFloat(Index2 index, out float value)
    {
        if (IsValidIndex(index))
        {
            value = GetFloatUnsafe(index);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read a double value
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetDouble(int x, int y, out double value)
    {
        if (IsValidIndex(x, y))
        {
            value = GetDoubleUnsafe(x, y);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Tries to read a double value
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetDouble(Index2 index, out double value)
    {
        if (IsValidIndex(index))
        {
            value = GetDoubleUnsafe(index);
            return true;
        }
        value = 0;
        return false;
    }

    /// <summary>
    /// Outside the raster the no-data value is returned instead of throwing. When the band has no
    /// no-data value, callers cannot tell such a value apart from real data.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public double GetDoubleSafe(int x, int y) =>
        IsValidIndex(x, y) ? GetDoubleUnsafe(x, y) : NoDataInfo.DoubleNoDataValue;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public float GetFloatSafe(int x, int y) =>
        IsValidIndex(x, y) ? GetFloatUnsafe(x, y) : (float)NoDataInfo.DoubleNoDataValue;

    /// <summary>
    /// Performs bilinear interpolation
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <returns>Bilinear interpolated value</returns>
    /// <seealso cref="GetBilinear(double, double, double)"/>
    public double GetBilinear(double X, double Y)
    {
        // Pixel centres sit at half-integers. X + 1 truncated gives the column to the right of the
        // sample point. For example, X = 2.3 gives col 3, which brackets the samples from columns
        // 2 and 3.
        RasterInformation S = Info;

        //geometric centers of 4 surrounding points are [x.5,y.5]
        int col = (int)(X + 1), row = (int)(Y + 1);
        double nodata = S.DoubleNoDataValue;

        // col = Width is still allowed, because then only the left-hand column is used. The same
        // holds for row = Height. Truncation toward zero maps X in (-1, 0) to col 0.
        if (col > S.Width || row > S.Height || col < 0 || row < 0)
        {
            return nodata;
        }

        // a is the weight of the left/top neighbour. For X = 2.3 and col 3, a = 0.7.
        double a = col - X, b = row - Y;

        double a1 = 1 - a, b1 = 1 - b;

        double v = 0.0, weight = 0.0, val;

        // Each corner is added only if it exists inside the raster and is not no data, so the
        // border and no-data pixels lower the total weight.
        if (col > 0 && row > 0)
        {
            val = GetDoubleUnsafe(col - 1, row - 1);
            if (val != nodata)
            {
                double area = a * b;
                v += area * val;
                weight += area;
            }
        }

        if (col < S.Width && row > 0)
        {
            val = GetDoubleUnsafe(col, row - 1);
            if (val != nodata)
            {
                double area = a1 * b;
                v += area * val;
                weight += area;
            }
        }

        if (col > 0 && row < S.Height)
        {
            val = GetDoubleUnsafe(col - 1, row);
            if (val != nodata)
            {
                double area = a * b1;
                v += area * val;
                weight += area;
            }
        }

        if (col < S.Width && row < S.Height)
        {
            val = GetDoubleUnsafe(col, row);
            if (val != nodata)
            {
                double area = a1 * b1;
                v += area * val;
                weight += area;
            }
        }

        // The result is rejected when the valid corners carry at most 0.49 of the weight, which is
        // roughly when fewer than half of them count. Otherwise the sum is renormalised by weight.
        if (weight <= 0.49)
            return nodata;

        // Dividing by the weight that was actually collected brings the result back to the scale
        // of a full interpolation. For example, v = 5 with weight 0.5 gives 10.
        return v / weight;
    }

    /// <summary>
    /// Performs bilinear interpolation
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <param name="thresh">The threshold of number of takeable pixels</param>
    /// <returns>bilinear interpolated value</returns>
    public double GetBilinear(double X, double Y, double thresh)
    {
        RasterInformation S = Info;

        //geometric centers of 4 surrounding points are [x.5,y.5]
        int col = (int)(X + 1), row = (int)(Y + 1);
        double nodata = S.DoubleNoDataValue;

        if (col > S.Width || row > S.Height || col < 0 || row < 0)
        {
            return nodata;
        }

        //bilinear interpolation
        double a = col - X, b = row - Y;

        double a1 = 1 - a, b1 = 1 - b;

        double v = 0.0, weight = 0.0, val;

        if (col > 0 && row > 0)
        {
            val = GetDoubleUnsafe(col - 1, row - 1);
            if (val != nodata)
            {
                double area = a * b;
                v += area * val;
                weight += area;
            }
        }

        if (col < S.Width && row > 0)
        {
            val = GetDoubleUnsafe(col, row - 1);
            if (val != nodata)
            {
                double area = a1 * b;
                v += area * val;
                weight += area;
            }
        }

        if (col > 0 && row < S.Height)
        {
            val = GetDoubleUnsafe(col - 1, row);
            if (val != nodata)
            {
                double area = a * b1;
                v += area * val;
                weight += area;
            }
        }

        if (col < S.Width && row < S.Height)
        {
            val = GetDoubleUnsafe(col, row);
            if (val != nodata)
            {
                double area = a1 * b1;
                v += area * val;
                weight += area;
            }
        }

        // With thresh = 0, a single valid corner of positive area is enough to give a value.
        if (weight <= thresh)
            return nodata;

        return v / weight;
    }

    /// <summary>
    /// Performs maximum value interpolation in neighborhood
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <returns>the maximum interpolated value in the neighborhood</returns>
    public double GetMaxInNeigh(double X, double Y)
    {
        RasterInformation S = Info;

        //geometric centers of 4 surrounding points are [x.5,y.5]
        int col = (int)(X + 1), row = (int)(Y + 1);
        // It uses the same corner selection as GetBilinear, but every corner that exists has to be
        // valid.
        if (col > S.Width || row > S.Height || col < 0 || row < 0)
        {
            return S.DoubleNoDataValue;
        }

        //maximum of values in neighborhood
        double max = double.MinValue, val;


        if (col > 0 && row > 0)
        {
            val = GetDoubleUnsafe(col - 1, row - 1);
            if (val != S.DoubleNoDataValue)
            {
                if (val > max)
                    max = val;
            }
            else
            {
                // A single no-data corner makes the whole result no data. The value is not skipped
                // the way it is in bilinear.
                return S.DoubleNoDataValue;
            }
        }

        if (col < S.Width && row > 0)
        {
            val = GetDoubleUnsafe(col, row - 1);
            if (val != S.DoubleNoDataValue)
            {
                if (val > max)
                    max = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }

        if (col > 0 && row < S.Height)
        {
            val = GetDoubleUnsafe(col - 1, row);
            if (val != S.DoubleNoDataValue)
            {
                if (val > max)
                    max = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }

        if (col < S.Width && row < S.Height)
        {
            val = GetDoubleUnsafe(col, row);
            if (val != S.DoubleNoDataValue)
            {
                if (val > max)
                    max = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }
        return max;
    }

    /// <summary>
    /// Performs minimum value interpolation in neighborhood
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <returns>the minimum interpolated value in the neighborhood</returns>
    public double GetMinInNeigh(double X, double Y)
    {
        RasterInformation S = Info;

        //geometric centers of 4 surrounding points are [x.5,y.5]
        int col = (int)(X + 1), row = (int)(Y + 1);
        if (col > S.Width || row > S.Height || col < 0 || row < 0)
        {
            return S.DoubleNoDataValue;
        }

        //minimum of values in neighborhood
        double min = double.MaxValue, val;


        if (col > 0 && row > 0)
        {
            val = GetDoubleUnsafe(col - 1, row - 1);
            if (val != S.DoubleNoDataValue)
            {
                if (val < min)
                    min = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }

        if (col < S.Width && row > 0)
        {
            val = GetDoubleUnsafe(col, row - 1);
            if (val != S.DoubleNoDataValue)
            {
                if (val < min)
                    min = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }

        if (col > 0 && row < S.Height)
        {
            val = GetDoubleUnsafe(col - 1, row);
            if (val != S.DoubleNoDataValue)
            {
                if (val < min)
                    min = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }

        if (col < S.Width && row < S.Height)
        {
            val = GetDoubleUnsafe(col, row);
            if (val != S.DoubleNoDataValue)
            {
                if (val < min)
                    min = val;
            }
            else
            {
                return S.DoubleNoDataValue;
            }
        }
        return min;
    }

    /// <summary>
    /// Performs bicubic interpolation performed on 16 pixel neighborhood
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <returns>The interpolated value, switched to bilinear if something doesn't apply</returns>
    public double GetBicubic(double X, double Y)
    {
        RasterInformation S = Info;

        //geometric centers of 16 surrounding points are [x.5,y.5]
        //3 _ _ _ _
        //2_ _ _ _
        //1_ _ _ _
        //0 _ _ _ _
        //  0 1 2 3
        int col, row;
        double nodata = S.DoubleNoDataValue;

        // Unlike bilinear, the base cell comes from plain truncation. The 4x4 support runs from
        // col-1 to col+2 and from row-1 to row+2.
        col = (int)X; row = (int)Y;
        // If that support would leave the raster, the code falls back to bilinear with threshold
        // 0 at the original fractional X and Y.
        if (col < 1 || col > S.Width - 3 || row < 1 || row > S.Height - 3)
        {
            return GetBilinear(X, Y, 0); //edges
        }

        double p, q, a, b, c, u, v, r1, r2, r3, AA, BB, CC;

        // p and q are the fractional offsets inside the base cell, each in [0, 1) for X and Y that
        // are not negative.
        p = X - col; q = Y - row;
        //interpolate in horizontal direction
        bool isNoData = false;

        //this takes the values on row row and peek around the columns at that row to find nearby pixels
        v = GetDoubleUnsafe(col, row - 1);
        // A no-data anchor leaves nothing to difference against, so the code drops to bilinear
        // straight away.
        if (v == nodata)
        {
            return GetBilinear(X, Y, 0);
        }

        u = GetDoubleUnsafe(col - 1, row - 1);
        isNoData |= u == nodata;
        // The neighbours are stored as differences from the anchor v, so the cubic below is
        // written relative to v and r equals v when p = 0.
        a = u - v;

        u = GetDoubleUnsafe(col + 1, row - 1);
        isNoData |= u == nodata;
        b = u - v;

        u = GetDoubleUnsafe(col + 2, row - 1);
        isNoData |= u == nodata;
        c = u - v;

        // These are the coefficients of the cubic through the points at -1, 0, 1 and 2. For a
        // linear row with a = -1, b = 1, c = 2, they give AA = 1, BB = 0, CC = 0, and so r = v +
        // p.
        AA = a * (-1.0 / 3) + b - c * (1.0 / 6);
        BB = a * 0.5 + b * 0.5;
        CC = a * (-1.0 / 6) - b * 0.5 + c * (1.0 / 6);
        r1 = v + AA * p + BB * p * p + CC * p * p * p; //first row is ready!


        v = GetDoubleUnsafe(col, row);
        isNoData |= v == nodata;
        u = GetDoubleUnsafe(col - 1, row);
        isNoData |= u == nodata;
        a = u - v;

        u = GetDoubleUnsafe(col + 1, row);
        isNoData |= u == nodata;
        b = u - v;

        u = GetDoubleUnsafe(col + 2, row);
        isNoData |= u == nodata;
        c = u - v;

        AA = a * (-1.0 / 3) + b - c * (1.0 / 6);
        BB = a * 0.5 + b * 0.5;
        CC = a * (-1.0 / 6) - b * 0.5 + c * (1.0 / 6);
        r2 = v + AA * p + BB * p * p + CC * p * p * p; //second row is ready!

        v = GetDoubleUnsafe(col, row + 1);
        isNoData |= v == nodata;
        u = GetDoubleUnsafe(col - 1, row + 1);
        isNoData |= u == nodata;
        a = u - v;

        u = GetDoubleUnsafe(col + 1, row + 1);
        isNoData |= u == nodata;
        b = u - v;

        u = GetDoubleUnsafe(col + 2, row + 1);
        isNoData |= u == nodata;
        c = u - v;

        AA = a * (-1.0 / 3) + b - c * (1.0 / 6);
        BB = a * 0.5 + b * 0.5;
        CC = a * (-1.0 / 6) - b * 0.5 + c * (1.0 / 6);
        r3 = v + AA * p + BB * p * p + CC * p * p * p;//third row is ready!

        //now the fourth row
        v = GetDoubleUnsafe(col, row + 2);
        isNoData |= v == nodata;
        u = GetDoubleUnsafe(col - 1, row + 2);
        isNoData |= u == nodata;
        a = u - v;

        u = GetDoubleUnsafe(col + 1, row + 2);
        isNoData |= u == nodata;
        b = u - v;

        u = GetDoubleUnsafe(col + 2, row + 2);
        isNoData |= u == nodata;
        c = u - v;

        AA = a * (-1.0 / 3) + b - c * (1.0 / 6);
        BB = a * 0.5 + b * 0.5;
        CC = a * (-1.0 / 6) - b * 0.5 + c * (1.0 / 6);
        double r4 = v + AA * p + BB * p * p + CC * p * p * p;//fourth row is ready!

        //subtract the original value from postions 1-4 (using cubic)
        v = r2;
        a = r1 - v;
        b = r3 - v;
        c = r4 - v;

        //now interepolate in vertical direction
        AA = a * (-1.0 / 3) + b - c * (1.0 / 6);
        BB = a * 0.5 + b * 0.5;
        CC = a * (-1.0 / 6) - b * 0.5 + c * (1.0 / 6);
        p = v + AA * q + BB * q * q + CC * q * q * q;

        //hard constraints on bicubic, as minima or maxima
        //happen in the center of the kernel even if the data
        //is fine
        if (p < NoDataInfo.PossibleMinValue)
        {
            p = NoDataInfo.PossibleMinValue;
        }
        else if(p > NoDataInfo.PossibleMaxValue)
        {
            p = NoDataInfo.PossibleMaxValue;
        }

        // This is tested after clamping, so a clamped value that lands exactly on no data also
        // forces the bilinear fallback.
        isNoData |= p == nodata;

        if (isNoData)
        {
            return GetBilinear(X, Y, 0);
        }
        return p;
    }

    /// <summary>
    /// Performs nearest neighbor interpolation
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <returns>nearest neighbor interpolated value</returns>
    public double GetNearestNeighbor(double X, double Y)
    {
        RasterInformation S = Info;
        // Values just below zero still round to index 0. For example, X = -0.4 gives (int)0.1 = 0.
        if (X < -0.5 || Y < -0.5)
        {
            return S.DoubleNoDataValue;
        }

        // Adding 0.5 and truncating rounds halves upward, which holds only for coordinates that
        // are not negative. That is why anything below -0.5 is rejected above.
        int col = (int)(X + 0.5), row = (int)(Y + 0.5);
        if (col >= S.Width || row >= S.Height)
        {
            return S.DoubleNoDataValue;
        }

        return GetDoubleUnsafe(col, row);
    }

    /// <summary>
    /// Performs safe bilinear interpolation
    /// </summary>
    /// <param name="X">double Xollow pixel coordinate X</param>
    /// <param name="Y">double Xollow pixel coordinate Y</param>
    /// <returns>safe bilinear interpolated value</returns>
    public double GetSafeBilinear(double X, double Y)
    {
        // The nearest pixel is checked first, so bilinear only runs when the nearest pixel itself
        // holds data.
        if (GetSafeNearestNeighbor(X, Y) == Info.DoubleNoDataValue)
        {
            return Info.DoubleNoDataValue;
        }
        return GetBilinear(X, Y, 0);
    }

    /// <summary>
    /// Performs safe nearest neighbor interpolation, this also allows the context coordinates to be off
    /// the raster inside, by one element, meaning that pointing to the raster left border -0.7 would still result in a valid value whereas -1.7 would not
    /// </summary>
    /// <param name="X">pixel coordinate X (PIXEL COORINATE will be rounded to find the element's index)</param>
    /// <param name="Y">pixel coordinate Y (PIXEL COORINATE will be rounded to find the element's index)</param>
    /// <returns>safe nearest neighbor interpolated value</returns>
    public double GetSafeNearestNeighbor(double X, double Y)
    {
        int col = Round.BiggerInt(X), row = Round.BiggerInt(Y);

        if (col < 0 || col >= Size.X || row < 0 || row >= Size.Y)
        {
            bool found = false;
            // One pixel of slack past the border is allowed. Points within 0.6 before the left or
            // top edge, or 0.4 past the right or bottom edge, snap to the edge pixel.
            if (col == -1 && X > -0.6)
            {
                found = true;
                col = 0;
            }
            else if (col == Size.X && X < Size.X - 0.4)
            {
                found = true;
                col = Size.X - 1;
            }

            if (row == -1 && Y > -0.6)
            {
                found = true;
                row = 0;
            }
            else if (row == Size.Y && Y < Size.Y - 0.4)
            {
                found = true;
                row = Size.Y - 1;
            }

            // When only one axis was out of range and could not be snapped, GetDoubleSafe still
            // gives no data for that coordinate.
            return found ? GetDoubleSafe(col, row) : Info.DoubleNoDataValue;
        }

        return GetDouble(col, row);
    }

    /// <summary>
    /// Tries to read the pixel value with the nearest neigbour method
    /// </summary>
    /// <returns>True when a valid value could be found (result also false if out of bounds and outside extension space)</returns>
    public bool TryGetNearestValidValue(double X, double Y, out TPixelType val)
    {
        // Rounding is done by truncating X + 0.5. Values just below -0.5 truncate to 0 and are not
        // rejected.
        int col = (int)(X + 0.5), row = (int)(Y + 0.5);
        return TryGetValidValue(col, row, out val);
    }

    /// <summary>
    /// This returns the min and max of the existing corners that GetBilinear would use. One no-data
    /// corner makes both values no data, and if no corner exists the sentinel values
    /// double.MaxValue and double.MinValue are returned.
    /// </summary>
    public MinMax GetMinMax(double X, double Y)
    {
        RasterInformation S = Info;

        //geometric centers of 4 surrounding points are [x.5,y.5]
        int col = (int)(X + 1), row = (int)(Y + 1);
        double nodata = S.DoubleNoDataValue;
        if (col > S.Width || row > S.Height || col < 0 || row < 0)
        {
            return new MinMax(nodata, nodata);
        }

        double min = double.MaxValue, max = double.MinValue, val;

        //minimum and maximum of values in neighborhood
        if (col > 0 && row > 0)
        {
            val = GetDoubleUnsafe(col - 1, row - 1);
            if (val != nodata)
            {
                if (min > val)
                    min = val;
                if (max < val)
                    max = val;
            }
            else
            {
                return new MinMax(nodata, nodata);
            }
        }

        if (col < S.Width && row > 0)
        {
            val = GetDoubleUnsafe(col, row - 1);
            if (val != nodata)
            {
                if (min > val)
                    min = val;
                if (max < val)
                    max = val;
            }
            else
            {
                return new MinMax(nodata, nodata);
            }
        }

        if (col > 0 && row < S.Height)
        {
            val = GetDoubleUnsafe(col - 1, row);
            if (val != nodata)
            {
                if (min > val)
                    min = val;
                if (max < val)
                    max = val;
            }
            else
            {
                return new MinMax(nodata, nodata);
            }
        }

        if (col < S.Width && row < S.Height)
        {
            val = GetDoubleUnsafe(col, row);
            if (val != nodata)
            {
                if (min > val)
                    min = val;
                if (max < val)
                    max = val;
            }
            else
            {
                return new MinMax(nodata, nodata);
            }
        }
        return new MinMax(min, max);
    }


    /// <summary>
    /// The kernel is centred on pixel (X, Y). Its weights are stored row by row in Kernel2D and
    /// cover FilterExtent relative to that pixel.
    /// </summary>
    public bool TryGetInterpolatedValue(FilterKernel filterKernel, int X, int Y, out double result)
    {
        double Sum = 0;
        RasterInformation S = Info;
        int width = S.Width, height = S.Height;
        int x1, y1, x2, y2;
        int pixCenterX;
        double[] kernel2D;
        int q;
        int x0, y0;//pixel coordinates in the source raster
        double val;

        // In strict mode the full kernel must fit inside the raster and every weighted pixel must
        // be valid, otherwise the result is no data and false.
        if (filterKernel.NonZeroWeightedMustBeDefined)
        {
            //hard edge and no default value constraint
            x1 = X + filterKernel.FilterExtent.Start.X;
            y1 = Y + filterKernel.FilterExtent.Start.Y;
            x2 = X + filterKernel.FilterExtent.End.X;
            y2 = Y + filterKernel.FilterExtent.End.Y;
            result = NoDataInfo.DoubleNoDataValue;

            if (x1 < 0 || y1 < 0 || x2 >= width || y2 >= height)
            {
                //fits outside the image, value will be nodataval
                return false;
            }

            kernel2D = filterKernel.Kernel2D;
            // q walks Kernel2D in step with the raster loop, so it has to advance for zero weights
            // as well.
            q = 0;

            if (NoDataInfo.HasNoDataValue)
            {
                for (y0 = y1; y0 <= y2; y0++)
                {
                    for (x0 = x1; x0 <= x2; x0++)
                    {
                        double weight = kernel2D[q];
                        if (weight != 0.0)
                        {
                            if (TryGetValidDoubleUnsafe(x0, y0, out val))
                            {
                                Sum += weight * val;
                            }
                            else
                            {
                                // Hitting a no-data pixel under a weight other than zero rejects
                                // the whole sample, and Sum is thrown away.
                                return false;
                            }
                        }
                        q++;
                    }
                }
            }
            else
            {
                for (y0 = y1; y0 <= y2; y0++)
                {
                    for (x0 = x1; x0 <= x2; x0++)
                    {
                        double weight = kernel2D[q];
                        if (weight != 0.0)
                        {
                            val = GetDoubleUnsafe(x0, y0);
                            Sum += weight * val;
                        }
                        q++;
                    }
                }
            }

            // The strict result is the raw weighted sum with no renormalisation.
            result = Sum;
            return true;
        }

        int filter = filterKernel.FilterSize.X;
        pixCenterX = filterKernel.FilterCenter.X;
        int pixCenterY = filterKernel.FilterCenter.Y;


        // In lenient mode the window is clipped to the raster, and the kernel offset q is
        // recomputed for each row from the clipped start.
        x1 = Math.Max(0, X + filterKernel.FilterExtent.Start.X);
        y1 = Math.Max(0, Y + filterKernel.FilterExtent.Start.Y);
        x2 = Math.Min(width - 1, X + filterKernel.FilterExtent.End.X);
        y2 = Math.Min(height - 1, Y + filterKernel.FilterExtent.End.Y);

        double weightSum = 0;
        kernel2D = filterKernel.Kernel2D;
        if (NoDataInfo.HasNoDataValue)
        {
            //nodata weight renormalizing
            if (filterKernel.CenterPixelMustBeDefined && !IsValidValue(X, Y))
            {
                result = 0.0;
                return false;
            }

            for (y0 = y1; y0 <= y2; y0++)
            {
                // This turns raster (x1, y0) into the kernel index. For a 3x3 kernel with centre
                // (1, 1), where x1 = X - 1 and y0 = Y, q = 1 * 3 + 0 = 3.
                q = (y0 - Y + pixCenterY) * filter + (x1 - X + pixCenterX);
                for (x0 = x1; x0 <= x2; x0++)
                {
                    double weight = kernel2D[q];
                    if (weight != 0 && TryGetValidDoubleUnsafe(x0, y0, out double pixVal))
                    {
                        Sum += weight * pixVal;
                        weightSum += weight;
                    }
                    q++;
                }
            }
        }
        else
        {
            //normal convolution, no weights renormalizing
            for (y0 = y1; y0 <= y2; y0++)
            {
                q = (y0 - Y + pixCenterY) * filter + (x1 - X + pixCenterX);
                for (x0 = x1; x0 <= x2; x0++)
                {
                    double weight = kernel2D[q];
                    if (weight != 0)
                    {
                        double pixVal = GetDoubleUnsafe(x0, y0);
                        Sum += weight * pixVal;
                        weightSum += weight;
                    }
                    q++;
                }
            }
        }

        // The sum is rescaled to the full kernel weight. For example, if half of a kernel
        // totalling 1 was valid, the sum is doubled. When weightSum is 0 the division gives
        // infinity or NaN, but the return value is then false unless MinWeightSum is below 0.
        result = Sum * (filterKernel.TotalWeightSum / weightSum);
        return weightSum > filterKernel.MinWeightSum;
    }

    /// <summary>
    /// Checks if region is empty for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="noDataVal">The no data value</param>
    /// <param name="idxFound">The index found of anything that was different (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel differs from the search value</returns>
    public bool CheckRegionEmpty(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound)
        => IsRegionEmpty(indices, x, y, Generic.FromDouble<TPixelType>(noDataVal), out idxFound);

    /// <summary>
    /// Checks if region is empty for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="noDataVal">No data value to search for</param>
    /// <param name="idxFound">The index found of anything that was different (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel differs from the search value</returns>
    public bool CheckRegionEmptySafe(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound)
        => IsRegionEmptySafe(indices, x, y, Generic.FromDouble<TPixelType>(noDataVal), out idxFound);

    /// <summary>
    /// Checks if region is full for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="noDataVal">No data value to search for</param>
    /// <param name="idxFound">The index found of a pixel equal to the search value (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel equals the search value</returns>
    public bool CheckRegionFull(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound)
        => IsRegionFull(indices, x, y, Generic.FromDouble<TPixelType>(noDataVal), out idxFound);

    /// <summary>
    /// Checks if region is full for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="noDataVal">No data value to search for</param>
    /// <param name="idxFound">The index found of a pixel equal to the search value (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel equals the search value</returns>
    public bool CheckRegionFullSafe(Index2[] indices, int x, int y, double noDataVal, out Index2 idxFound)
        => IsRegionFullSafe(indices, x, y, Generic.FromDouble<TPixelType>(noDataVal), out idxFound);

    /// <summary>
    /// Checks if region is empty for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="searchVal">No data value to search for</param>
    /// <param name="idxFound">The index found of anything that was different (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel differs from the search value</returns>
    public bool IsRegionEmpty(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound)
    {
        // Uses the checked indexer, so an offset that falls outside the raster throws. It does not
        // skip.
        foreach (var index in indices)
        {
            if (!Generic.IsEqual<TPixelType>(this[x + index.X, y + index.Y], searchVal))
            {
                idxFound = new Index2(x + index.X, y + index.Y);
                return false;
            }
        }

        // -16384 in each axis marks "not found".
        idxFound = new Index2(-16384, -16384);
        return true;
    }

    /// <summary>
    /// Checks if region is empty for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="searchVal">No data value to search for</param>
    /// <param name="idxFound">The index found of anything that was different (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel differs from the search value</returns>
    public bool IsRegionEmptySafe(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound)
    {
        foreach (var index in indices)
        {
            var ix = x + index.X;
            var iy = y + index.Y;
            // Offsets outside the raster are skipped and count as empty.
            if (TryGetValue(ix, iy, out var val) && !Generic.IsEqual<TPixelType>(val, searchVal))
            {
                idxFound = new Index2(ix, iy);
                return false;
            }
        }

        idxFound = new Index2(-16384, -16384);
        return true;
    }

    /// <summary>
    /// Checks if region is full for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="searchVal">No data value to search for</param>
    /// <param name="idxFound">The index found of a pixel equal to the search value (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel equals the search value</returns>
    public bool IsRegionFull(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound)
    {
        foreach (var index in indices)
        {
            if (Generic.IsEqual<TPixelType>(this[x + index.X, y + index.Y], searchVal))
            {
                idxFound = new Index2(x + index.X, y + index.Y);
                return false;
            }
        }

        idxFound = new Index2(-16384, -16384);
        return true;
    }

    /// <summary>
    /// Checks if region is full for given search value
    /// </summary>
    /// <param name="indices">An array of 2 elements that represent the indices (0: x, 1: y) of the pixel</param>
    /// <param name="x">The x coordinate</param>
    /// <param name="y">The y coordinate</param>
    /// <param name="searchVal">No data value to search for</param>
    /// <param name="idxFound">The index found of a pixel equal to the search value (-16384,-16384 when not found)</param>
    /// <returns>True if no pixel equals the search value</returns>
    public bool IsRegionFullSafe(Index2[] indices, int x, int y, TPixelType searchVal, out Index2 idxFound)
    {
        foreach (var index in indices)
        {
            int ix = x + index.X;
            int iy = y + index.Y;
            // Offsets outside the raster are skipped and count as not equal to the search value.
            if (TryGetValue(ix, iy, out var val) && Generic.IsEqual<TPixelType>(val, searchVal))
            {
                idxFound = new Index2(ix, iy);
                return false;
            }
        }

        idxFound = new Index2(-16384, -16384);
        return true;
    }

    /// <summary>
    /// Cuts a raster wrt a given polygon by setting all values inside (or outside) to value cutValue
    /// </summary>
    /// <param name="poly">the polygon to cut with</param>
    /// <param name="cutInside">true to cut inside the polygon, false to cut ourside</param>
    /// <param name="cutValueD">The cut value</param>
    /// <returns>Count of cut pixels</returns>
    public long CutWithPolygon(DMultiPolygon poly, bool cutInside, double cutValueD)
    {
        if (poly == null)
        {
            return 0;
        }

        RasterInformation S = Info;
        Extent extent = poly.Extent;

        TPixelType cutValue = Generic.FromDouble<TPixelType>(cutValueD);
        int minX = 0, minY = 0, maxX = S.Width - 1, maxY = S.Height - 1;
        // When cutting inside, rows and columns are limited to the polygon's pixel box. When
        // cutting outside, the whole raster is scanned.
        if (cutInside)
        {
            S.MapToPixel(extent.Min, out minX, out minY);
            S.MapToPixel(extent.Max, out maxX, out maxY);
            // The map axes can run opposite to the pixel axes, with Y often pointing down, so the
            // converted corners may come out swapped.
            MiscHelpers.SwapIfNec(ref minX, ref maxX);
            MiscHelpers.SwapIfNec(ref minY, ref maxY);

            if (minX < 0)
            {
                minX = 0;
            }
            if (minY < 0)
            {
                minY = 0;
            }

            if (maxX >= S.Width)
            {
                maxX = S.Width - 1;
            }

            if (maxY >= S.Height)
            {
                maxY = S.Height - 1;
            }
        }

        // An empty box after clamping means the polygon misses the raster.
        if (maxX - minX < 0 || maxY - minY < 0)
        {
            return 0;
        }

        int count = 0;
        List<double> cuts = new(2);

        for (var y = minY; y <= maxY; y++)
        {
            cuts.Clear();
            double my = S.PixelToMapY(y);
            // These are the X crossings of the polygon's outline with this pixel row's map Y.
            // Pairs of sorted crossings enclose the inside spans.
            int ncut = poly.getCutsAtY(ref cuts, my);
            if (cutInside && ncut <= 0)
            {
                continue;
            }

            cuts.Sort();
            int index;
            double mapx;
            if (cutInside)
            {
                // When cutting inside, the columns are narrowed to the span from the first
                // crossing to the last for this row.
                minX = S.MapToPixelX(cuts[0]);
                maxX = S.MapToPixelX(cuts[ncut - 1]);
                if (minX < 0)
                {
                    minX = 0;
                }

                if (maxX >= S.Width)
                {
                    maxX = S.Width - 1;
                }
            }

            index = 0;
            bool cutflag = false;
            for (int x = minX; x <= maxX; x++)
            {
                mapx = S.PixelToMapX(x);
                // Each crossing passed toggles inside/outside (even-odd). A pixel counts as inside
                // when the number of crossings left of its map X is odd.
                while (index < ncut && cuts[index] < mapx)
                {
                    index++;
                    cutflag = !cutflag;
                    if (index == ncut)
                    {
                        // Once past the last crossing the pixel is outside, even if an odd count
                        // of crossings would say otherwise.
                        cutflag = false;// to make sure we have no cuts bettween polygons
                    }
                }

                // With cutInside false, every pixel where the flag is false is written, including
                // rows that have no crossings.
                if (cutflag == cutInside)
                {
                    this[x, y] = cutValue;
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// This works the same as CutWithPolygon, except each cut pixel takes the Z of the polygon
    /// vertex closest to the pixel's map point instead of a fixed value.
    /// </summary>
    public long CutWithZPolygon(DMultiPolygon poly, bool cutInside)
    {
        if (poly == null)
        {
            return 0;
        }

        RasterInformation S = Info;
        Extent extent = poly.Extent;

        int minX = 0, minY = 0, maxX = S.Width - 1, maxY = S.Height - 1;
        if (cutInside)
        {
            S.MapToPixel(extent.Min, out minX, out minY);
            S.MapToPixel(extent.Max, out maxX, out maxY);
            MiscHelpers.SwapIfNec(ref minX, ref maxX);
            MiscHelpers.SwapIfNec(ref minY, ref maxY);

            if (minX < 0)
            {
                minX = 0;
            }

            if (minY < 0)
            {
                minY = 0;
            }

            if (maxX >= S.Width)
            {
                maxX = S.Width - 1;
            }

            if (maxY >= S.Height)
            {
                maxY = S.Height - 1;
            }
        }

        if (maxX - minX < 0 || maxY - minY < 0)
        {
            return 0;
        }

        int count = 0;
        List<double> cuts = new(2);

        for (int y = minY; y <= maxY; y++)
        {
            cuts.Clear();
            double my = S.PixelToMapY(y);
            int ncut = poly.getCutsAtY(ref cuts, my);
            if (cutInside && ncut <= 0)
            {
                continue;
            }

            cuts.Sort();
            if (cutInside)
            {
                minX = S.MapToPixelX(cuts[0]);
                maxX = S.MapToPixelX(cuts[ncut - 1]);
                if (minX < 0)
                {
                    minX = 0;
                }

                if (maxX >= S.Width)
                {
                    maxX = S.Width - 1;
                }
            }

            int index = 0;
            bool cutflag = false;
            for (int x = minX; x <= maxX; x++)
            {
                double mx = S.PixelToMapX(x);
                while (index < ncut && cuts[index] < mx)
                {
                    index++;
                    cutflag = !cutflag;
                    if (index == ncut)
                    {
                        cutflag = false;// to make sure we have no cuts bettween polygons
                    }
                }

                if (cutflag == cutInside)
                {
                    DVector2 pt = new(mx, my);
                    // The nearest-vertex search runs once for every cut pixel, so the cost grows
                    // with both pixel count and vertex count.
                    TPixelType cutValue = Generic.FromDouble<TPixelType>(poly.getNearestVertex(pt).Z);
                    this[x, y] = cutValue;
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Returns a lambda that does bound and validity checking for current raster band,
    /// Faster: that of actual raster band when overrideNoDataValue == null (or double.IsNan, if raster band type is floating point) else worse: for floating point bands,
    /// it tests for double.IsNan, for the rest of raster band types for overrideNoDataValue (so it's quite powerful).
    /// </summary>
    /// <param name="overrideNoDataValue"></param>
    /// <returns></returns>
    public Func<int, int, bool> GetSafeNoDataPixelChecker(double? overrideNoDataValue)
    {
        if (overrideNoDataValue != null)
        {
            TPixelType noDataVal = Generic.FromDouble<TPixelType>(overrideNoDataValue.Value);
            // A round trip through the pixel type rejects override values the type cannot hold
            // exactly. For example, 2.5 on an integer band fails.
            double back = Generic.ToDouble<TPixelType>(noDataVal);
            if (!back.Equals(overrideNoDataValue.Value))
            {
                throw new Exception("Invalid overrideNoDataValue specified for this pixelType");
            }

            // NaN never compares equal, so for a NaN override the test has to be IsNaN on the read
            // value.
            return double.IsNaN(back)
                ? ((x, y) => x < Info.Width && y < Info.Height && x >= 0 && y >= 0 && double.IsNaN(GetDouble(x, y)))
                : ((x, y) => x < Info.Width && y < Info.Height && x >= 0 && y >= 0 && Generic.IsDifferent<TPixelType>(noDataVal, this[x, y]));
        }

        // Lambdas capture this, so they read through the same block cache and must not be used
        // after Dispose or from another thread.
        return NoDataInfo.HasNoDataValue
            ? ((x, y) => x < Info.Width && y < Info.Height && x >= 0 && y >= 0 && Generic.IsValid<TPixelType>(this[x, y], NoDataInfo))
            : ((x, y) => x < Info.Width && y < Info.Height && x >= 0 && y >= 0);
    }

    /// <summary>
    /// Creates a <see cref="BandValSetter"/> for this band and the given value.
    /// </summary>
    public BandValSetter CreateBandValSetter(double val) => new BandValSetter<TPixelType, TBandData>(this, Generic.FromDouble<TPixelType>(val));

    /// <summary>
    /// Performs interpolation = value reading at a geolocated position specified using double double Xollow coords
    /// </summary>
    /// <param name="resamplingType">type of interpolation</param>
    /// <returns>interpolated value</returns>
    public Func<double, double, double> GetInterpolationFunc(ResamplingTypes resamplingType)
    {
        switch (resamplingType)
        {
            case ResamplingTypes.Bilinear:
            case ResamplingTypes.AreaResample:
                // AreaResample maps to plain bilinear, and the two area min/max variants map to
                // the 2x2 neighbourhood versions.
                return GetBilinear;
            case ResamplingTypes.Bicubic:
                return GetBicubic;
            case ResamplingTypes.MaxValueNeighbor:
            case ResamplingTypes.MaxValueAreaResample:
                return GetMaxInNeigh;
            case ResamplingTypes.MinValueNeighbor:
            case ResamplingTypes.MinValueAreaResample:
                return GetMinInNeigh;
            default:
                // Every type not listed falls back to nearest neighbour.
                return GetNearestNeighbor;
        }
    }
}
