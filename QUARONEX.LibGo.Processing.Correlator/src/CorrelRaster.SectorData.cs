using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public sealed partial class CorrelRaster
    {
        /// <summary>
        /// The sector raster of the given info: one float band of width x height cells of the info's
        /// cell size from the extent's minimum, in the project spatial reference, resampled
        /// bilinearly from the correlated band through the map-to-raster transform. With keepCache
        /// it is taken from (or added to) this raster's cache.
        /// </summary>
        public CorrelSectorRaster getSectorRaster(CorrelSectorRasterInfo correlSectorRasterInfo, bool keepCache)
        {
            using (CurrentThread.CreateLock())
            {
                if (keepCache && rDatas.TryGetValue(correlSectorRasterInfo, out DataRaster<float, SimpleBandData<float>> cached))
                    return new CorrelSectorRaster(this, correlSectorRasterInfo.untransformedCorrelation, cached);

                // The band's own no-data value is kept; without one the project's value marks the
                // cells the band does not cover.
                double chipNoData = dRasterData.NullableNoDataValue ?? noDataValue;
                var data = RasterCreator.CreateTmpRaster<float, SimpleBandData<float>>(new RasterInformation(
                    correlSectorRasterInfo.width, correlSectorRasterInfo.height, RasterPixelType.PT_FLOAT, chipNoData, 1,
                    correlSectorRasterInfo.extent.Min, new DVector2(correlSectorRasterInfo.cellsize, correlSectorRasterInfo.cellsize), spatialReference));
                data[0].SetAllTo(ProcessInfo.NoDialog, chipNoData, false);
                data[0].InsertTransformed(ProcessInfo.NoDialog, mapToRasterTransformation, dRasterData[band], ProjectionQuality.High,
                    ResamplingTypes.Bilinear, 0.5, true, data.getFullIndexExtent(), false);
                return new CorrelSectorRaster(this, correlSectorRasterInfo.untransformedCorrelation,
                    addToCacheAndReturn(correlSectorRasterInfo, data, keepCache));
            }
        }
    }
}
