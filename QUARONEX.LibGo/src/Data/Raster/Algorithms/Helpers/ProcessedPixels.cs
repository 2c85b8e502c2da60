/*
 * Bundles pixel access for a DEM, an optional source mask and an optional error band with the
 * error scale and tolerance. It disposes them only when constructed as owner. GetErrorUpdater
 * wires the error band to the DEM's no-data value, returning null when there is no error band.
 */
using System;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public class ProcessedPixels : IDisposable
{
    public readonly bool OwnsPixels;
    public readonly IBandPixels DemRaster;
    public readonly IBandPixels ErrorRaster;
    public readonly double ErrorScale;
    public readonly double ErrorTolerance;
    public readonly RasterPixels SourceMask;

    public ProcessedPixels(IBandPixels demRaster, RasterPixels sourceMask, IBandPixels errorRaster, double errorScale, double errorTolerance, bool takePixelsOwnership = false)
    {
        this.DemRaster = demRaster;
        this.SourceMask = sourceMask;
        this.ErrorRaster = errorRaster;
        this.ErrorScale = errorScale;
        this.ErrorTolerance = errorTolerance;
        this.OwnsPixels = takePixelsOwnership;
    }


    public void Dispose()
    {
        if (this.OwnsPixels)
        {
            this.DemRaster?.Dispose();
            this.SourceMask?.Dispose();
            this.ErrorRaster?.Dispose();
        }
    }

    /// <summary>
    /// When an error band exists, DemRaster must be non-null, because its no-data value is read.
    /// </summary>
    public PixelErrorUpdater GetErrorUpdater()
    {
        if (this.ErrorRaster is null)
        {
            return null;
        }

        return new PixelErrorUpdater(this.DemRaster.Info.DoubleNoDataValue, this.ErrorRaster, this.ErrorScale, this.ErrorTolerance);
    }
}
