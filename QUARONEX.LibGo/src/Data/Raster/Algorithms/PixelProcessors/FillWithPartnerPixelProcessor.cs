/*
 * Fills one band from a partner band plus a correction. At each pixel's map position the partner
 * is sampled bilinearly and added to a constant plane value inside a given polygon, or to an
 * interpolated value elsewhere. Pixels where no sum can be formed become no-data in the band, in
 * the error updater and in the mask.
 */
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors
{
    public sealed class FillWithPartnerPixelProcessor : IPixelProcessor
    {
        readonly IBandPixels band;
        readonly IBandPixels partner;
        readonly DMultiPolygon planePolygon;
        readonly double planeValue;
        readonly PixelErrorUpdater errorUpdater;
        readonly IInterpolator interpolator;
        readonly IPixelProcessor maskValSetter;
        readonly IPixelProcessor maskValToNoDataSetter;

        public FillWithPartnerPixelProcessor(IBandPixels band, IBandPixels partner, DMultiPolygon planePolygon, double planeValue, IInterpolator interpolator,
            RasterPixels mask, int?[] maskValue, PixelErrorUpdater errorUpdater)
        {
            this.band = band;
            this.partner = partner;
            this.planePolygon = planePolygon;
            this.planeValue = planeValue;
            this.interpolator = interpolator;
            maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
            this.errorUpdater = errorUpdater;
            if (mask != null && mask.Info.HasNoDataVal)
                maskValToNoDataSetter = SetToNoDataPixelProcessor.CreateSimple(mask);
            else
                maskValToNoDataSetter = maskValSetter;
        }

        public RasterInformation RasterInfo { get { return band.Info; } }

        public void ProcessPixel(int x, int y)
        {
            bool hasValueInputPolygon = false;
            DVector2 coord = band.Info.PixelToMap(x, y);
            double interpolatedValue = 0;
            // The partner may lie on a different grid, so it is sampled at this pixel's map
            // coordinate rather than by index.
            double partnerVal = partner.GetBilinear(partner.Info.MapToDPixelX(coord.X), partner.Info.MapToDPixelY(coord.Y));

            if (partnerVal != partner.Info.DoubleNoDataValue)
            {
                // Without a polygon every pixel uses the interpolator, which receives map
                // coordinates here; inside the polygon the constant plane value is used instead.
                if (planePolygon == null || !planePolygon.IsInsideSimple(coord))
                {
                    if (interpolator.TryGetInterpolated(coord.X, coord.Y, out interpolatedValue))
                        hasValueInputPolygon = true;
                }
                else
                {
                    interpolatedValue = planeValue;
                    hasValueInputPolygon = true;
                }

                // A partner value of 100 with plane value -3 gives 97.
                interpolatedValue = (partnerVal + interpolatedValue);
            }
            

            // The flag is false when the partner is no-data or interpolation fails, and both cases
            // set the pixel to no-data.
            if (hasValueInputPolygon)
            {
                if (errorUpdater != null)
                {
                    double origVal = band.GetDouble(x, y);
                    errorUpdater.UpdateError(x, y, origVal, interpolatedValue);
                }

                band.SetDouble(x, y, interpolatedValue);

                if (maskValSetter != null)
                    maskValSetter.ProcessPixel(x, y);
            }
            else
            {
                if (errorUpdater != null)
                    errorUpdater.SetToNoData(x, y);

                band.SetToNoData(x, y);

                if (maskValToNoDataSetter != null)
                    maskValToNoDataSetter.ProcessPixel(x, y);
            }
        }
    }
}
