/*
 * Extends IRasterReaderWriter with a trace-based layout: trace count, samples per trace, base
 * height, sample interval, depth and shot points.
 */
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster
{
    public interface ISegyRasterReaderWriter : IRasterReaderWriter
    {
        int TraceCount { get; }
        int SamplesPerTrace { get; }
        double BaseHeight { get; }
        double SampleInterval { get; }
        double Depth { get; }
        ShotPoint[] ShotPoints { get; }
    }
}
