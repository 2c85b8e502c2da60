/*
 * Builds and queries a uniform grid in which each cell holds a list of items whose geometry may
 * touch that cell. CreateSpatialIndex makes two passes over the items: the first counts the
 * non-null geometries and unions their extents, and the second adds each item. An item goes either
 * into the whole rectangle of cells its extent covers, or only into the cells a
 * BooleanSpatialIndex marks for the actual shape. The shape path is used when the geometry is
 * sparse compared with its bounding cells. One BooleanSpatialIndex is passed by ref through every
 * add, remove and query as a reusable scratch grid, and checkAndResetBooleanIndex clears or
 * replaces it before each use. Removal and GetRelevant repeat the add-time decisions, so the same
 * geometry and options yield the same cells.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Vector.Helpers;

public class ExtentSpatialIndex<T> : BaseSpatialIndex<T>
{
    /// <summary>
    /// Returns null, with booleanIndex null, when either collection is smaller than
    /// options.MinimumItemCount or too few items have a geometry. getGeometryFunc is called twice
    /// per item, once per pass, so it must return the same geometry both times. Otherwise the grid
    /// extent may not cover what is added.
    /// </summary>
    public static ExtentSpatialIndex<T> CreateSpatialIndex(
        ICollection<T> items,
        Func<T, DGeometry> getGeometryFunc,
        int approxOpposingItemCount,
        in SpatialIndexOptions options,
        double tolerance,
        out BooleanSpatialIndex booleanIndex)
    {
        // ReSharper disable once RedundantIfElseBlock
        if (approxOpposingItemCount < options.MinimumItemCount || items.Count < options.MinimumItemCount)
        {
            booleanIndex = null;
            return null;
        }

        // Only items with a non-null geometry count toward the minimum and toward the grid's size
        // and extent.
        var count = 0;
        // Starts empty so the first Union adopts the first item's extent.
        var extent = Extent.Empty;
        foreach (var item in items)
        {
            var geometry = getGeometryFunc(item);
            if (geometry is not null)
            {
                count++;
                var itemExt = geometry.Extent;
                extent.Union(in itemExt);
            }
        }

        // Checked again because null geometries can push the real count below the minimum even
        // when items.Count passed.
        if (count < options.MinimumItemCount)
        {
            booleanIndex = null;
            return null;
        }

        // Create index
        var result = new ExtentSpatialIndex<T>(extent, options.GetDesiredCellCount(count), tolerance);
        // Left null here; the first shape-based add creates it through checkAndResetBooleanIndex,
        // and the caller gets it back for later reuse.
        booleanIndex = null;
        // With shape usage off, every item is stored under its full extent rectangle, whatever its
        // type.
        var allowHighLevelAddEntry = options.AllowShapeUsage;
        foreach (var item in items)
        {
            var geometry = getGeometryFunc(item);
            if (geometry is not null)
            {
                if (allowHighLevelAddEntry)
                {
                    result.AddEntry(item, geometry, in options, ref booleanIndex);
                }
                else
                {
                    var itemExt = geometry.Extent;
                    result.AddEntry(item, in itemExt);
                }
            }
        }

        return result;
    }

    public ExtentSpatialIndex(Extent extent, int cellCount, double tolerance) :
        base(extent, cellCount, tolerance)
    {
    }

    /// <summary>
    /// Makes booleanIndex an empty scratch grid bound to this index. Marks left from an earlier
    /// geometry would otherwise be read as cells of the current one, and a grid built for another
    /// parent would give cell coordinates that do not fit this cells array.
    /// </summary>
    private void checkAndResetBooleanIndex(ref BooleanSpatialIndex booleanIndex)
    {
        // ReSharper disable once RedundantIfElseBlock
        if (booleanIndex is null)
        {
            // Created lazily, so callers may pass null the first time and keep the returned
            // instance.
            booleanIndex = new BooleanSpatialIndex(this);
        }

        // ReSharper disable once RedundantIfElseBlock
        else if (!ReferenceEquals(booleanIndex.ParentSpatialIndex, this))
        {
            GlobalLog.LogWarning(
            "Recreating BooleanSpatialIndex because provided index has different parent.");
            booleanIndex = new BooleanSpatialIndex(this);
        }
        else if (booleanIndex.GetFillCount() > 0)
        {
            // Only cleared when something is marked, which skips the reset cost for an untouched
            // grid.
            booleanIndex.Reset();
        }
    }

    /// <summary>
    /// Sends each geometry type to its own overload with the matching threshold from options. Any
    /// other type falls back to its plain extent. The order of the cases matters wherever one
    /// geometry type derives from another, because the first matching case wins.
    /// </summary>
    public void AddEntry(T entry, DGeometry geometry, in SpatialIndexOptions options, ref BooleanSpatialIndex booleanIndex)
    {
        // Many match cases might be caught here and if not handled, they are handled by Shape.Extent.
        switch (geometry)
        {
            case DMultiPolygon multiPolygon:
                AddEntry(entry, multiPolygon, options.PolygonAreaThreshold, ref booleanIndex);
                return;
            case DSinglePolygon singlePolygon:
                AddEntry(entry, singlePolygon, options.PolygonAreaThreshold, ref booleanIndex);
                return;
            case DPolyline polyline:
                AddEntry(entry, polyline, options.LineLengthThreshold, ref booleanIndex);
                return;
            case DLine line:
                AddEntry(entry, line, options.LineLengthThreshold, ref booleanIndex);
                return;
            case DMultiPoint multiPoint:
                AddEntry(entry, multiPoint, options.PointCountThreshold, ref booleanIndex);
                return;
            case DGeometryCollection geometryCollection:
                this.AddEntry(entry, geometryCollection, in options, ref booleanIndex);
                return;
            default:
            {
                var itemExt = geometry.Extent;
                AddEntry(entry, in itemExt);
                break;
            }
        }
    }

    
    /// <summary>
    /// A single point is stored under its extent directly. For several points, marking each point's
    /// cell pays off only when the points are few compared with the cells they span. For example,
    /// 10 points over an index extent with TotalNumber 20 give 0.5, which passes a threshold of
    /// 0.6, so only the marked cells receive the entry.
    /// </summary>
    public void AddEntry (T entry, DMultiPoint multiPoint, double pointCountThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        if (multiPoint.PointCount == 1)
        {
            var ptExt = multiPoint.Extent;
            AddEntry(entry, in ptExt);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(multiPoint.Extent);
        // An empty index extent means the geometry lies outside the grid, so nothing is stored.
        if (indexExtent.isEmpty) 
        {
            return;
        }

        // The index extent must be wider and taller than one for per-shape marking to be tried.
        // Otherwise the plain rectangle is used.
        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            ((double)multiPoint.PointCount / indexExtent.TotalNumber <= pointCountThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var point in multiPoint.Points)
            {
                booleanIndex.Insert(point);
            }

            this.addEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }

        this.AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// A one-member collection is handled as that member, so it gets that member's own
    /// type-specific treatment. Larger collections have every member marked by the boolean index
    /// with the full options. No density threshold is applied here.
    /// </summary>
    public void AddEntry(T entry, DGeometryCollection collection, in SpatialIndexOptions options,
        ref BooleanSpatialIndex booleanIndex)
    {
        if (collection.Geometries.Length == 1)
        {
            AddEntry(entry, collection.Geometries[0], in options, ref booleanIndex);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(collection.Extent);
        if (indexExtent.isEmpty)
        {
            return;
        }

        if (indexExtent.Width > 1 && indexExtent.Height > 1)
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var geometry in collection.Geometries)
            {
                booleanIndex.Insert(geometry, in options);
            }

            addEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// A multipolygon with one part takes the single-polygon path and its area-ratio test. With
    /// several parts, each part is inserted with the threshold, and the boolean index applies it
    /// per part.
    /// </summary>
    public void AddEntry(T entry, DMultiPolygon polygon, double polygonAreaThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        if (polygon.Polygons.Length == 1)
        {
            AddEntry(entry, polygon.Polygons[0], polygonAreaThreshold, ref booleanIndex);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);
        if (indexExtent.isEmpty)
        {
            return;
        }

        if (indexExtent.Width > 1 && indexExtent.Height > 1)
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var singlePolygon in polygon.Polygons)
            {
                booleanIndex.Insert(singlePolygon, polygonAreaThreshold);
            }

            addEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Uses the ratio of polygon area to extent area as a fill measure. For example, area 20 in an
    /// extent of area 100 gives 0.2; at a threshold of 0.5 the polygon is marked cell by cell. A
    /// compact polygon near 1.0 simply takes its rectangle. Polygons not confirmed valid always
    /// take the rectangle.
    /// </summary>
    public void AddEntry(T entry, DSinglePolygon polygon, double polygonAreaThreshold,
     ref BooleanSpatialIndex booleanIndex)
    {
        var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);
        if (indexExtent.isEmpty)
        {
            return;
        }

        if (indexExtent.Width > 1 && indexExtent.Height > 1 && polygon.IsConfirmedValid())
        {
            if (polygon.Area / polygon.Extent.Area <= polygonAreaThreshold)
            {
                checkAndResetBooleanIndex(ref booleanIndex);
                booleanIndex.InsertInternal(polygon, indexExtent);
                addEntryWithBooleanIndex(entry, booleanIndex);
                return;
            }
        }

        AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// TotalLength / CellSizeMax expresses the length in cell sizes, and dividing by TotalNumber
    /// relates it to the cells covered. For example, length 300, CellSizeMax 10 and TotalNumber 100
    /// give 0.3. A result at or below the threshold marks each segment's cells instead of the whole
    /// rectangle.
    /// </summary>
    public void AddEntry(T entry, DPolyline polyline, double lineLengthThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        if (polyline.Lines.Length == 1)
        {
            AddEntry(entry, polyline.Lines[0], lineLengthThreshold, ref booleanIndex);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(polyline.Extent);
        if (indexExtent.isEmpty)
        {
            return;
        }

        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            ((polyline.TotalLength / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var line in polyline.Lines)
            {
                booleanIndex.Insert(line, lineLengthThreshold);
            }

            addEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Same length-per-cell test as for polylines, applied to one line. A line not confirmed valid
    /// is stored under its rectangle.
    /// </summary>
    public void AddEntry(T entry, DLine line, double lineLengthThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        var indexExtent = GetIndexExtentSafeWithTolerance(line.Extent);
        // ReSharper disable once RedundantIfElseBlock
        if (indexExtent.isEmpty)
        {
            return;
        }

        if (indexExtent.Width > 1 && indexExtent.Height > 1 && line.IsConfirmedValid() &&
            ((line.Length / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            booleanIndex.InsertInternal(line, indexExtent);
            addEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Adds the entry once to every cell the boolean index has marked. The marks must come from the
    /// current geometry, which the preceding reset ensures.
    /// </summary>
    private void addEntryWithBooleanIndex(T entry, BooleanSpatialIndex booleanIndex)
    {
        foreach (var idx in booleanIndex.EnabledCells)
        {
            AddEntry(entry, idx.X, idx.Y);
        }
    }


    /// <summary>
    /// Uses GetIndexExtent rather than the tolerance-expanded variant that the shape overloads use,
    /// so extent-based storage covers only the raw extent's cells.
    /// </summary>
    public void AddEntry(T entry, in Extent extent)
    {
        var indexExtent = GetIndexExtent(in extent);
        AddEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Both bounds are inclusive, so a one-cell extent still visits one cell.
    /// </summary>
    public void AddEntry(T entry, in IndexExtent indexExtent)
    {
        for (var by = indexExtent.Start.Y; by <= indexExtent.End.Y; by++)
        {
            for (var bx = indexExtent.Start.X; bx <= indexExtent.End.X; bx++)
            {
                AddEntry(entry, bx, by);
            }
        }
    }

    /// <summary>
    /// Cells are stored row by row: with CellCountX 8, cell (3, 2) is slot 2 * 8 + 3 = 19. The same
    /// entry added twice to a cell is stored twice.
    /// </summary>
    public void AddEntry(T entry, int x, int y)
    {
        var idx = y * this.CellCountX + x;
        // Taken by ref so that assigning a new list below writes it into the array slot itself.
        ref var cell = ref this.cells[idx];
        // ReSharper disable once RedundantIfElseBlock
        if (cell == null)
        {
            // Lists are allocated only for cells that receive an entry, so unused cells stay null.
            cell = new List<T>(1);
        }

        cell.Add(entry);
    }

    /// <summary>
    /// Mirrors the add dispatch. To clear every copy, the same geometry and options used at
    /// insertion must be passed; otherwise different cells are computed and the entry stays in some
    /// of them.
    /// </summary>
    public void RemoveEntry(T entry, DGeometry geometry, in SpatialIndexOptions options, ref BooleanSpatialIndex booleanIndex)
    {
        // Many match cases might be caught here and if not handled, they are handled by Shape.Extent.
        switch (geometry)
        {
            case DMultiPolygon multiPolygon:
                RemoveEntry(entry, multiPolygon, options.PolygonAreaThreshold, ref booleanIndex);
                return;
            case DSinglePolygon singlePolygon:
                RemoveEntry(entry, singlePolygon, options.PolygonAreaThreshold, ref booleanIndex);
                return;
            case DPolyline polyline:
                RemoveEntry(entry, polyline, options.LineLengthThreshold, ref booleanIndex);
                return;
            case DLine line:
                RemoveEntry(entry, line, options.LineLengthThreshold, ref booleanIndex);
                return;
            case DMultiPoint multiPoint:
                RemoveEntry(entry, multiPoint, options.PointCountThreshold, ref booleanIndex);
                return;
            case DGeometryCollection geometryCollection:
                this.RemoveEntry(entry, geometryCollection, in options, ref booleanIndex);
                return;
            default:
            {
                var itemExt = geometry.Extent;
                RemoveEntry(entry, in itemExt);
                break;
            }
        }
    }

    

    /// <summary>
    /// Repeats the add-time test for multipoints, so the same cells are visited as when the entry
    /// was added.
    /// </summary>
    public void RemoveEntry(T entry, DMultiPoint multiPoint, double pointCountThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        if (multiPoint.PointCount == 1)
        {
            var ptExt = multiPoint.Extent;
            RemoveEntry(entry, in ptExt);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(multiPoint.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            ((double)multiPoint.PointCount / indexExtent.TotalNumber <= pointCountThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var point in multiPoint.Points)
            {
                booleanIndex.Insert(point);
            }

            this.removeEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }

        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Repeats the add-time choice for collections: a single member is handled as that member, and
    /// several members are all marked.
    /// </summary>
    public void RemoveEntry(T entry, DGeometryCollection collection, in SpatialIndexOptions options,
        ref BooleanSpatialIndex booleanIndex)
    {
        if (collection.Geometries.Length == 1)
        {
            RemoveEntry(entry, collection.Geometries[0], in options, ref booleanIndex);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(collection.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1)
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var geometry in collection.Geometries)
            {
                booleanIndex.Insert(geometry, in options);
            }

            removeEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Repeats the add-time choice for multipolygons, including the single-part shortcut.
    /// </summary>
    public void RemoveEntry(T entry, DMultiPolygon polygon, double polygonAreaThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        if (polygon.Polygons.Length == 1)
        {
            RemoveEntry(entry, polygon.Polygons[0], polygonAreaThreshold, ref booleanIndex);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1)
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var singlePolygon in polygon.Polygons)
            {
                booleanIndex.Insert(singlePolygon, polygonAreaThreshold);
            }

            removeEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// The fill-ratio and validity tests must give the same result as at insertion. A polygon whose
    /// validity flag changed since then will be looked up in the other set of cells.
    /// </summary>
    public void RemoveEntry(T entry, DSinglePolygon polygon, double polygonAreaThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 && polygon.IsConfirmedValid())
        {
            if (polygon.Area / polygon.Extent.Area <= polygonAreaThreshold)
            {
                checkAndResetBooleanIndex(ref booleanIndex);
                booleanIndex.InsertInternal(polygon, indexExtent);
                removeEntryWithBooleanIndex(entry, booleanIndex);
                return;
            }
        }

        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Repeats the add-time polyline length-per-cell test and its single-line shortcut.
    /// </summary>
    public void RemoveEntry(T entry, DPolyline polyline, double lineLengthThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        if (polyline.Lines.Length == 1)
        {
            RemoveEntry(entry, polyline.Lines[0], lineLengthThreshold, ref booleanIndex);
            return;
        }

        var indexExtent = GetIndexExtentSafeWithTolerance(polyline.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            ((polyline.TotalLength / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var line in polyline.Lines)
            {
                booleanIndex.Insert(line, lineLengthThreshold);
            }

            removeEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }
        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Repeats the add-time line test, including the validity check.
    /// </summary>
    public void RemoveEntry(T entry, DLine line, double lineLengthThreshold, ref BooleanSpatialIndex booleanIndex)
    {
        var indexExtent = GetIndexExtentSafeWithTolerance(line.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 && line.IsConfirmedValid() &&
            ((line.Length / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            booleanIndex.InsertInternal(line, indexExtent);
            removeEntryWithBooleanIndex(entry, booleanIndex);
            return;
        }

        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Visits exactly the cells marked for the current geometry, the removal counterpart of
    /// addEntryWithBooleanIndex.
    /// </summary>
    private void removeEntryWithBooleanIndex(T entry, BooleanSpatialIndex booleanIndex)
    {
        foreach (var idx in booleanIndex.EnabledCells)
        {
            RemoveEntry(entry, idx.X, idx.Y);
        }
    }


    /// <summary>
    /// Uses GetIndexExtent, matching the extent-based AddEntry, so the cells computed match that
    /// add path.
    /// </summary>
    public void RemoveEntry(T entry, in Extent extent)
    {
        var indexExtent = GetIndexExtent(in extent);
        RemoveEntry(entry, in indexExtent);
    }

    /// <summary>
    /// Both bounds are inclusive, matching the add loop.
    /// </summary>
    public void RemoveEntry(T entry, in IndexExtent indexExtent)
    {
        for (var by = indexExtent.Start.Y; by <= indexExtent.End.Y; by++)
        {
            for (var bx = indexExtent.Start.X; bx <= indexExtent.End.X; bx++)
            {
                RemoveEntry(entry, bx, by);
            }
        }
    }

    /// <summary>
    /// List&lt;T&gt;.Remove takes out only the first matching occurrence, so an entry added twice
    /// to a cell needs two removals. Lists left empty stay allocated, and null cells are skipped.
    /// </summary>
    public void RemoveEntry(T entry, int x, int y)
    {
        var idx = y * this.CellCountX + x;
        ref var cell = ref this.cells[idx];
        cell?.Remove(entry);
    }

    /// <summary>
    /// Replaces the list contents. The Safe variant is used for queries, so an extent partly
    /// outside the grid still reaches the border cells.
    /// </summary>
    public void GetOverlapping (Extent extent, UniqueList<T> uniqueList)
    {
        uniqueList.Clear();
        var indexExtent = this.GetIndexExtentSafe(in extent);
        this.getFromCells(in indexExtent, uniqueList);
    }

    /// <summary>
    /// Expands the query by Tolerance before looking up cells, so items within that distance of the
    /// extent are also returned.
    /// </summary>
    public void GetIntersecting (Extent extent, UniqueList<T> uniqueList)
    {
        var expExt = extent;
        expExt.Expand(this.Tolerance);
        this.GetOverlapping(expExt, uniqueList);
    }

    /// <summary>
    /// An entry stored in several visited cells is met once per cell and passed to AddRange each
    /// time.
    /// </summary>
    private void getFromCells(in IndexExtent indexExtent, UniqueList<T> uniqueList)
    {
        List<T> cell;
        for (var by = indexExtent.Start.Y; by <= indexExtent.End.Y; by++)
        {
            for (var bx = indexExtent.Start.X; bx <= indexExtent.End.X; bx++)
            {
                cell = this.cells[by * this.CellCountX + bx];
                if (cell != null)
                {
                    uniqueList.AddRange(cell);
                }
            }
        }
    }

    /// <summary>
    /// Reads only the cells the boolean index marked for the query geometry, not the full
    /// rectangle.
    /// </summary>
    private void getFromCellsWithBooleanIndex(BooleanSpatialIndex booleanIndex, UniqueList<T> uniqueList)
    {
        foreach (var idx in booleanIndex.EnabledCells)
        {
            var cell = this.cells[idx.Y * this.CellCountX + idx.X];
            if (cell is not null)
            {
                uniqueList.AddRange(cell);
            }
        }
    }
    
    

    
    /// <summary>
    /// With shape usage off, every query is a plain extent lookup, which matches how
    /// CreateSpatialIndex stored items in that mode. A null geometry yields an empty list.
    /// </summary>
    public void GetRelevant(DGeometry geometry, in SpatialIndexOptions options, UniqueList<T> uniqueList,
        ref BooleanSpatialIndex booleanIndex)
    {
        if (geometry is not null && !options.AllowShapeUsage)
        {
            this.GetIntersecting(geometry.Extent, uniqueList);
            return;
        }

        switch (geometry)
        {
            case null:
                uniqueList.Clear();
                return;
            case DMultiPolygon polygon:
                GetRelevant(polygon, options.PolygonAreaThreshold, uniqueList, ref booleanIndex);
                return;
            case DSinglePolygon polygon:
                GetRelevant(polygon, options.PolygonAreaThreshold, uniqueList, ref booleanIndex);
                return;
            case DPolyline polyline:
                GetRelevant(polyline, options.LineLengthThreshold, uniqueList, ref booleanIndex);
                return;
            case DLine line:
                GetRelevant(line, options.LineLengthThreshold, uniqueList, ref booleanIndex);
                return;
            case DMultiPoint multiPoint:
                GetRelevant(multiPoint, options.PointCountThreshold, uniqueList, ref booleanIndex);
                return;
            case DGeometryCollection geometryCollection:
                GetRelevant(geometryCollection, in options, uniqueList, ref booleanIndex);
                return;
            default:
                this.GetIntersecting(geometry.Extent, uniqueList);
                return;
        }
    }

    /// <summary>
    /// Each overload clears uniqueList itself before reading cells, or leaves that to the overload
    /// it delegates to. So an empty index extent returns an empty list rather than stale results.
    /// </summary>
    public void GetRelevant(DMultiPoint multiPoint, double pointCountThreshold, UniqueList<T> uniqueList,
        ref BooleanSpatialIndex booleanIndex)
    {
        if (multiPoint.PointCount == 1)
        {
            this.GetIntersecting(multiPoint.Extent, uniqueList);
            return;
        }
        
        uniqueList.Clear();
        // The test that follows matches the add path, so a sparse query reads only the cells its
        // points fall in.
        var indexExtent = GetIndexExtentSafeWithTolerance(multiPoint.Extent);
        if (indexExtent.isEmpty) return;
        
        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            ((double)multiPoint.PointCount / indexExtent.TotalNumber <= pointCountThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var point in multiPoint.Points)
            {
                booleanIndex.Insert(point);
            }
            getFromCellsWithBooleanIndex(booleanIndex, uniqueList);
            return;
        }

        this.getFromCells(in indexExtent, uniqueList);
    }

    /// <summary>
    /// Mirrors the collection add path, so a query collection marks all its members and reads only
    /// those cells.
    /// </summary>
    public void GetRelevant(DGeometryCollection collection, in SpatialIndexOptions options, UniqueList<T> uniqueList,
        ref BooleanSpatialIndex booleanIndex)
    {
        if (collection.Geometries.Length == 1)
        {
            this.GetRelevant(collection.Geometries[0], in options, uniqueList, ref booleanIndex);
            return;
        }
        uniqueList.Clear();
        var indexExtent = GetIndexExtentSafeWithTolerance(collection.Extent);
        if (indexExtent.isEmpty) return;
        
        if (indexExtent.Width > 1 && indexExtent.Height > 1)
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var geometry in collection.Geometries)
            {
                booleanIndex.Insert(geometry, in options);
            }
            getFromCellsWithBooleanIndex(booleanIndex, uniqueList);
            return;
        }
        this.getFromCells(in indexExtent, uniqueList);
    }

    
    
    /// <summary>
    /// A single part delegates to the single-polygon query, which clears the list itself.
    /// </summary>
    public void GetRelevant(DMultiPolygon polygon, double polygonAreaThreshold,
        UniqueList<T> uniqueList, ref BooleanSpatialIndex booleanIndex)
    {
        if (polygon.Polygons.Length == 1)
        {
            this.GetRelevant(polygon.Polygons[0], polygonAreaThreshold, uniqueList, ref booleanIndex);
            return;
        }
        uniqueList.Clear();
        var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1)
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var singlePolygon in polygon.Polygons)
            {
                booleanIndex.Insert(singlePolygon, polygonAreaThreshold);
            }
            getFromCellsWithBooleanIndex(booleanIndex, uniqueList);
            return;
        }
        this.getFromCells(in indexExtent, uniqueList);
    }

    /// <summary>
    /// A polygon that fails the validity or fill-ratio test is queried by its full rectangle of
    /// cells.
    /// </summary>
    public void GetRelevant(DSinglePolygon polygon, double polygonAreaThreshold,
        UniqueList<T> uniqueList, ref BooleanSpatialIndex booleanIndex)
    {
        uniqueList.Clear();
        var indexExtent = GetIndexExtentSafeWithTolerance(polygon.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            polygon.IsConfirmedValid())
        {
            if (polygon.Area / polygon.Extent.Area <= polygonAreaThreshold)
            {
                checkAndResetBooleanIndex(ref booleanIndex);
                booleanIndex.InsertInternal(polygon, indexExtent);
                getFromCellsWithBooleanIndex(booleanIndex, uniqueList);
                return;
            }
        }
        this.getFromCells(in indexExtent, uniqueList);
    }

    /// <summary>
    /// Uses the same length-per-cell ratio as when adding: sparse polylines read only the cells
    /// their segments mark.
    /// </summary>
    public void GetRelevant(DPolyline polyline, double lineLengthThreshold, UniqueList<T> uniqueList,
        ref BooleanSpatialIndex booleanIndex)
    {
        if (polyline.Lines.Length == 1)
        {
            this.GetRelevant(polyline.Lines[0], lineLengthThreshold, uniqueList, ref booleanIndex);
            return;
        }
        uniqueList.Clear();
        var indexExtent = GetIndexExtentSafeWithTolerance(polyline.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 &&
            ((polyline.TotalLength / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            foreach (var line in polyline.Lines)
            {
                booleanIndex.Insert(line, lineLengthThreshold);
            }
            getFromCellsWithBooleanIndex(booleanIndex, uniqueList);
            return;
        }
        this.getFromCells(in indexExtent, uniqueList);
    }

    /// <summary>
    /// An invalid or dense line reads the whole rectangle. Otherwise only the cells the line itself
    /// marks are read.
    /// </summary>
    public void GetRelevant(DLine line, double lineLengthThreshold, UniqueList<T> uniqueList,
        ref BooleanSpatialIndex booleanIndex)
    {
        uniqueList.Clear();
        var indexExtent = GetIndexExtentSafeWithTolerance(line.Extent);
        if (indexExtent.isEmpty) return;
        if (indexExtent.Width > 1 && indexExtent.Height > 1 && line.IsConfirmedValid() &&
            ((line.Length / CellSizeMax / indexExtent.TotalNumber) <= lineLengthThreshold))
        {
            checkAndResetBooleanIndex(ref booleanIndex);
            booleanIndex.InsertInternal(line, indexExtent);
            getFromCellsWithBooleanIndex(booleanIndex, uniqueList);
            return;
        }
        this.getFromCells(in indexExtent, uniqueList);
    }
}
