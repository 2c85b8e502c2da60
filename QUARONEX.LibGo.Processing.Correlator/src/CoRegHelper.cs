using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Processing.Correlator
{
    /// <summary>
    /// Co-registers the correlated rasters by their correlation points.
    /// </summary>
    public static class CoRegHelper
    {
        /// <summary>
        /// For each master/slave pair of the points, fits a transform of the given type between the
        /// matched positions and writes the moved raster (the master with masterToSlave, else the
        /// slave) into the geometry of the other as "&lt;name&gt;_coreg.tif" in outputFolder, in the
        /// points' spatial reference, at its own resolution with keepResolution, else at the other's.
        /// </summary>
        public static void CoReg(ProcessInfo processInfo, List<CorrelInfo> points, string outputFolder, bool masterToSlave, bool keepResolution,
            PointCoordTansformType transformType, ResamplingTypes resamplingType, bool multiCore)
        {
            if (!multiCore)
                processInfo = processInfo.WithWorkerThreadCount(1);
            foreach (var group in points.GroupBy(p => masterToSlave ? (Moved: p.master, Reference: p.slave) : (Moved: p.slave, Reference: p.master)))
            {
                DVector2[] movedPoints = group.Select(p => masterToSlave ? p.masterMapCoord : p.slaveMapCoord.Vec2).ToArray();
                DVector2[] referencePoints = group.Select(p => masterToSlave ? p.slaveMapCoord.Vec2 : p.masterMapCoord).ToArray();
                ISpatRef spatRef = group.First().slaveMapCoord.SpatRef;
                using DataRaster source = RasterCreator.OpenRasterFromFile(group.Key.Moved, false);
                using DataRaster reference = RasterCreator.OpenRasterFromFile(group.Key.Reference, false);
                using ICoordTransform toMoved = PointCoordTransform.Create(referencePoints, movedPoints, transformType);
                using ICoordTransform toReference = PointCoordTransform.Create(movedPoints, referencePoints, transformType);
                ICoordTransform toSourceSpatRef = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(spatRef, source.SpatRef);
                ICoordTransform fromSourceSpatRef = SpatRefHelpers.GetReprojectionTransformIfNeededAndPossible(source.SpatRef, spatRef);
                // Output cells map to the moved raster's map position and from there into its own
                // spatial reference.
                using ICoordTransform outputToSource = toSourceSpatRef == null ? toMoved.CreateVersionForOtherThread() : new CombinedCoordTransform(new[] { toMoved.CreateVersionForOtherThread(), toSourceSpatRef });

                Extent extent = Extent.Empty;
                foreach (DVector2 corner in new[] { source.Extent.Min, source.Extent.Max, new DVector2(source.Extent.Min.X, source.Extent.Max.Y), new DVector2(source.Extent.Max.X, source.Extent.Min.Y) })
                {
                    DVector2 c = toReference.Transform(fromSourceSpatRef != null ? fromSourceSpatRef.Transform(corner) : corner);
                    extent.Include(c);
                }
                fromSourceSpatRef?.Dispose();
                double cellsize = keepResolution ? source.MinCellSize : reference.MinCellSize;
                var info = new RasterInformation((int)System.Math.Ceiling(extent.Width / cellsize), (int)System.Math.Ceiling(extent.Height / cellsize), source.PixelType,
                    source.NullableNoDataValue, source.BandCount, extent.Min, new DVector2(cellsize, cellsize), spatRef);
                string file = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(group.Key.Moved) + "_coreg.tif");
                processInfo.LogInfo("CoReg " + group.Key.Moved + " to " + group.Key.Reference + " with " + group.Count().ToString() + " points: " + file);
                using DataRaster target = RasterCreator.CreateRaster(file, info);
                for (int band = 0; band < source.BandCount; ++band)
                    target[band].InsertTransformed(processInfo, outputToSource, source[band], ProjectionQuality.High, resamplingType, 0.5, true, target.getFullIndexExtent(), false);
            }
        }
    }
}
