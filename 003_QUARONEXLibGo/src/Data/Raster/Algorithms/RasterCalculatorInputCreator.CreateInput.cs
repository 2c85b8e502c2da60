using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    public sealed partial class RasterCalculatorInputCreator
    {
        /// <summary>
        /// The input reading band bandIndex of the parameter's raster in the target grid: through
        /// the reprojection when the reference systems differ, resampled when the cells do not line
        /// up, else pixel by pixel, with the band's no-data turned into NaN unless it is the
        /// target's no-data value.
        /// </summary>
        public RasterCalculatorInput CreateInput(RasterCalculatorParameter parameter, int bandIndex)
        {
            var raster = parameter.Raster;
            var stats = new BandStatsProvider(raster[bandIndex], null);
            if (!SpatRefHelpers.IsEqualOrCannotTransform(TargetInfo.SpatRef, raster.SpatRef))
            {
                return new ProjectedRasterCalculatorInput(bandIndex, raster, null, 0, parameter.ResamplingType,
                    TargetInfo.SpatRef.GetReprojectionTransform(raster.SpatRef), true, raster.CellSize, stats);
            }
            if (!RasterHelpers.HasIdenticalCellSizeAndCellBorders(TargetInfo, raster))
            {
                return new ResampleRasterCalculatorInput(bandIndex, raster, null, 0, parameter.ResamplingType, raster.CellSize, stats);
            }
            if (!raster.NullableNoDataValue.HasValue)
            {
                return new CorrectNoDataRasterCalculatorInput(bandIndex, raster, null, 0, parameter.ResamplingType, raster.CellSize, stats);
            }
            return new WrongNoDataRasterCalculatorInput(bandIndex, raster, null, 0, parameter.ResamplingType, raster.CellSize, stats);
        }
    }
}
