using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector.Helpers
{
    /// <summary>
    /// Boolean spatial index with (1 / true) if there are any geometric contents in the cell and (0 / false) if there is no geometry in the cell
    /// </summary>
    public sealed partial class BooleanSpatialIndex : BaseSpatialIndex
    {
        /// <summary>
        /// Cells are stored row by row: cell (x, y) lives at x + y * CellCountX.
        /// </summary>
        public BooleanSpatialIndex(Extent extent, int cellCount, double tolerance) : base(extent, cellCount, tolerance, false)
        {
            cells = new bool[CellCountX * CellCountY];
            enabledCells = new(cells.Length);
        }

        public readonly BaseSpatialIndex ParentSpatialIndex;

        public BooleanSpatialIndex(BaseSpatialIndex otherIndex) : base(otherIndex) 
        {
            ParentSpatialIndex = otherIndex;

            cells = new bool[CellCountX * CellCountY];
            enabledCells = new(cells.Length);
        }

        private readonly bool[] cells;
        /// <summary>
        /// Keeps every enabled cell once, in the order it was enabled, so Reset and GetFillCount
        /// need not scan the whole grid.
        /// </summary>
        private readonly List<Index2> enabledCells;

        public List<Index2> EnabledCells => enabledCells;

        /// <summary>
        /// Reset all indices of all cells (all will be false)
        /// </summary>
        public void Reset()
        {
            if (enabledCells.Count > 0)
            {
                // When more than half the cells are set, one bulk clear is cheaper than clearing
                // them one by one.
                if (enabledCells.Count > cells.Length / 2)
                {
                    cells.AsSpan().Clear();
                }
                else
                {
                    foreach (var enabledCell in enabledCells)
                        cells[enabledCell.X + enabledCell.Y * CellCountX] = false;
                }

                enabledCells.Clear();
            }
        }

        /// <summary>
        /// Flags one cell as enabled (the indices are relative to the given extent parameter and the resolutions).
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void EnableCell(int x, int y)
        {
            // No bounds check on x and y separately; an x at or past CellCountX lands in the next
            // row instead of failing.
            ref var enabled = ref cells[x + y * CellCountX];

            // The check keeps enabledCells free of duplicates, so its count equals the number of
            // true cells.
            if (!enabled)
            {
                enabled = true;
                enabledCells.Add(new(x, y));
            }
        }

        /// <summary>
        /// Flags all cell which are defined inside the given index extent as enabled
        /// </summary>
        /// <param name="indexExtent"></param>
        public void EnableCells(IndexExtent indexExtent)
        {
            // Both ends are inclusive.
            for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
            {
                for (int x = indexExtent.Start.X; x <= indexExtent.End.X; x++)
                    EnableCell(x, y);
            }
        }

        /// <summary>
        /// Inserts the specified point as an enabled cell in the index (if the cell not already enabled and is inside the base extent of this index). 
        /// If needed the containing border cells will also be flagged if the point is on the border.
        /// </summary>
        /// <param name="point"></param>
        public void Insert(DVector2 point)
        {
            // A zero-size extent at the point; the tolerance can widen it so a point on a cell
            // border enables both neighbours.
            IndexExtent indexExtent = GetIndexExtentSafeWithTolerance(new Extent(point, point));
            EnableCells(indexExtent);
        }

        /// <summary>
        /// Inserts the specified extent as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="extent"></param>
        public void Insert(Extent extent)
        {
            IndexExtent indexExtent = GetIndexExtentSafeWithTolerance(extent);
            EnableCells(indexExtent);
        }

        /// <summary>
        /// Inserts the specified geometry as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="geometry"></param>
        public void Insert(DGeometry geometry, in SpatialIndexOptions options)
        {
            if (geometry is DMultiPolygon multiPolygon)
                Insert(multiPolygon, options.PolygonAreaThreshold);
            else if (geometry is DSinglePolygon singlePolygon)
                Insert(singlePolygon, options.PolygonAreaThreshold);
            else if (geometry is DPolyline polyline)
                Insert(polyline, options.LineLengthThreshold);
            else if (geometry is DLine line)
                Insert(line, options.LineLengthThreshold);
            else if (geometry is DMultiPoint multiPoint)
                Insert(multiPoint, options.PointCountThreshold);
            else if (geometry is DGeometryCollection collection)
                Insert(collection, options);
            else
                Insert(geometry.Extent);
        }

        /// <summary>
        /// Inserts the geometries of the geometry collection as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="geometry"></param>
        public void Insert(DGeometryCollection collection, in SpatialIndexOptions options)
        {
            // A single member is inserted directly so its own type-specific path is used.
            if (collection.Geometries.Length == 1)
                Insert(collection.Geometries[0], options);
            else
            {
                var indexExtent = GetIndexExtentSafeWithTolerance(collection.Extent);

                if (indexExtent.isEmpty) return;

                // An extent one cell wide or high is filled completely; tracing members cannot
                // enable fewer cells there.
                if (indexExtent.Width > 1 && indexExtent.Height > 1)
                {
                    foreach (DGeometry geometry in collection.Geometries)
                        Insert(geometry, options);
                }
                else
                    EnableCells(indexExtent);
            }
        }

        /// <summary>
        /// Inserts the multiPoint geometry as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="geometry"></param>
        public void Insert(DMultiPoint multiPoint, double pointCountThreshold)
        {
            if (multiPoint.PointCount == 1)
                Insert(multiPoint.Points[0]);
            else
            {
                var indexExtent = GetIndexExtentSafeWithTolerance(multiPoint.Extent);

                if (indexExtent.isEmpty) return;

                // Points are traced one by one only when they are sparse: for example 10 points
                // over a 5 by 4 cell extent give 0.5, which must not exceed pointCountThreshold.
                if (indexExtent.Width > 1 && indexExtent.Height > 1 && (double)multiPoint.PointCount / indexExtent.TotalNumber <= pointCountThreshold)
                {
                    foreach (DVector2 point in multiPoint.Points)
                        Insert(point);
                }
                else
                    EnableCells(indexExtent);
            }
        }

        /// <summary>
        /// Inserts the multipolygon as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="geometry"></param>
        public void Insert(DMultiPolygon polygon, double polygonAreaThreshold)
        {
            if (polygon.Polygons.Length == 1)
                Insert(polygon.Polygons[0], polygonAreaThreshold);
            else
            {
                var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);

                if (indexExtent.isEmpty) return;

                if (indexExtent.Width > 1 && indexExtent.Height > 1)
                {
                    foreach (DSinglePolygon singlePolygon in polygon.Polygons)
                        Insert(singlePolygon, polygonAreaThreshold);
                }
                else
                    EnableCells(indexExtent);
            }
        }
        /// <summary>
        /// Inserts the polygon as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="geometry"></param>
        public void Insert(DSinglePolygon polygon, double polygonAreaThreshold)
        {
            var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);

            if (indexExtent.isEmpty) return;

            // Only valid polygons whose extent is at least 2 by 2 cells are traced; anything else
            // fills the whole extent.
            if (indexExtent.Width > 1 && indexExtent.Height > 1 && polygon.IsConfirmedValid())
            {
                // The share of the bounding box the polygon covers; a square filling its box gives
                // 1, a thin diagonal shape much less.
                double relativeArea = polygon.Area / polygon.Extent.Area;

                // Sparse shapes are traced along their edges; shapes that nearly fill their box
                // just enable the whole extent.
                if (relativeArea <= polygonAreaThreshold)
                    InsertInternal(polygon, indexExtent);
                else
                    EnableCells(indexExtent);
            }
            else
                EnableCells(indexExtent);
        }


        /// <summary>
        /// Marks the cells that the polygon boundary passes through by cutting it along every cell
        /// grid line in both directions.
        /// </summary>
        public void InsertInternal(DSinglePolygon polygon, IndexExtent affectedIndexExtent)
        {
            bool anyCut = false;

            var indexExtentForY = affectedIndexExtent;
            // One extra grid line in each direction, so the upper and right border lines of the
            // last row and column are cut too.
            indexExtentForY.End.X++;
            indexExtentForY.End.Y++;

            List<double> cuts = new(2);
            int cutCount;
            double y;
            int startX, lastX;
            double x;
            int startY, lastY;

            for (int yi = indexExtentForY.Start.Y; yi <= indexExtentForY.End.Y; yi++)
            {
                // A horizontal grid line touches the row below and the row above it, both clamped
                // into the affected extent.
                int downY = Math.Max(yi - 1, affectedIndexExtent.Start.Y);
                int upY = Math.Min(yi, affectedIndexExtent.End.Y);

                cuts.Clear();
                y = this.Extent.Min.Y + yi * CellSizeY;
                cutCount = polygon.getCutsAtY(ref cuts, y);

                if (cutCount > 0)
                {
                    anyCut = true;

                    cuts.Sort();

                    // Sorted cuts pair up as enter and leave points, so cells are enabled between
                    // cuts cutNr - 1 and cutNr.
                    for (int cutNr = 1; cutNr < cutCount; cutNr += 2)
                    {
                        lastX = GetIndexX(cuts[cutNr] + Tolerance);

                        if (lastX >= affectedIndexExtent.Start.X)
                        {
                            startX = GetIndexX(cuts[cutNr - 1] - Tolerance);

                            // Cuts are sorted, so once a span starts right of the extent no later
                            // span can lie inside it.
                            if (startX > affectedIndexExtent.End.X)
                                break;
                            if (startX < affectedIndexExtent.Start.X)
                                startX = affectedIndexExtent.Start.X;
                            if (lastX > affectedIndexExtent.End.X)
                                lastX = affectedIndexExtent.End.X;

                            for (int xi = startX; xi <= lastX; xi++)
                            {
                                EnableCell(xi, downY);
                                EnableCell(xi, upY);
                            }
                        }
                    }
                }
            }

            // The same pass along vertical grid lines catches cells the horizontal lines miss.
            for (int xi = indexExtentForY.Start.X; xi <= indexExtentForY.End.X; xi++)
            {
                int leftX = Math.Max(xi - 1, affectedIndexExtent.Start.X);
                int rightX = Math.Min(xi, affectedIndexExtent.End.X);

                cuts.Clear();
                x = this.Extent.Min.X + xi * CellSizeX;
                cutCount = polygon.getCutsAtX(ref cuts, x);

                if (cutCount > 0)
                {
                    anyCut = true;

                    cuts.Sort();

                    for (int cutNr = 1; cutNr < cutCount; cutNr += 2)
                    {
                        lastY = GetIndexY(cuts[cutNr] + Tolerance);

                        if (lastY >= affectedIndexExtent.Start.Y)
                        {
                            startY = GetIndexY(cuts[cutNr - 1] - Tolerance);

                            if (startY > affectedIndexExtent.End.Y)
                                break;
                            if (startY < affectedIndexExtent.Start.Y)
                                startY = affectedIndexExtent.Start.Y;
                            if (lastY > affectedIndexExtent.End.Y)
                                lastY = affectedIndexExtent.End.Y;

                            for (int yi = startY; yi <= lastY; yi++)
                            {
                                EnableCell(leftX, yi);
                                EnableCell(rightX, yi);
                            }
                        }
                    }
                }
            }

            // With no cut on any grid line the polygon lies inside one row and column band, so the
            // whole extent is enabled.
            if (!anyCut)
                EnableCells(affectedIndexExtent);
        }

        /// <summary>
        /// Inserts the polyline as enabled cells in the index (if the cell are not already enabled and is inside the base extent of this index).
        /// </summary>
        /// <param name="geometry"></param>
        public void Insert(DPolyline polyline, double lineLengthThreshold)
        {
            if (polyline.Lines.Length == 1)
                Insert(polyline.Lines[0], lineLengthThreshold);
            else
            {
                var indexExtent = GetIndexExtentSafeWithTolerance(polyline.Extent);

                if (indexExtent.isEmpty) return;

                // Length measured in cells per cell of the extent; lines are traced one by one
                // only when this density stays at or below lineLengthThreshold.
                if (indexExtent.Width > 1 && indexExtent.Height > 1 && (polyline.TotalLength / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold)
                {
                    foreach (var line in polyline.Lines)
                        Insert(line, lineLengthThreshold);
                }
                else
                    EnableCells(indexExtent);
            }
        }

        public void Insert(DLine line, double lineLengthThreshold)
        {
            var indexExtent = GetIndexExtentSafeWithTolerance(line.Extent);

            if (indexExtent.isEmpty) return;

            if (indexExtent.Width > 1 && indexExtent.Height > 1 && line.IsConfirmedValid() && (line.Length / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold)
                InsertInternal(line, indexExtent);
            else
                EnableCells(indexExtent);
        }

        public void InsertInternal(DLine line, IndexExtent affectedIndexExtent)
        {
            bool anyCut = false;

            var indexExtentForY = affectedIndexExtent;
            indexExtentForY.End.X++;
            indexExtentForY.End.Y++;

            List<double> cuts = new(2);
            int cutCount;
            double y;
            int startX, lastX;
            double x;
            int startY, lastY;

            for (int yi = indexExtentForY.Start.Y; yi <= indexExtentForY.End.Y; yi++)
            {
                int downY = Math.Max(yi - 1, affectedIndexExtent.Start.Y);
                int upY = Math.Min(yi, affectedIndexExtent.End.Y);

                cuts.Clear();
                y = this.Extent.Min.Y + yi * CellSizeY;
                cutCount = line.getCutsAtY(ref cuts, y);

                if (cutCount > 0)
                {
                    anyCut = true;

                    cuts.Sort();

                    // A line crossing is a single point, so every cut is handled alone and widened
                    // by the tolerance on both sides.
                    for (int cutNr = 0; cutNr < cutCount; cutNr++)
                    {
                        lastX = GetIndexX(cuts[cutNr] + Tolerance);

                        if (lastX >= affectedIndexExtent.Start.X)
                        {
                            startX = GetIndexX(cuts[cutNr] - Tolerance);

                            if (startX > affectedIndexExtent.End.X)
                                break;
                            if (startX < affectedIndexExtent.Start.X)
                                startX = affectedIndexExtent.Start.X;
                            if (lastX > affectedIndexExtent.End.X)
                                lastX = affectedIndexExtent.End.X;

                            for (int xi = startX; xi <= lastX; xi++)
                            {
                                EnableCell(xi, downY);
                                EnableCell(xi, upY);
                            }
                        }
                    }
                }
            }

            for (int xi = indexExtentForY.Start.X; xi <= indexExtentForY.End.X; xi++)
            {
                int leftX = Math.Max(xi - 1, affectedIndexExtent.Start.X);
                int rightX = Math.Min(xi, affectedIndexExtent.End.X);

                cuts.Clear();
                x = this.Extent.Min.X + xi * CellSizeX;
                cutCount = line.getCutsAtX(ref cuts, x);

                if (cutCount > 0)
                {
                    anyCut = true;

                    cuts.Sort();

                    for (int cutNr = 0; cutNr < cutCount; cutNr++)
                    {
                        lastY = GetIndexY(cuts[cutNr] + Tolerance);

                        if (lastY >= affectedIndexExtent.Start.Y)
                        {
                            startY = GetIndexY(cuts[cutNr] - Tolerance);

                            if (startY > affectedIndexExtent.End.Y)
                                break;
                            if (startY < affectedIndexExtent.Start.Y)
                                startY = affectedIndexExtent.Start.Y;
                            if (lastY > affectedIndexExtent.End.Y)
                                lastY = affectedIndexExtent.End.Y;

                            for (int yi = startY; yi <= lastY; yi++)
                            {
                                EnableCell(leftX, yi);
                                EnableCell(rightX, yi);
                            }
                        }
                    }
                }
            }

            if (!anyCut)
                EnableCells(affectedIndexExtent);
        }

        /// <summary>
        /// Gets the value (true/false) of a single cell at given indices
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool GetValueAtIndex(int x, int y)
        {
            return cells[x + y * CellCountX];
        }

        /// <summary>
        /// Gets the value (true/false) of a single cell at given indices
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetValueAtIndex(Index2 index)
        {
            return cells[index.X + index.Y * CellCountX];
        }

        /// <summary>
        /// Gets the value (true/false) of a single cell at given position and also checks if the position is inside the extent
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool GetValueAtPosition(in DVector2 pos)
        {
            var index = GetIndex(pos);
            // Positions outside the grid return false instead of reading out of range.
            return cellsIndexExtent.Contains(index) && GetValueAtIndex(index);
        }

        /// <summary>
        /// Gets the count of cells which are filled and enabled
        /// </summary>
        /// <returns></returns>
        public int GetFillCount()
        {
            return enabledCells.Count;
        }

        /// <summary>
        /// Gets the total count of all cells in the index
        /// </summary>
        /// <returns></returns>
        public int GetTotalCount()
        {
            return cells.Length;
        }

        /// <summary>
        /// Gets the ratio (fill count / total count)
        /// </summary>
        /// <returns></returns>
        public double GetFillRatio()
        {
            // Cast to double so the ratio is not truncated to zero by integer division.
            return GetFillCount() / (double)GetTotalCount();
        }
    }
}
