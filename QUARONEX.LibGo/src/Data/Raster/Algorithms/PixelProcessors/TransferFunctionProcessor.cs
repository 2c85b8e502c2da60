/*
 * Remaps pixel values through a piecewise transfer function and a scale factor, then marks the
 * mask raster and reports the old and new values to the optional error updater.
 */
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.PixelProcessors;

public sealed class TransferFunctionProcessor : IPixelProcessor
{
    private readonly IBandPixels band;

    private readonly BandTransferFunction bandTransferFunction;
    private readonly PixelErrorUpdater? errorUpdater;
    private readonly IPixelProcessor? maskValSetter;
    private readonly double scaleFactor;

    public TransferFunctionProcessor(IBandPixels band, BandTransferFunction transferFunction, double scaleFactor, RasterPixels? mask,
        int?[]? maskValue, PixelErrorUpdater? errorUpdater)
    {
        this.band = band;
        this.bandTransferFunction = transferFunction;

        this.scaleFactor = scaleFactor;

        maskValSetter = SetToConstPixelProcessor.CreateSimple(mask, maskValue);
        this.errorUpdater = errorUpdater;
    }

    public RasterInformation RasterInfo => band.Info;

    public void ProcessPixel(int x, int y)
    {
        double val = band.GetDouble(x, y);
        double newVal;
        // Values outside the first and last control point X are written back unchanged and not
        // scaled. With points spanning 0..100 and scale 2, 50 maps to Transfer(50)·2 while 120
        // stays 120.
        if (val < this.bandTransferFunction.points[0].X ||
            val > this.bandTransferFunction.points[this.bandTransferFunction.points.Length - 1].X)
        {
            newVal = val;
        }
        else
        {
            newVal = this.bandTransferFunction.Transfer(val) * scaleFactor;
        }

        // Every pixel is written and reported, even when its value does not change.
        band.SetDouble(x, y, newVal);
        maskValSetter?.ProcessPixel(x, y);
        errorUpdater?.UpdateError(x, y, val, newVal);

    }
}
