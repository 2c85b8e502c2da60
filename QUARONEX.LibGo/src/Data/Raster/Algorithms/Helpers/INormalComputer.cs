/*
 * Declares lookup of a normal vector at integer or fractional X, Y positions, with a step that
 * defaults to 1.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public interface INormalComputer
{
    DVector3 GetNormal(int X, int Y, int step = 1);
    DVector3 GetNormal(double X, double Y, double step = 1);
}
