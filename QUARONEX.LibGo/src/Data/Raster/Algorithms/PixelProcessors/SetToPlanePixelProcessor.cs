/*
 * Replaces each pixel with the height of a plane given by a normal and an offset d. A vertical ray
 * is cast from (x, y, 0) along +Z, and the reported intersection distance is written as the value;
 * where no intersection is reported, the pixel is unchanged. Old and new values go to the optional
 * error updater, and changed pixels are marked in the mask raster.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class SetToPlanePixelProcessor : IPixelProcessor
    {
        private readonly IBandPixels band;

        private readonly PixelErrorUpdater? errorUpdater;
        private readonly IPixelProcessor? maskValSetter;
        private readonly DVector3 planeNormal;
        private readonly double d;

        private SetToPlanePixelProcessor(IBandPixels band, DVector3 planeNormal, double d, RasterPixels? mask, 
            int?[]? maskValue, PixelErrorUpdater? errorUpdater)
        {
            this.band = band;
            this.RasterInfo = band.Info;

            this.planeNormal = planeNormal;
            this.d = d;

            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
        }

        public RasterInformation RasterInfo { get; }

        public static IPixelProcessor Create(IBandPixels band, DVector3 planeNormal, double d,   RasterPixels? mask, int?[]? maskValue,
            PixelErrorUpdater? errorUpdater)
        {
            return new SetToPlanePixelProcessor(band, planeNormal, d, mask, maskValue, errorUpdater);
        }

        public void ProcessPixel(int x, int y)
        {
            double distance;
            // The ray starts at pixel indices, not map coordinates, so the plane must be given in
            // pixel space. With the unit direction (0, 0, 1) the distance equals the plane's Z at
            // that pixel.
            DVector3 start = new DVector3(x, y, 0);
            DVector3 dir = new DVector3(0, 0, 1);
            if (DVector3.RayIntersectsPlane(in start, in dir, in planeNormal, d, out distance))
            {
                if (errorUpdater != null)
                {
                    double val = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, val, distance);
                }


                band.SetDouble(x, y, distance);
                maskValSetter?.ProcessPixel(x, y);
            }
        }
    }
}
