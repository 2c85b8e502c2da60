using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public sealed partial class RasterCalculatorInputCreator
    {
        /// <summary>
        /// Asked when a parameter's raster is opened from its file path.
        /// </summary>
        public IAskToCreatePyramid AskToCreatePyramid { get; set; }

        /// <summary>
        /// The input reading band bandIndex of the parameter's raster in the target grid: through
        /// the parameter's transform or custom transformation where given, through the reprojection
        /// (or RPC) when the reference systems differ, resampled when the cells do not line up, else
        /// pixel by pixel, with the band's no-data turned into NaN unless it is the target's no-data
        /// value. A parameter given only by file path gets its raster opened once, held until this
        /// creator is disposed.
        /// </summary>
        public RasterCalculatorInput CreateInput(RasterCalculatorParameter parameter, int bandIndex)
        {
            var levels = parameter.RasterLevels;
            if (parameter.Raster == null)
            {
                var created = createdTmpInputRastersList.Find(c => c.Parameter == parameter);
                if (created == null)
                {
                    created = new CreatedTmpInputRaster(parameter, RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Shared, parameter.FilePath,
                        parameter.ResamplingType, AskToCreatePyramid ?? NeverCreatePyramid.Instance));
                    createdTmpInputRastersList.Add(created);
                }
                levels = created.TmpInputRasterLevelsUsage.OfferShare();
            }
            var raster = parameter.Raster ?? levels.Resource.GetFullRaster();
            var stats = new BandStatsProvider(raster[bandIndex], null);

            ICoordTransform bwTransform = null;
            bool ownsTransform = true;
            if (parameter.Transform != null)
            {
                bwTransform = parameter.Transform;
                ownsTransform = false;
            }
            else if (parameter.TransformInfo != null)
                bwTransform = parameter.TransformInfo.CreateBackwardTransform();
            else if (parameter.AllowRpc && raster.RpcParameters != null)
            {
                ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(raster, raster.NullableNoDataValue, TargetInfo.SpatRef, true, parameter.Dem,
                    parameter.HighQualityDemResampling, parameter.DemIsGeoidal, parameter.NoDataIfDemNoData, out var fwTransform, out bwTransform, out _);
                fwTransform?.Dispose();
            }
            else if (!SpatRefHelpers.IsEqualOrCannotTransform(TargetInfo.SpatRef, raster.SpatRef))
                bwTransform = TargetInfo.SpatRef.GetReprojectionTransform(raster.SpatRef);
            if (bwTransform != null)
            {
                return new ProjectedRasterCalculatorInput(bandIndex, raster, levels, 0, parameter.ResamplingType,
                    bwTransform, ownsTransform, raster.CellSize, stats);
            }
            if (!RasterHelpers.HasIdenticalCellSizeAndCellBorders(TargetInfo, raster))
            {
                return new ResampleRasterCalculatorInput(bandIndex, raster, levels, 0, parameter.ResamplingType, raster.CellSize, stats);
            }
            if (!raster.NullableNoDataValue.HasValue)
            {
                return new CorrectNoDataRasterCalculatorInput(bandIndex, raster, levels, 0, parameter.ResamplingType, raster.CellSize, stats);
            }
            return new WrongNoDataRasterCalculatorInput(bandIndex, raster, levels, 0, parameter.ResamplingType, raster.CellSize, stats);
        }
    }
}
