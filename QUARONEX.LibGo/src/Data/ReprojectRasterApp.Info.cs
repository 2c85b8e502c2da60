using System;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data
{
    public partial class ReprojectRasterApp
    {
        /// <summary>
        /// The output grid of the reprojection the config asks for: the input (in its own or the
        /// overriding source reference system, georeferenced by its GCPs or RPC when asked)
        /// projected into the target reference system, with the config's cell size, extent (grown
        /// by the buffer in cells), NoData and bands. The backward transform maps output to input
        /// map coordinates, the forward one input to output; both are null when no transformation
        /// is needed. The best pyramid level is the input level whose cells are at most the
        /// output's.
        /// </summary>
        public static RasterInformation GetReprojectedRasterInformation(DataRaster inputRaster, ReprojectRasterConfig config,
            out ICoordTransform outgoingInverseCoordTransInfo, out ICoordTransform resultingCoordTransInfo, out int[] indexMapping, out int bestPyramidLevel)
        {
            ISpatRef sourceSpatRef = string.IsNullOrWhiteSpace(config.SourceSpatialReference) ? inputRaster.SpatRef : SpatRefHelpers.CreateFromFileOrString(config.SourceSpatialReference);
            ISpatRef targetSpatRef = string.IsNullOrWhiteSpace(config.TargetSpatialReference) ? sourceSpatRef : SpatRefHelpers.CreateFromFileOrString(config.TargetSpatialReference);
            double? noData = config.OverrideNoData ?? DataRaster.GetTransformedNoDataValue(inputRaster);

            indexMapping = (config.UsedBands != null && config.UsedBands.Any()) ? config.UsedBands.ToArray() : Enumerable.Range(0, inputRaster.BandCount).ToArray();

            RasterInformation sourceInfo = ReferenceEquals(sourceSpatRef, inputRaster.SpatRef) ? inputRaster : new RasterInformation(inputRaster, sourceSpatRef);

            ICoordTransform fw = null, bw = null;
            RasterInformation projectedInfo;
            if (config.UseGcps && sourceInfo.Gcps != null && sourceInfo.Gcps.Count > 0)
            {
                sourceInfo.GetGCPsTransforms(PointCoordTansformType.Automatic, out bw, out fw);
                if (!SpatRefHelpers.IsEqualOrCannotTransform(sourceSpatRef, targetSpatRef))
                {
                    fw = new CombinedCoordTransform(fw, SpatRefHelpers.GetReprojectionTransform(sourceSpatRef, targetSpatRef));
                    bw = new CombinedCoordTransform(SpatRefHelpers.GetReprojectionTransform(targetSpatRef, sourceSpatRef), bw);
                }
                projectedInfo = ProjectedRasterReader.CreateTransformedRasterInfo(sourceInfo, noData, fw, bw, targetSpatRef);
            }
            else
            {
                SharedUsage<ManagedRasterLevels> demUsage = null;
                try
                {
                    if (config.UseRpc && !string.IsNullOrWhiteSpace(config.RpcDem))
                        demUsage = RasterCreator.OpenRasterLevelsShared(SharedRasterLevelsPool.Default, config.RpcDem, ResamplingTypes.Automatic, NeverCreatePyramid.Instance);

                    projectedInfo = ProjectedRasterReader.GetProjectedRasterInfoIfNeededAndPossible(sourceInfo, noData, targetSpatRef, config.UseRpc,
                        demUsage?.OfferShare(), true, config.RpcDemIsGeoidal, false, out fw, out bw, out _);
                }
                finally
                {
                    demUsage?.Dispose();
                }

                projectedInfo ??= new RasterInformation(sourceInfo.Width, sourceInfo.Height, sourceInfo.PixelType, noData, sourceInfo.BandCount, sourceInfo.Origin, sourceInfo.CellSize, targetSpatRef);
            }

            outgoingInverseCoordTransInfo = bw;
            resultingCoordTransInfo = fw;

            DVector2 cellSize = config.CellSize > 0 ? new DVector2(config.CellSize, config.CellSize) : projectedInfo.CellSize;

            Extent extent = projectedInfo.Extent;
            if (config.Extent != null)
            {
                extent = config.Extent.Extent;
                if (config.Extent.SpatialReference != null && !SpatRefHelpers.IsEqualOrCannotTransform(config.Extent.SpatialReference, targetSpatRef))
                    extent = GeometryHelpers.ProjectExtent(extent, config.Extent.SpatialReference, targetSpatRef);
            }
            if (config.ExtentBuffer != 0)
                extent = extent.GetExpanded(config.ExtentBuffer * cellSize.X, config.ExtentBuffer * cellSize.Y, false);

            // The top left corner stays where it is; the last column and row cover the rest.
            int width = Math.Max(1, (int)Math.Ceiling(extent.Width / cellSize.X - 1e-9));
            int height = Math.Max(1, (int)Math.Ceiling(extent.Height / cellSize.Y - 1e-9));
            var origin = new DVector2(extent.Min.X, extent.Max.Y - height * cellSize.Y);

            double ratio = cellSize.X / projectedInfo.CellSize.X;
            bestPyramidLevel = ratio >= 2 ? (int)Math.Floor(Math.Log2(ratio)) : 0;

            return new RasterInformation(width, height, inputRaster.PixelType, noData, indexMapping.Length, origin, cellSize, targetSpatRef);
        }
    }
}
