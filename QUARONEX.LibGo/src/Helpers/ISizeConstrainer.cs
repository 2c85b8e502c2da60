/*
 * Declares mapping a size to an acceptable one for a given pixel type and plane count.
 */
using QUARONEX.LibGo.Raster;
using System.Drawing;

namespace QUARONEX.LibGo.Helpers;

public interface ISizeConstrainer
{
    Size getAcceptableSize(Size size, RasterPixelType pixelType, int planeCount);
}
