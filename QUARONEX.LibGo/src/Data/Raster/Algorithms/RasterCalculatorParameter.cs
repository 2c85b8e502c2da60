using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    /// <summary>
    /// A raster band the calculator reads, and how it is brought onto the output grid; a negative
    /// band index leaves the band to the expression being computed. The raster is given, or named
    /// by FilePath and opened when the calculator is created. ParameterName names the value in the
    /// expressions. The band is read through Transform (output to input coordinates) where given,
    /// else through the backward transform of TransformInfo, else reprojected (through the RPC, on
    /// the DEM, where AllowRpc is set and the raster has one); RasterLevels lets a pyramid level be
    /// read for a coarser output level.
    /// </summary>
    public sealed class RasterCalculatorParameter
    {
        public DataRaster Raster { get; set; }
        public string FilePath { get; set; }
        public int BandIndex { get; set; }
        public ResamplingTypes ResamplingType { get; set; }
        public string ParameterName { get; set; }
        public PointCoordTransformInfo TransformInfo { get; set; }
        public ICoordTransform Transform { get; set; }
        public bool AllowRpc { get; set; }
        public SharedUsageOffer<ManagedRasterLevels> Dem { get; set; }
        public bool HighQualityDemResampling { get; set; }
        public bool DemIsGeoidal { get; set; }
        public bool NoDataIfDemNoData { get; set; }
        public SharedUsageOffer<ManagedRasterLevels> RasterLevels { get; set; }

        private RasterInformation fileRasterInfo;

        public RasterCalculatorParameter()
        {
        }

        public RasterCalculatorParameter(DataRaster raster, int bandIndex, ResamplingTypes resamplingType, string parameterName = null,
            PointCoordTransformInfo transformInfo = null, ICoordTransform transform = null, bool allowRpc = false, SharedUsageOffer<ManagedRasterLevels> dem = null,
            bool highQualityDemResampling = false, bool demIsGeoidal = false, bool noDataIfDemNoData = false, SharedUsageOffer<ManagedRasterLevels> rasterLevels = null)
        {
            Raster = raster;
            FilePath = raster?.FilePath;
            BandIndex = bandIndex;
            ResamplingType = resamplingType;
            ParameterName = parameterName;
            TransformInfo = transformInfo;
            Transform = transform;
            AllowRpc = allowRpc;
            Dem = dem;
            HighQualityDemResampling = highQualityDemResampling;
            DemIsGeoidal = demIsGeoidal;
            NoDataIfDemNoData = noDataIfDemNoData;
            RasterLevels = rasterLevels;
        }

        public RasterInformation RasterInfo => Raster ?? (fileRasterInfo ??= RasterCreator.OpenRasterInfo(FilePath));
    }
}
