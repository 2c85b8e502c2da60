using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// A raster band the calculator reads, and how it is resampled onto the output grid; a
    /// negative band index leaves the band to the expression being computed.
    /// </summary>
    public sealed class RasterCalculatorParameter
    {
        public readonly DataRaster Raster;
        public readonly int BandIndex;
        public readonly ResamplingTypes ResamplingType;

        public RasterCalculatorParameter(DataRaster raster, int bandIndex, ResamplingTypes resamplingType)
        {
            Raster = raster;
            BandIndex = bandIndex;
            ResamplingType = resamplingType;
        }

        public RasterInformation RasterInfo => Raster;
    }
}
