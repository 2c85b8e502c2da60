/*
 * Explicit interface members that forward to the public range methods. SetRange checks the bounds
 * and then calls SetRangeUnsafe, which passes the extent to Band.SetTo. The double variants first
 * convert with Generic.FromDouble.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class BandPixels<TPixelType, TBandData>
{
    void ISpan2D<TPixelType>.SetRange(in IndexExtent indexExtent, TPixelType value) => SetRange(in indexExtent, value);

    void ISpan2D<TPixelType>.SetRangeUnsafe(in IndexExtent indexExtent, TPixelType value) => SetRangeUnsafe(in indexExtent, value);

    void IPixels.SetRangeDouble(in IndexExtent indexExtent, double val) => SetRangeDouble(in indexExtent, val);

    void IPixels.SetRangeDoubleUnsafe(in IndexExtent indexExtent, double val) => SetRangeDoubleUnsafe(in indexExtent, val);

    /// <summary>
    /// Throws IndexOutOfRangeException when Start is below zero or End reaches Size on either axis.
    /// </summary>
    void ISpan2D.CheckIndexRange(in IndexExtent indexExtent) => CheckIndexRange(in indexExtent);
}
