/*
 * Wraps each geometry kind in an IAddMissingVertices adapter that exposes its lines and rings as
 * SplitInfo paths and offers its points for the missing-vertex computations. GetAdjustedGeometry
 * then rebuilds the geometry from those paths. Point, multipoint and dummy adapters have no paths
 * and hand their geometry back unchanged with zero adjustments. Container adapters build their
 * child adapters once in the constructor. When adjusting, they return the original instance if no
 * child changed, otherwise a new container that reuses every unchanged child, and they sum the
 * children's adjustment counts.
 */
using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
/// Adapter with no paths and no points, so the intersection loops never touch it; its geometry is
/// returned as is.
/// </summary>
public class DummyMissingVertices : IAddMissingVertices
{
    public DGeometry Geometry { get; }

    public DummyMissingVertices(DGeometry geometry)
    {
        Geometry = geometry;
    }

    public IEnumerable<SplitInfo> Paths
    {
        get { yield break; }
    }

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        yield break;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;
        return Geometry;
    }
}

/// <summary>
/// A point takes part only through its single coordinate, which is enumerated whatever
/// includePathPoints says. It has no paths to split.
/// </summary>
public class PointMissingVertices : IAddMissingVertices
{
    private readonly DPoint geometry;

    public DGeometry Geometry => geometry;

    public IEnumerable<SplitInfo> Paths
    {
        get { yield break; }
    }

    public PointMissingVertices(DPoint geometry)
    {
        this.geometry = geometry;
    }

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        yield return geometry.Vec2;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;
        return geometry;
    }
}

/// <summary>
/// Like the point adapter, but for every point of the multipoint; includePathPoints is ignored
/// because these points are the geometry itself.
/// </summary>
public class MultiPointMissingVertices : IAddMissingVertices
{
    private readonly DMultiPoint geometry;

    public DGeometry Geometry => geometry;

    public IEnumerable<SplitInfo> Paths
    {
        get { yield break; }
    }

    public MultiPointMissingVertices(DMultiPoint geometry)
    {
        this.geometry = geometry;
    }

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        return geometry.AllPoints;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;
        return geometry;
    }
}

/// <summary>
/// Treats one line as one path; the SplitInfo made from it is where vertices to add are gathered.
/// </summary>
public class LineMissingVertices : IAddMissingVertices
{
    private readonly DLine line;
    public readonly SplitInfo LineSplitInfo;

    public DGeometry Geometry => line;

    /// <summary>
    /// The line's own vertices are offered as points only when includePathPoints is set.
    /// </summary>
    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        return includePathPoints ? line.AllPoints : Enumerable.Empty<DVector2>();
    }

    public IEnumerable<SplitInfo> Paths
    {
        get { yield return LineSplitInfo; }
    }

    public LineMissingVertices(DLine line)
    {
        this.line = line;
        LineSplitInfo = new SplitInfo(line);
    }

    /// <summary>
    /// Adds the vertices held in LineSplitInfo and returns a new line only when at least one was
    /// added. Otherwise the original instance comes back, which the container adapters detect by
    /// reference.
    /// </summary>
    public DLine GetAdjustedLine(out int adjustments, List<ProblemPosition> problems, bool recomputeIntersection)
    {
        // The problems list, the MissingVertex kind and recomputeIntersection are all passed
        // through to the SplitInfo; the returned count becomes the adjustment count.
        adjustments = LineSplitInfo.AddIntersectionVertices(out var points, out var distancesFromStart, problems,
            GeometryProblem.MissingVertex, recomputeIntersection);

        if (adjustments > 0)
        {
            // The new line keeps the original spatial reference and takes the distances from start
            // produced together with the points.
            return new DLine(points, distancesFromStart, line.SpatRef);
        }

        return line;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        return GetAdjustedLine(out adjustments, problems, recomputeIntersection);
    }
}

/// <summary>
/// Holds one LineMissingVertices per member line, in the polyline's order, so Lines[i] always
/// matches polyline.Lines[i].
/// </summary>
public class PolylineMissingVertices : IAddMissingVertices
{
    private readonly DPolyline polyline;
    public readonly LineMissingVertices[] Lines;

    public DGeometry Geometry => polyline;

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        return includePathPoints ? polyline.AllPoints : Enumerable.Empty<DVector2>();
    }

    /// <summary>
    /// Yields the member lines' paths in order, one per line.
    /// </summary>
    public IEnumerable<SplitInfo> Paths
    {
        get
        {
            foreach (var line in Lines)
            {
                yield return line.LineSplitInfo;
            }
        }
    }

    public PolylineMissingVertices(DPolyline polyline)
    {
        this.polyline = polyline;
        Lines = new LineMissingVertices[polyline.Lines.Length];
        for (var i = 0; i < Lines.Length; i++)
        {
            Lines[i] = new LineMissingVertices(polyline.Lines[i]);
        }
    }

    /// <summary>
    /// Rebuilds the polyline only when some member line changed, and sums the adjustments of all
    /// lines either way.
    /// </summary>
    public DPolyline GetAdjustedPolyline(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;

        // Stays null while every line so far is unchanged, so an untouched polyline allocates no
        // builder.
        ImmutableArrayFixedSizeBuilder<DLine>? lines = null;
        for (var i = 0; i < Lines.Length; i++)
        {
            var line = Lines[i].GetAdjustedLine(out var singleAdjustments, problems, recomputeIntersection);
            adjustments += singleAdjustments;

            // Example: with three lines where only the second gains vertices, the builder is
            // created at i = 1. Slot 0 then gets the original first line, slot 1 the new line and
            // slot 2 the original third line.
            if (!ReferenceEquals(line, polyline.Lines[i]))
            {
                // On the first changed line, the unchanged lines before index i are copied in, so
                // no earlier slot stays empty.
                if (lines == null)
                {
                    lines = new(Lines.Length);
                    for (int j = 0; j < i; j++)
                    {
                        lines[j] = polyline.Lines[j];
                    }
                }

                lines[i] = line;
            }
            else if (lines != null)
            {
                // Once the builder exists, unchanged lines must still be copied so every slot is
                // filled before MoveToImmutable.
                lines[i] = polyline.Lines[i];
            }
        }

        if (lines != null)
            return new DPolyline(lines.MoveToImmutable(), polyline.SpatRef);

        return polyline;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        return GetAdjustedPolyline(out adjustments, problems, recomputeIntersection);
    }
}

/// <summary>
/// Members are wrapped by PrepareMissingVertices, and both points and paths of all members are
/// chained in member order.
/// </summary>
public class GeometryCollectionMissingVertices : IAddMissingVertices
{
    private readonly DGeometryCollection geometryCollection;
    public readonly IAddMissingVertices[] Geometries;

    public DGeometry Geometry => geometryCollection;

    /// <summary>
    /// Each member decides for itself whether includePathPoints adds its vertices.
    /// </summary>
    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        foreach (var addMissingVertices in Geometries)
        {
            foreach (var p in addMissingVertices.EnumeratePoints(includePathPoints))
            {
                yield return p;
            }
        }
    }

    /// <summary>
    /// Flattens the members' paths into one sequence, in member order.
    /// </summary>
    public IEnumerable<SplitInfo> Paths
    {
        get
        {
            foreach (var addMissingVertices in Geometries)
            {
                foreach (var pathInfo in addMissingVertices.Paths)
                {
                    yield return pathInfo;
                }
            }
        }
    }

    public GeometryCollectionMissingVertices(DGeometryCollection geometryCollection)
    {
        this.geometryCollection = geometryCollection;
        Geometries = new IAddMissingVertices[geometryCollection.Geometries.Length];
        for (var i = 0; i < Geometries.Length; i++)
        {
            Geometries[i] = geometryCollection.Geometries[i].PrepareMissingVertices();
        }
    }

    public DGeometryCollection GetAdjustedGeometryCollection(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;

        ImmutableArrayFixedSizeBuilder<DGeometry>? geometries = null;

        for (var i = 0; i < Geometries.Length; i++)
        {
            var geometry = Geometries[i].GetAdjustedGeometry(out var singleAdjustments, problems, recomputeIntersection);
            adjustments += singleAdjustments;

            // A member counts as changed when its adapter returns any object other than the
            // original member; the same lazy builder scheme as for polylines fills the remaining
            // slots.
            if (!ReferenceEquals(geometry, geometryCollection.Geometries[i]))
            {
                if (geometries == null)
                {
                    geometries = new(Geometries.Length);
                    for (int j = 0; j < i; j++)
                    {
                        geometries[j] = geometryCollection.Geometries[j];
                    }
                }

                geometries[i] = geometry;
            }
            else if (geometries != null)
            {
                geometries[i] = geometryCollection.Geometries[i];
            }
        }

        // The new collection keeps the spatial reference and the Z-awareness flag of the original.
        if (geometries != null)
            return new DGeometryCollection(geometries.MoveToImmutable(), geometryCollection.SpatRef,
                geometryCollection.IsZAware);

        return geometryCollection;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        return GetAdjustedGeometryCollection(out adjustments, problems, recomputeIntersection);
    }
}

/// <summary>
/// Holds one SinglePolygonMissingVertices per polygon, index-aligned with multiPolygon.Polygons.
/// </summary>
public class MultiPolygonMissingVertices : IAddMissingVertices
{
    private readonly DMultiPolygon multiPolygon;
    public readonly SinglePolygonMissingVertices[] Polygons;

    public DGeometry Geometry => multiPolygon;

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        return includePathPoints ? multiPolygon.AllPoints : Enumerable.Empty<DVector2>();
    }

    /// <summary>
    /// For each polygon, yields the exterior ring's path first, then the paths of its inner rings.
    /// </summary>
    public IEnumerable<SplitInfo> Paths
    {
        get
        {
            foreach (var polygon in Polygons)
            {
                yield return polygon.ExRing.RingSplitInfo;
                foreach (var inRing in polygon.InRings)
                {
                    yield return inRing.RingSplitInfo;
                }
            }
        }
    }

    public MultiPolygonMissingVertices(DMultiPolygon multiPolygon)
    {
        this.multiPolygon = multiPolygon;
        Polygons = new SinglePolygonMissingVertices[multiPolygon.Polygons.Length];
        for (var i = 0; i < Polygons.Length; i++)
        {
            Polygons[i] = new SinglePolygonMissingVertices(multiPolygon.Polygons[i]);
        }
    }

    /// <summary>
    /// Uses the same copy-on-change scheme over the polygons. A polygon counts as changed when its
    /// exterior ring or any inner ring gained vertices.
    /// </summary>
    public DMultiPolygon GetAdjustedMultiPolygon(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;

        ImmutableArrayFixedSizeBuilder<DSinglePolygon>? polygons = null;

        for (var i = 0; i < Polygons.Length; i++)
        {
            var geometry =
                Polygons[i].GetAdjustedSinglePolygon(out var singleAdjustments, problems, recomputeIntersection);
            adjustments += singleAdjustments;

            if (!ReferenceEquals(geometry, multiPolygon.Polygons[i]))
            {
                if (polygons == null)
                {
                    polygons = new(Polygons.Length);
                    for (int j = 0; j < i; j++)
                    {
                        polygons[j] = multiPolygon.Polygons[j];
                    }
                }

                polygons[i] = geometry;
            }
            else if (polygons != null)
            {
                polygons[i] = multiPolygon.Polygons[i];
            }
        }

        if (polygons != null)
            return new DMultiPolygon(polygons.MoveToImmutable(), multiPolygon.SpatRef);

        return multiPolygon;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        return GetAdjustedMultiPolygon(out adjustments, problems, recomputeIntersection);
    }
}

/// <summary>
/// Holds one ring adapter for the exterior ring and one per inner ring, index-aligned with
/// singlePolygon.InRings.
/// </summary>
public class SinglePolygonMissingVertices : IAddMissingVertices
{
    private readonly DSinglePolygon singlePolygon;
    public readonly RingMissingVertices ExRing;
    public readonly RingMissingVertices[] InRings;

    public DGeometry Geometry => singlePolygon;

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        return includePathPoints ? singlePolygon.AllPoints : Enumerable.Empty<DVector2>();
    }

    public IEnumerable<SplitInfo> Paths
    {
        get
        {
            yield return ExRing.RingSplitInfo;
            foreach (var ring in InRings)
            {
                yield return ring.RingSplitInfo;
            }
        }
    }

    /// <summary>
    /// Shared empty array for polygons without holes, so those skip a fresh allocation.
    /// </summary>
    private static readonly RingMissingVertices[] NoInRings = [];

    public SinglePolygonMissingVertices(DSinglePolygon singlePolygon)
    {
        this.singlePolygon = singlePolygon;
        ExRing = new RingMissingVertices(singlePolygon.ExRing);
        if(singlePolygon.InRings.Length==0)
        {
            InRings = NoInRings;
            return;
        }
        InRings = new RingMissingVertices[singlePolygon.InRings.Length];
        for (var i = 0; i < InRings.Length; i++)
        {
            InRings[i] = new RingMissingVertices(singlePolygon.InRings[i]);
        }
    }

    /// <summary>
    /// Adjusts the exterior ring first, then the inner rings through the lazy builder, and rebuilds
    /// the polygon if either changed.
    /// </summary>
    public DSinglePolygon GetAdjustedSinglePolygon(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        adjustments = 0;

        var exRing = ExRing.GetAdjustedRing(out var singleAdjustments, problems, recomputeIntersection);
        adjustments += singleAdjustments;

        ImmutableArrayFixedSizeBuilder<DRing>? rings = null;

        for (var i = 0; i < InRings.Length; i++)
        {
            var ring = InRings[i].GetAdjustedRing(out singleAdjustments, problems, recomputeIntersection);
            adjustments += singleAdjustments;

            if (!ReferenceEquals(ring, singlePolygon.InRings[i]))
            {
                if (rings == null)
                {
                    rings = new(InRings.Length);
                    for (int j = 0; j < i; j++)
                    {
                        rings[j] = singlePolygon.InRings[j];
                    }
                }

                rings[i] = ring;
            }
            else if (rings != null)
            {
                rings[i] = singlePolygon.InRings[i];
            }
        }

        if (!ReferenceEquals(exRing, singlePolygon.ExRing) || rings != null)
        {
            // When only the exterior ring changed, the original inner ring array is reused
            // unchanged.
            return new DSinglePolygon(exRing, rings == null ? singlePolygon.InRings : rings.MoveToImmutable());
        }

        return singlePolygon;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        return GetAdjustedSinglePolygon(out adjustments, problems, recomputeIntersection);
    }
}

/// <summary>
/// Treats one ring as one path; it works like the line adapter but rebuilds a DRing.
/// </summary>
public class RingMissingVertices : IAddMissingVertices
{
    private readonly DRing ring;
    public readonly SplitInfo RingSplitInfo;

    public DGeometry Geometry => ring;

    public IEnumerable<DVector2> EnumeratePoints(bool includePathPoints)
    {
        return includePathPoints ? ring.AllPoints : Enumerable.Empty<DVector2>();
    }

    public IEnumerable<SplitInfo> Paths
    {
        get { yield return RingSplitInfo; }
    }

    public RingMissingVertices(DRing ring)
    {
        this.ring = ring;
        RingSplitInfo = new SplitInfo(ring);
    }

    /// <summary>
    /// Returns a new ring with the original spatial reference only when vertices were added;
    /// otherwise it returns the same ring instance.
    /// </summary>
    public DRing GetAdjustedRing(out int adjustments, List<ProblemPosition> problems, bool recomputeIntersection)
    {
        adjustments = RingSplitInfo.AddIntersectionVertices(out var points, out var distancesFromStart, problems,
            GeometryProblem.MissingVertex, recomputeIntersection);

        if (adjustments > 0)
        {
            return new DRing(points, distancesFromStart, ring.SpatRef);
        }

        return ring;
    }

    public DGeometry GetAdjustedGeometry(out int adjustments, List<ProblemPosition> problems,
        bool recomputeIntersection)
    {
        return GetAdjustedRing(out adjustments, problems, recomputeIntersection);
    }
}
