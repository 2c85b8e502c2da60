/*
 * Holds the DEM, source mask and error rasters with the error parameters. GetProcessedPixels opens
 * band 0 of the DEM and error rasters and the whole mask, and passes ownership so disposing the
 * result releases them. DiscardRasters and DisposeRasters act on the rasters themselves and skip
 * null ones.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;

public class ProcessedRaster
{
    public readonly DataRaster DemRaster;
    public readonly DataRaster ErrorRaster;
    public readonly double ErrorScale;
    public readonly double ErrorTolerance;
    public readonly DataRaster SourceMask;

    public ProcessedRaster(DataRaster demRaster, DataRaster sourceMask, DataRaster errorRaster, double errorScale, double errorTolerance)
    {
        this.DemRaster = demRaster;
        this.SourceMask = sourceMask;
        this.ErrorRaster = errorRaster;
        this.ErrorScale = errorScale;
        this.ErrorTolerance = errorTolerance;
    }


    public ProcessedPixels GetProcessedPixels()
    {
        return new ProcessedPixels(this.DemRaster?[0].GetPixels(), this.SourceMask?.GetPixels(), this.ErrorRaster?[0].GetPixels(),
            this.ErrorScale, this.ErrorTolerance, true);
    }

    public void DiscardRasters()
    {
        this.DemRaster?.Discard();
        this.SourceMask?.Discard();
        this.ErrorRaster?.Discard();
    }

    public void DisposeRasters()
    {
        this.DemRaster?.Dispose();
        this.SourceMask?.Dispose();
        this.ErrorRaster?.Dispose();
    }
}
