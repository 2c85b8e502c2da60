/*
 * Runs geometry predicates and constructions on DGeometry values. Each operation either forwards
 * to the GeosGeometryOperator field or follows one pattern: convert the inputs to OGR geometries
 * with GDALGeometryConverter, run the OGR operation, and convert the result back using the first
 * input's spatial reference. Polygon repair rebuilds every single polygon from its rings,
 * subtracts the merged holes, and unions the pieces. The cascaded union can fill its input
 * container on worker threads before making one union call. Native geometries are released before
 * each public call returns, through using declarations or explicit Dispose calls.
 */
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using OSGeo.OGR;

namespace QUARONEX.LibGo.Data.GDAL.Vector;

public class GDALGeometryOperator : IGeometryOperator
{
    #region Properties

    /// <summary>
    /// Set only by the constructor, which defaults it to 1000.
    /// </summary>
    public int Priority { get; }
    /// <summary>
    /// Read only by ComputeUnionCascaded, where the threaded path also needs more than twice the
    /// worker thread count of polygons.
    /// </summary>
    public bool UseMultithreading { get; set; } = true;
    /// <summary>
    /// Multiplies the worker thread count to give the number of union work items, capped at half
    /// the polygon count; with 4 worker threads, factor 1 and 100 polygons that is min(4, 50) = 4
    /// items.
    /// </summary>
    public int UnionMultithreadingFactor { get; set; } = 1;
    /// <summary>
    /// Per-instance operator, built with priority 300, that receives every operation this class
    /// forwards instead of running it through OGR.
    /// </summary>
    public readonly GeosGeometryOperator GeosGeometryOperator = new GeosGeometryOperator(300);

    #endregion Properties

    #region Construction

    public GDALGeometryOperator(
        int priority = 1000)
    {
        Priority = priority;
    }

    #endregion Construction

    #region Methods

    /// <summary>
    /// From here through EqualsTopologically, each call goes unchanged to the GEOS operator, so its
    /// results and its handling of the check mode come from that class.
    /// </summary>
    public bool IntersectsWithAtLeastLine(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        return GeosGeometryOperator.IntersectsWithAtLeastLine(geoOpCheckMode, first, other);
    }

    public bool RelatePattern(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, string pattern)
    {
        return GeosGeometryOperator.RelatePattern(geoOpCheckMode, first, other, pattern);
    }

    public string Relate(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        return GeosGeometryOperator.Relate(geoOpCheckMode, first, other);
    }

    public void NearestPoints(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other,
        out DVector2 nearestA, out DVector2 nearestB)
    {
        GeosGeometryOperator.NearestPoints(geoOpCheckMode, first, other, out nearestA, out nearestB);
    }

    public bool DistanceWithin(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other, double dist)
    {
        return GeosGeometryOperator.DistanceWithin(geoOpCheckMode, first, other, dist);
    }

    public bool EqualsTopologically(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        return GeosGeometryOperator.EqualsTopologically(geoOpCheckMode, first, other);
    }

    #region Contains, ...

    /// <summary>
    /// Every predicate in this region converts both inputs with the same check mode and treats only
    /// an OGR result of 1 as true, so any other return value yields false; both native geometries
    /// are disposed on exit.
    /// </summary>
    public bool Contains(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Contains(geom2) == 1;
    }

    public bool Crosses(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Crosses(geom2) == 1;
    }

    public bool Disjoint(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Disjoint(geom2) == 1;
    }

    public bool Intersects(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Intersects(geom2) == 1;
    }

    public bool Overlaps(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Overlaps(geom2) == 1;
    }

    public bool Touches(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Touches(geom2) == 1;
    }

    public bool Within(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom1 = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geom2 = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom1.Within(geom2) == 1;
    }

    #endregion Contains, ...

    #region MakeValidPolygon

    /// <summary>
    /// Converts with the overload that takes no check mode and repairs the whole multipolygon in
    /// one MakeValid call, keeping only the polygonal parts of the repair; valid input comes back
    /// as the same instance.
    /// </summary>
    public DMultiPolygon? MakeValidPolygonNotWorking(DMultiPolygon polygon)
    {
        using var geom = GDALGeometryConverter.GetGDAL(polygon);
        if (!geom.IsValid())
        {
            // The using disposes the repaired native geometry once it has been converted.
            using var fixedEGometry = geom.MakeValid();
            polygon = DGeometry.GetPolygonComponents(
                GDALGeometryConverter.FromGDAL(fixedEGometry, polygon.SpatRef, OrganizePolygonMode.Skip));
        }
        return polygon;
    }

    /// <summary>
    /// Returns the input instance unchanged when OGR reports it valid. Otherwise it rebuilds the
    /// geometry polygon by polygon through ConstructValidMultiPolygon rather than making one
    /// MakeValid call on the whole input.
    /// </summary>
    public DMultiPolygon? MakeValidPolygon(DMultiPolygon polygon)
    {
        using var geom = GDALGeometryConverter.GetGDAL(polygon, GeoOpCheckModeBase.Nothing);
        if (geom.IsValid())
        {
            return polygon;
        }

        using var fixedEGometry = ConstructValidMultiPolygon(polygon);
        // GetPolygonComponents keeps only polygonal parts, and the result may be null.
        var result = DGeometry.GetPolygonComponents(
            GDALGeometryConverter.FromGDAL(
                fixedEGometry, GeoOpCheckModeBase.Nothing, polygon.SpatRef, OrganizePolygonMode.Skip));
        // The rebuild can lose heights; when the input had Z values and the result has none, they
        // are copied back from the original polygon.
        if (result != null && polygon.IsZAware && !result.IsZAware)
        {
            result = result.CopyHeightsFrom(polygon);
        }

        return result;
    }

    /// <summary>
    /// A single polygon skips the union and returns its repaired geometry directly. Otherwise each
    /// polygon is repaired on its own, its polygonal parts are flattened into one container, and
    /// UnaryUnion dissolves overlaps between them, so two overlapping rectangles end up as one
    /// polygon. The caller owns the returned native geometry.
    /// </summary>
    private static Geometry ConstructValidMultiPolygon(
        DMultiPolygon multiPoly)
    {
        if (multiPoly.Polygons.Length == 1)
        {
            return ConstructValidPolygon(multiPoly.Polygons[0]);
        }
        using var multiPolyResult = new Geometry(
            GDALFeatureTableHelpers.GetGeometryType(
                GeometryType.Polygon, multiPoly.IsZAware, false));
        foreach (var polygon in multiPoly.Polygons)
        {
            AddSingleOrMultiPolygonToMultiPolygonAndDispose(
                multiPolyResult, ConstructValidPolygon(polygon));
        }
        var resultGeom2 = multiPolyResult.UnaryUnion();
        if (!resultGeom2.IsValid())
        {
            var resultGeom3 = resultGeom2.MakeValid();
            // The invalid union result is disposed once MakeValid has produced its replacement,
            // which leaves exactly one live native object to return.
            resultGeom2.Dispose();
            resultGeom2 = resultGeom3;
        }
        return resultGeom2;
    }

    /// <summary>
    /// Takes ownership of item and copies its polygon parts into target. OGR's AddGeometry copies
    /// the child, so item can be disposed afterwards. Children fetched with GetGeometryRef belong
    /// to item and are never disposed on their own.
    /// </summary>
    internal static void AddSingleOrMultiPolygonToMultiPolygonAndDispose(
        Geometry target, Geometry item)
    {
        GDALFeatureTableHelpers.GetShapeType(item.GetGeometryType(),
            out var type, out var zAware, out var measAware, out var flattened);
        if (type == GeometryType.MultiPolygon)
        {
            for (var i = 0; i < item.GetGeometryCount(); i++)
            {
                var itemSub = item.GetGeometryRef(i);
                GDALFeatureTableHelpers.GetShapeType(itemSub.GetGeometryType(),
                    out var typeSub, out flattened, out measAware, out zAware);

                // A part classified as Polygon is treated as a container and its children are
                // copied one by one; a SinglePolygon part is copied whole.
                if (typeSub == GeometryType.Polygon)
                {
                    for (var j = 0; j < itemSub.GetGeometryCount(); j++)
                    {
                        target.AddGeometry(itemSub.GetGeometryRef(j));
                    }
                }
                else if (typeSub == GeometryType.SinglePolygon)
                {
                    target.AddGeometry(itemSub);
                }
            }

            item.Dispose();
        }
        else if (type == GeometryType.Polygon)
        {
            for (var i = 0; i < item.GetGeometryCount(); i++)
            {
                target.AddGeometry(item.GetGeometryRef(i));
            }

            item.Dispose();
        }
        else if (type == GeometryType.SinglePolygon)
        {
            // A lone single polygon is handed to the extension method, which both adds and
            // disposes it, so item is not disposed again here.
            target.AddGeometryDirectlyAndDispose(item);
        }
        else
        {
            // Non-polygon results, such as line or point fragments that MakeValid can produce, are
            // dropped after disposal.
            item.Dispose();
        }
    }

    /// <summary>
    /// Two paths. A polygon already confirmed valid is converted whole and repaired only if OGR
    /// disagrees. Otherwise the exterior ring and each hole become separate polygons, each is
    /// repaired, the holes are merged, and the merge is subtracted from the exterior. With exterior
    /// 0..10 and overlapping holes 2..4 and 3..5, the holes merge first, giving a square with one
    /// hole instead of an invalid polygon.
    /// </summary>
    private static Geometry ConstructValidPolygon(
        DSinglePolygon singlePoly)
    {
        Geometry resultGeom;
        if (singlePoly.IsConfirmedValid())
        {
            resultGeom = GDALGeometryConverter.GetGDALSinglePolygon(singlePoly);
            if (!resultGeom.IsValid())
            {
                var resultGeom2 = resultGeom.MakeValid();
                resultGeom.Dispose();
                resultGeom = resultGeom2;
            }
        }
        else
        {
            // Only the exterior ring is used here; holes are handled below.
            resultGeom = GDALGeometryConverter.GetGDALSinglePolygon(
                new DSinglePolygon(singlePoly.ExRing));
            if (!resultGeom.IsValid())
            {
                var resultGeom2 = resultGeom.MakeValid();
                resultGeom.Dispose();
                resultGeom = resultGeom2;
            }

            if (singlePoly.InRings.Length > 0)
            {
                Geometry? inPolygonGeom = null;
                // A single hole needs no union; it is only repaired.
                if (singlePoly.InRings.Length == 1)
                {
                    inPolygonGeom = GDALGeometryConverter.GetGDALSinglePolygon(
                        new DSinglePolygon(singlePoly.InRings[0]));
                    if (!inPolygonGeom.IsValid())
                    {
                        var resultGeom2 = inPolygonGeom.MakeValid();
                        inPolygonGeom.Dispose();
                        inPolygonGeom = resultGeom2;
                    }
                }
                else
                {
                    // Several holes are gathered and unioned, so overlapping or touching holes
                    // become one area before the subtraction.
                    using var multiPolyResult = new Geometry(
                        GDALFeatureTableHelpers.GetGeometryType(
                            GeometryType.Polygon, singlePoly.IsZAware, false));
                    foreach (var inRing in singlePoly.InRings)
                    {
                        var inPolyGeom = GDALGeometryConverter.GetGDALSinglePolygon(
                            new DSinglePolygon(inRing));
                        if (!inPolyGeom.IsValid())
                        {
                            var inPolyGeom2 = inPolyGeom.MakeValid();
                            inPolyGeom.Dispose();
                            inPolyGeom = inPolyGeom2;
                        }
                        AddSingleOrMultiPolygonToMultiPolygonAndDispose(multiPolyResult, inPolyGeom);
                    }
                    // UnaryUnion returns a new geometry; multiPolyResult itself is disposed by its
                    // using at the end of this block.
                    inPolygonGeom = multiPolyResult.UnaryUnion();
                    if (!inPolygonGeom.IsValid())
                    {
                        var inPolygonGeom2 = inPolygonGeom.MakeValid();
                        inPolygonGeom.Dispose();
                        inPolygonGeom = inPolygonGeom2;
                    }
                }

                Geometry? tempGeom;
                // Subtracting the merged holes cuts them out of the exterior; any hole area lying
                // outside the exterior has no effect. Both inputs are disposed right after,
                // because the difference is a new geometry.
                tempGeom = resultGeom.Difference(inPolygonGeom);

                inPolygonGeom.Dispose();
                resultGeom.Dispose();

                resultGeom = tempGeom;
                if (!resultGeom.IsValid())
                {
                    tempGeom = resultGeom.MakeValid();
                    resultGeom.Dispose();
                    resultGeom = tempGeom;
                }
            }
        }
        return resultGeom;
    }

    #endregion MakeValidPolygon

    #region ComputeShrinkedAndBuffered

    /// <summary>
    /// Shrinks with a negative buffer, then grows with a positive one, skipping any step whose
    /// amount is zero. When both amounts are zero, the input instance is returned without
    /// conversion. With shrink 2 and buffer 2, parts narrower than 4 units vanish and the rest come
    /// back with rounded corners.
    /// </summary>
    public DGeometry? ComputeShrinkedAndBuffered(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double shrink, double buffer, int quadSegs = 8)
    {
        if (shrink == 0 && buffer == 0)
        {
            return first;
        }
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        // When shrink is zero, resultGeom is the same object as geom. The reference check in the
        // finally block keeps it from being disposed alongside the using that owns geom.
        var resultGeom = shrink == 0 ? geom : geom.Buffer(-shrink, quadSegs);
        try
        {
            var resultGeom2 = buffer == 0 ? resultGeom : resultGeom.Buffer(buffer, quadSegs);
            try
            {
                return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
            }
            finally
            {
                // resultGeom2 can likewise be resultGeom itself, and that object is already
                // released by the outer finally block.
                if (resultGeom2 != resultGeom)
                {
                    resultGeom2?.Dispose();
                }
            }
        }
        finally
        {
            if (resultGeom != geom)
            {
                resultGeom?.Dispose();
            }
        }
    }

    #endregion ComputeShrinkedAndBuffered

    #region ComputeBuffered

    /// <summary>
    /// A zero distance returns the input instance untouched; quadSegs is the number of segments
    /// used per quarter circle at rounded corners.
    /// </summary>
    public DGeometry? ComputeBuffered(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double distance, int quadSegs = 8)
    {
        if (distance == 0)
        {
            return first;
        }
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var resultGeom2 = geom!.Buffer(distance, quadSegs);
        return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
    }

    public DGeometry? ComputeBufferedSquared(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, double distance)
    {
        return GeosGeometryOperator.ComputeBufferedSquared(geoOpCheckMode, first, distance);
    }

    #endregion ComputeBuffered

    #region MinimumBounding, ...

    public DGeometry? ComputeMinimumRotatedRectangle(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first)
    {
        return GeosGeometryOperator.ComputeMinimumRotatedRectangle(geoOpCheckMode, first);
    }

    public DGeometry? ComputeMinimumBoundingCircle(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, out DVector2 center, out double radius)
    {
        return GeosGeometryOperator.ComputeMinimumBoundingCircle(geoOpCheckMode, first, out center, out radius);
    }

    /// <summary>
    /// The centroid comes back from OGR as a new geometry, and ToPoint then turns the converted
    /// result into a DPoint.
    /// </summary>
    public DPoint ComputeCentroid(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var resultGeom2 = geom.Centroid();
        return DGeometry.ToPoint(GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip), true, true);
    }

    public DGeometry? ComputeConvexHull(GeoOpCheckModeBase geoOpCheckMode, DGeometry first)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var resultGeom2 = geom.ConvexHull();
        return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
    }

    #endregion MinimumBounding, ...

    #region Difference, Distance, ...

    /// <summary>
    /// This method and the set operations below return their result in the spatial reference of
    /// first, whatever other uses.
    /// </summary>
    public DGeometry? ComputeDifference(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geomOther = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        using var resultGeom2 = geom.Difference(geomOther);
        return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
    }

    /// <summary>
    /// Returns the OGR distance as a raw number in coordinate units, without converting any
    /// geometry back.
    /// </summary>
    public double ComputeDistance(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geomOther = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        return geom.Distance(geomOther);
    }

    public DGeometry? ComputeIntersection(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geomOther = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        using var resultGeom2 = geom.Intersection(geomOther);
        return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
    }

    public DGeometry? ComputeSymmetricDifference(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geomOther = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        using var resultGeom2 = geom.SymmetricDifference(geomOther);
        return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
    }

    public DGeometry? ComputeUnion(
        GeoOpCheckModeBase geoOpCheckMode, DGeometry first, DGeometry other)
    {
        using var geom = GDALGeometryConverter.GetGDAL(first, geoOpCheckMode);
        using var geomOther = GDALGeometryConverter.GetGDAL(other, geoOpCheckMode);
        using var resultGeom2 = geom.Union(geomOther);
        return GDALGeometryConverter.FromGDAL(resultGeom2, geoOpCheckMode, first.SpatRef, OrganizePolygonMode.Skip);
    }

    /// <summary>
    /// No input throws. One polygon is returned as a multipolygon, and two go through ComputeUnion.
    /// Larger sets are sorted by the sum of each extent's minimum X and Y, so a minimum corner of
    /// (1,2) with sum 3 comes before (0,5) with sum 5. The sort reorders the caller's array in
    /// place.
    /// </summary>
    public DMultiPolygon ComputeUnionCascaded(
        GeoOpCheckModeBase geoOpCheckMode, DSinglePolygon[] polygons)
    {
        if (polygons == null || polygons.Length == 0)
        {
            throw new ArgumentException(@"No polygons provided!");
        }
        if (polygons.Length == 1)
        {
            return polygons[0].ToMultiPolygon(true, true);
        }
        if (polygons.Length == 2)
        {
            return DGeometry.GetPolygonComponents(ComputeUnion(geoOpCheckMode, polygons[0], polygons[1]));
        }

        // Captured before sorting, so the Z-awareness and spatial reference come from the caller's
        // first element.
        var firstPoly = polygons[0];
        Array.Sort(
            polygons,
            (polyA, polyB) =>
            {
                var minA = polyA.Extent.Min;
                var minB = polyB.Extent.Min;
                return (minA.X + minA.Y).CompareTo(minB.X + minB.Y);
            });
        using var resultGeom = new Geometry(
            GDALFeatureTableHelpers.GetGeometryType(
                GeometryType.Polygon, firstPoly.IsZAware, false));
        // With 8 worker threads the threaded path needs more than 16 polygons; smaller sets are
        // added sequentially.
        if (UseMultithreading
            && polygons.Length > 2 * ApplicationInfo.WorkerThreadCount)
        {
            var maxThreadCount = Math.Min(
                UnionMultithreadingFactor * ApplicationInfo.WorkerThreadCount,
                polygons.Length / 2);
            var items = new UnionCascadedWorkItem[maxThreadCount];
            // Passed by reference into each work item constructor, so each item sees the value the
            // previous construction left.
            var xVal = 0;
            for (var i = 0; i < maxThreadCount; i++)
            {
                items[i] = new UnionCascadedWorkItem(maxThreadCount, polygons, ref xVal);
            }
            var worker = new UnionCascadedWorker();
            // The accumulator is given resultGeom, the same container that the single
            // UnionCascaded call below reads.
            var accumulator = new AccumulateResultsWorker(resultGeom);
            var threadWorker = new Threading.ThreadSafeItemsWorker<UnionCascadedWorkItem>(
                worker, accumulator);
            threadWorker.RunWorkItems(items, ApplicationInfo.WorkerThreadCount);
        }
        else
        {
            foreach (var singlePoly in polygons)
            {
                resultGeom.AddGeometryDirectlyAndDispose(GDALGeometryConverter.GetGDALSinglePolygon(singlePoly));
            }
        }

        // One cascaded union runs over the filled container, whichever path filled it.
        using var resultGeom2 = resultGeom.UnionCascaded();
        return DGeometry.GetPolygonComponents(
            GDALGeometryConverter.FromGDAL(
                resultGeom2, geoOpCheckMode, firstPoly.SpatRef, OrganizePolygonMode.Skip));
    }

    /// <summary>
    /// A single entry is returned as the same instance, with no conversion or check-mode
    /// processing. Otherwise each multipolygon is converted with the check mode, collected,
    /// unioned, and reduced to its polygonal parts.
    /// </summary>
    public DMultiPolygon ComputeUnaryUnionPolygon(
        ProcessInfo processInfo, GeoOpCheckModeBase geoOpCheckMode, List<DMultiPolygon> polygons)
    {
        if (polygons == null || polygons.Count == 0)
        {
            throw new ArgumentException(@"No polygons provided!");
        }
        if (polygons.Count == 1)
        {
            return polygons[0];
        }

        var firstPoly = polygons[0];
        using var resultGeom = new Geometry(
            GDALFeatureTableHelpers.GetGeometryType(
                GeometryType.MultiPolygon, firstPoly.IsZAware, false));
        foreach (var singlePoly in polygons)
        {
            resultGeom.AddGeometryDirectlyAndDispose(GDALGeometryConverter.GetGDAL(singlePoly, geoOpCheckMode));
        }

        using var resultGeom2 = resultGeom.UnaryUnion();
        return DGeometry.GetPolygonComponents(
            GDALGeometryConverter.FromGDAL(
                resultGeom2, geoOpCheckMode, firstPoly.SpatRef, OrganizePolygonMode.Skip));
    }

    /// <summary>
    /// A single geometry is returned as is unless it is a multipolygon; a lone multipolygon still
    /// goes through the union, which dissolves its overlapping parts. The result is not filtered to
    /// polygons, so mixed types can come back.
    /// </summary>
    public DGeometry? ComputeUnaryUnion(
        ProcessInfo processInfo, GeoOpCheckModeBase geoOpCheckMode, List<DGeometry> geometries)
    {
        if (geometries == null || geometries.Count == 0)
        {
            throw new ArgumentException(@"No geometries provided!");
        }
        if (geometries.Count == 1 && geometries[0].GeoType != GeometryType.MultiPolygon)
        {
            return geometries[0];
        }

        var firstGeom = geometries[0];
        using var resultGeom = new Geometry(
            GDALFeatureTableHelpers.GetGeometryType(
                GeometryType.MultiPolygon, firstGeom.IsZAware, false));
        foreach (var singlePoly in geometries)
        {
            resultGeom.AddGeometryDirectlyAndDispose(GDALGeometryConverter.GetGDAL(singlePoly, geoOpCheckMode));
        }

        using var resultGeom2 = resultGeom.UnaryUnion();
        return GDALGeometryConverter.FromGDAL(
            resultGeom2, geoOpCheckMode, firstGeom.SpatRef, OrganizePolygonMode.Skip);
    }

    /// <summary>
    /// Unwraps the prepared geometries, unions them through the overload above, and wraps the
    /// result with the check mode cast to GeoOpCheckMode. The null-forgiving operator is there
    /// because that overload is declared to return null.
    /// </summary>
    public IPreparedGeometry ComputeUnaryUnion(
        GeoOpCheckModeBase geoOpCheckMode, List<IPreparedGeometry> geometries)
    {
        return new DummyPreparedGeometry(ComputeUnaryUnion(
                ProcessInfo.NoDialog, geoOpCheckMode, geometries.Select(g => g.Geometry).ToList())!, (GeoOpCheckMode)geoOpCheckMode);
    }

    /// <summary>
    /// Triangulation and the Voronoi diagram below are both forwarded unchanged to the GEOS
    /// operator.
    /// </summary>
    public DGeometryCollection ComputeDelaunayTriangulation(
        GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, double tolerance)
    {
        return GeosGeometryOperator.ComputeDelaunayTriangulation(geoCheckBase, mp, tolerance);
    }

    public DGeometryCollection ComputeVoronoiDiagram(
        GeoOpCheckModeBase geoCheckBase, DMultiPoint mp, Extent? extent, double tolerance)
    {
        return GeosGeometryOperator.ComputeVoronoiDiagram(geoCheckBase, mp, extent, tolerance);
    }

    /// <summary>
    /// Nothing is prepared in OGR here; the geometry and the cast check mode are simply stored in
    /// the wrapper.
    /// </summary>
    public IPreparedGeometry CreatePreparedGeometry(GeoOpCheckModeBase geoOpCheckMode, DGeometry geometry)
    {
        return new DummyPreparedGeometry(geometry, (GeoOpCheckMode)geoOpCheckMode);
    }

    #endregion Difference, Distance, ...

    #endregion Methods
}
