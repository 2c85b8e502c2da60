/*
 * Pairs a raster whose columns are traces and rows are samples with a base height, a depth and a
 * shot-point path. The sample interval is depth divided by row count; for example, 1000 over 500
 * rows gives 2. Disposing it disposes the raster.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class DataRasterSeismic : IDisposable
{
    public readonly DataRaster Raster;
    public ShotPoints ShotPoints { get; }
    public double BaseHeight { get; }
    public double Depth { get; }

    public double SampleInterval => this.Depth / this.SamplesPerTrace;
    public int TraceCount => this.Raster.Width;
    public int SamplesPerTrace => this.Raster.Height;

    public DataRasterSeismic(DataRaster raster, double baseHeight, double depth, ISpatRef? spatRef, ShotPoint[]? _shotPoints)
    {
        this.Raster = raster;
        this.BaseHeight = baseHeight;
        this.Depth = depth;
        // Without shot points, a two-point path runs from (0,0) to (last trace, last trace).
        // Raster must already be set here because TraceCount reads its width.
        if (_shotPoints == null)
        {
            _shotPoints = new ShotPoint[2];
            _shotPoints[0] = new ShotPoint(0, 0, 0);
            _shotPoints[1] = new ShotPoint(this.TraceCount - 1, this.TraceCount - 1, this.TraceCount - 1);
        }
        else
        {
            // Sorting is by trace index only.
            Array.Sort(_shotPoints);
        }
        this.ShotPoints = new ShotPoints(spatRef, _shotPoints);
    }
    public void Dispose()
    {
        this.Raster.Dispose();
    }   
}
