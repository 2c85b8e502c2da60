/*
 * Declares byte-range access to values by integer index or by bilinear sampling at fractional
 * coordinates.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public interface IToByteStretcher
{
    double getBilinear(double x, double y);
    byte getBilinearB(double x, double y);

    byte this[int x, int y] { get; }

    bool isIdentical { get; }
}
