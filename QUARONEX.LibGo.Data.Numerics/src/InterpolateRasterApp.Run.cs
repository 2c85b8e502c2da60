/*
 * Turns a point layer into 3D sample points, creates a one-band raster around them, sorts the
 * points into square blocks of cells and fills the raster one block at a time. The point list is
 * built and may be thinned before anything depends on its count. The block array is handed whole
 * to every InterpolateForGroup call, so each call can reach neighbouring blocks' points, and all
 * blocks write through one pixel accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Numerics
{
    public partial class InterpolateRasterApp
    {
        /// <summary>
        /// Creates a one-band raster of CellSize over Extent (the points' extent when none is given)
        /// in the points' spatial reference, splits its cells into square groups of about
        /// GroupPointCount points each and interpolates every group from its own and neighbouring
        /// groups' points.
        /// </summary>
        protected override RasterAppResult RunInternal(ProcessInfo processInfo)
        {
            // The table is read only for its spatial reference, which the new raster takes over.
            var table = Points.Get();
            var points = new List<DVector3>();
            foreach (var feature in Points.Features)
            {
                // Geometries other than points and multipoints yield no points, so such features
                // add nothing.
                IEnumerable<DPoint> featurePoints = feature.Geometry switch
                {
                    DPoint point => [point],
                    DMultiPoint multiPoint => multiPoint.EnumeratePoints(),
                    _ => []
                };
                // A null height drops the whole feature, including every point of a multipoint.
                if (HeightColumn != null && feature.IsNull(HeightColumn))
                    continue;

                foreach (var point in featurePoints)
                {
                    var vec = point.Vec3;
                    // Without a height column each point keeps its own Z.
                    if (HeightColumn != null)
                        vec.Z = Convert.ToDouble(feature[HeightColumn]);
                    points.Add(vec);
                }
            }

            // removeClosePoints divides by the tolerance, so it runs only when the tolerance is
            // positive.
            if (InterpolationMethod == InterpolationMethod.TPS && CleaningTolerance > 0)
                points = removeClosePoints(points, CleaningTolerance);

            // Thinning always keeps the first point, so this throws only when no feature gave a
            // point.
            if (points.Count == 0)
                throw new InvalidOperationException("The point layer holds no points to interpolate.");

            var extent = Extent?.Extent ?? new Extent(points.Select(p => p.getVec2()));
            // Partial cells round up, and a zero-size extent still gives one cell: a width of 10.5
            // with CellSize 2 is Ceiling(5.25) = 6 columns.
            int width = Math.Max(1, (int)Math.Ceiling(extent.Width / CellSize));
            int height = Math.Max(1, (int)Math.Ceiling(extent.Height / CellSize));
            var info = new RasterInformation(width, height, RasterPixelType, null, 1, extent.Min, new DVector2(CellSize, CellSize), table.DestSpatRef);
            var raster = RasterCreator.CreateRaster(OutputRasterPath, info, RasterCreationOptions);

            // square groups holding GroupPointCount points on average
            int groupSize = Math.Max(1, (int)Math.Ceiling(Math.Sqrt((double)width * height * GroupPointCount / points.Count)));
            // With 100×50 cells, 1000 points and GroupPointCount 20, groupSize is Sqrt(100) = 10,
            // which gives a 10×5 array; the block counts use rounding-up integer division.
            var groups = new InterpolationGroup[(width + groupSize - 1) / groupSize, (height + groupSize - 1) / groupSize];
            for (int i = 0; i < groups.GetLength(0); i++)
            {
                for (int j = 0; j < groups.GetLength(1); j++)
                {
                    // Edge blocks are clipped to the raster with inclusive bounds: width 25 and
                    // groupSize 10 give column ranges 0–9, 10–19 and 20–24.
                    groups[i, j] = new InterpolationGroup(new Index2(i, j), new IndexExtent(i * groupSize, j * groupSize,
                        Math.Min(width, (i + 1) * groupSize) - 1, Math.Min(height, (j + 1) * groupSize) - 1));
                }
            }

            // points outside the raster go to the nearest border group
            foreach (var point in points)
            {
                // Clamping also catches points on the far edge, whose pixel index equals width or
                // height.
                var idx = info.MapToPixel(point.X, point.Y);
                groups[Math.Clamp(idx.X, 0, width - 1) / groupSize, Math.Clamp(idx.Y, 0, height - 1) / groupSize].AddPoint(point);
            }

            using (var pixels = raster.GetPixels())
            {
                // On cancel the loops stop, and the raster is still returned with the remaining
                // blocks not interpolated.
                for (int i = 0; i < groups.GetLength(0) && !processInfo.Canceled; i++)
                {
                    for (int j = 0; j < groups.GetLength(1) && !processInfo.Canceled; j++)
                    {
                        InterpolateForGroup(processInfo, i, j, pixels[0], groups);
                    }
                }
            }

            return new RasterAppResult { Raster = new EventualRaster(raster) };
        }

        /// <summary>
        /// Keeps each point unless an earlier kept point lies within the horizontal tolerance.
        /// </summary>
        private static List<DVector3> removeClosePoints(List<DVector3> points, double tolerance)
        {
            // The grid's cell side equals the tolerance, so any kept point closer than the
            // tolerance lies in the 3×3 cells around the new point's cell.
            var cells = new Dictionary<(long, long), List<DVector3>>();
            var kept = new List<DVector3>(points.Count);
            foreach (var point in points)
            {
                // Floor keeps negative coordinates in the right cell: with tolerance 2, the point
                // (5, -1) lands in cell (2, -1).
                long cx = (long)Math.Floor(point.X / tolerance), cy = (long)Math.Floor(point.Y / tolerance);
                bool close = false;
                for (long x = cx - 1; x <= cx + 1 && !close; x++)
                    for (long y = cy - 1; y <= cy + 1 && !close; y++)
                        close = cells.TryGetValue((x, y), out var near) && near.Any(p => p.getVec2().DistanceToVector(point.getVec2()) < tolerance);
                // Only X and Y count and the earlier point wins; because dropped points never
                // enter the grid, they cannot cause later points to be dropped.
                if (close)
                    continue;

                kept.Add(point);
                if (!cells.TryGetValue((cx, cy), out var cell))
                    cells[(cx, cy)] = cell = new List<DVector3>();
                cell.Add(point);
            }

            return kept;
        }
    }
}
