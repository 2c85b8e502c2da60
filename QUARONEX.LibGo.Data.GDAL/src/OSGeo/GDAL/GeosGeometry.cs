/*
 * Wraps a native GEOS geometry handle and offers GEOS predicates, measures and constructive
 * operations on it. Every method takes the GeosContext from GeosContext.Get, calls the reentrant
 * _r function with that context's handle, and hands the raw result back to the context, which
 * turns it into a bool, a checked status or a new GeosGeometry. The isOwned flag decides whether
 * Dispose destroys the native geometry. A geometry must stay undisposed while any
 * GeosPreparedGeometry made from it is in use.
 */
using System.Runtime.InteropServices;
using System.Text;
using QUARONEX.LibGo.Vector;

namespace OSGeo.GDAL;

/// <summary>
/// Managed wrapper of a native GEOS geometry, worked on through the context of the calling thread.
/// An owned geometry is destroyed on Dispose; results of operations are new owned geometries the
/// caller disposes.
/// </summary>
public sealed class GeosGeometry : IDisposable
{
    /// <summary>
    /// Reset to default by Dispose, so a second Dispose finds a zero pointer and destroys nothing.
    /// </summary>
    private GeosGeometryHandle handle;
    /// <summary>
    /// When false, Dispose only clears the wrapper and leaves the native geometry to whoever owns
    /// it.
    /// </summary>
    private bool isOwned;

    /// <summary>
    /// The caller picks ownership: true makes this object destroy the native geometry, as
    /// MinimumBoundingCircle does for its center point.
    /// </summary>
    internal GeosGeometry(GeosGeometryHandle handle, bool isOwned)
    {
        this.handle = handle;
        this.isOwned = isOwned;
    }

    /// <summary>
    /// Exposed internally so GeosPreparedGeometry can pass the other geometry to its native calls.
    /// </summary>
    internal GeosGeometryHandle Handle => handle;

    /// <summary>
    /// The new empty polygon is owned by the caller and must be disposed.
    /// </summary>
    public static GeosGeometry CreateEmptyPolygon()
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSGeom_createEmptyPolygon_r(context.Handle));
    }

    /// <summary>
    /// GEOS takes over the parts it is given, so clones are passed and the caller keeps, and
    /// disposes, its own geometries.
    /// </summary>
    public static GeosGeometry CreateCollection(GeosGeomTypes type, List<GeosGeometry> geometries)
    {
        var context = GeosContext.Get();
        // One clone per input, in list order, so parts[i] belongs to geometries[i]; an empty list
        // gives a collection with no parts.
        var parts = new GeosGeometryHandle[geometries.Count];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = GeosNativeMethods.GEOSGeom_clone_r(context.Handle, geometries[i].handle);
            // A zero pointer marks a failed clone: the clones made so far are destroyed, since
            // GEOS has not taken them over yet, and then the context raises the error.
            if (parts[i].Ptr == IntPtr.Zero)
            {
                for (int j = 0; j < i; j++)
                    GeosNativeMethods.GEOSGeom_destroy_r(context.Handle, parts[j]);
                context.throwGeosException();
            }
        }

        // The count is the array length cast to uint, as the native signature expects.
        return context.returnGeometry(GeosNativeMethods.GEOSGeom_createCollection_r(context.Handle, type, parts, (uint)parts.Length));
    }

    /// <summary>
    /// Tests a DE-9IM matrix, as returned by Relate, against a pattern such as "T*F**FFF*".
    /// </summary>
    public static unsafe bool PatternMatch(string intersectionMatrix, string pattern)
    {
        var context = GeosContext.Get();
        // GEOS reads C strings, so each string gets a terminating zero byte; the ASCII encoding
        // turns any non-ASCII character into a '?' byte.
        var matrix = Encoding.ASCII.GetBytes(intersectionMatrix + "\0");
        var patternBytes = Encoding.ASCII.GetBytes(pattern + "\0");
        // fixed pins both byte arrays so the pointers stay valid for the whole native call.
        fixed (byte* m = matrix)
        fixed (byte* p = patternBytes)
            return context.returnBoolResult(GeosNativeMethods.GEOSRelatePatternMatch_r(context.Handle, m, p));
    }

    public GeosGeometry Clone()
    {
        var context = GeosContext.Get();
        // The clone is an independent owned copy and must be disposed apart from this geometry.
        return context.returnGeometry(GeosNativeMethods.GEOSGeom_clone_r(context.Handle, handle));
    }

    /// <summary>
    /// The prepared geometry refers to this one, so it must be disposed before this geometry.
    /// </summary>
    public GeosPreparedGeometry Prepare()
    {
        var context = GeosContext.Get();
        var prepared = GeosNativeMethods.GEOSPrepare_r(context.Handle, handle);
        // checkNotNull runs before the wrapper is built, so a failed prepare does not yield a
        // GeosPreparedGeometry holding a zero handle.
        context.checkNotNull(prepared.Ptr);
        return new GeosPreparedGeometry(prepared);
    }

    #region Predicates

    public bool IsValid()
    {
        var context = GeosContext.Get();
        // GEOS reports true, false or an error in one char, which returnBoolResult turns into the
        // bool or a failure.
        return context.returnBoolResult(GeosNativeMethods.GEOSisValid_r(context.Handle, handle));
    }

    /// <summary>
    /// Topological equality (GEOSEquals).
    /// </summary>
    public bool Equals(GeosGeometry other)
    {
        var context = GeosContext.Get();
        // Point-set equality: two lines with the same vertices in reverse order count as equal
        // here.
        return context.returnBoolResult(GeosNativeMethods.GEOSEquals_r(context.Handle, handle, other.handle));
    }

    /// <summary>
    /// Each binary predicate passes this geometry as the first GEOS argument, so a.Contains(b) asks
    /// whether a contains b and a.Within(b) whether a lies inside b.
    /// </summary>
    public bool Contains(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSContains_r(context.Handle, handle, other.handle));
    }

    public bool Crosses(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSCrosses_r(context.Handle, handle, other.handle));
    }

    public bool Disjoint(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSDisjoint_r(context.Handle, handle, other.handle));
    }

    public bool Intersects(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSIntersects_r(context.Handle, handle, other.handle));
    }

    public bool Overlaps(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSOverlaps_r(context.Handle, handle, other.handle));
    }

    public bool Touches(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSTouches_r(context.Handle, handle, other.handle));
    }

    public bool Within(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult(GeosNativeMethods.GEOSWithin_r(context.Handle, handle, other.handle));
    }

    public bool DistanceWithin(GeosGeometry other, double distance)
    {
        var context = GeosContext.Get();
        // True when the shortest distance between the two geometries is less than or equal to
        // distance.
        return context.returnBoolResult(GeosNativeMethods.GEOSDistanceWithin_r(context.Handle, handle, other.handle, distance));
    }

    /// <summary>
    /// The DE-9IM intersection matrix of this geometry and the other, e.g. "212101212".
    /// </summary>
    public string Relate(GeosGeometry other)
    {
        var context = GeosContext.Get();
        var matrix = GeosNativeMethods.GEOSRelate_r(context.Handle, handle, other.handle);
        // The matrix is a C string allocated by GEOS; a zero pointer means the call failed and is
        // raised before anything is read.
        context.checkNotNull(matrix);
        try
        {
            return Marshal.PtrToStringAnsi(matrix);
        }
        finally
        {
            // The native string is freed even if marshalling throws, since only the managed copy
            // leaves this method.
            GeosNativeMethods.GEOSFree_r(context.Handle, matrix);
        }
    }

    public unsafe bool RelatePattern(GeosGeometry other, string pattern)
    {
        var context = GeosContext.Get();
        // Uses the same zero-terminated ASCII encoding as PatternMatch.
        var patternBytes = Encoding.ASCII.GetBytes(pattern + "\0");
        fixed (byte* p = patternBytes)
            return context.returnBoolResult(GeosNativeMethods.GEOSRelatePattern_r(context.Handle, handle, other.handle, p));
    }

    #endregion

    #region Measures

    public double Distance(GeosGeometry other)
    {
        var context = GeosContext.Get();
        // The status is checked first, so a failed call raises instead of returning an unset
        // distance.
        context.checkResult(GeosNativeMethods.GEOSDistance_r(context.Handle, handle, other.handle, out var distance));
        return distance;
    }

    /// <summary>
    /// The closest point on this geometry (a) and on the other (b).
    /// </summary>
    public void NearestPoints(GeosGeometry other, out DVector2 a, out DVector2 b)
    {
        var context = GeosContext.Get();
        // The returned two-point sequence holds the point on this geometry at index 0 and the
        // point on other at index 1; only X and Y are copied, and using disposes the sequence
        // afterwards.
        using var points = context.returnCoordSeq(GeosNativeMethods.GEOSNearestPoints_r(context.Handle, handle, other.handle));
        points.GetXY(0, out var ax, out var ay);
        points.GetXY(1, out var bx, out var by);
        a = new DVector2(ax, ay);
        b = new DVector2(bx, by);
    }

    #endregion

    #region Constructive operations

    public GeosGeometry MakeValid()
    {
        var context = GeosContext.Get();
        // Returns a new geometry and leaves this one as it was, valid or not.
        return context.returnGeometry(GeosNativeMethods.GEOSMakeValid_r(context.Handle, handle));
    }

    public GeosGeometry UnaryUnion()
    {
        var context = GeosContext.Get();
        // Merges all parts of this single geometry, e.g. overlapping polygons of one collection,
        // into their union.
        return context.returnGeometry(GeosNativeMethods.GEOSUnaryUnion_r(context.Handle, handle));
    }

    public GeosGeometry Union(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSUnion_r(context.Handle, handle, other.handle));
    }

    public GeosGeometry Intersection(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSIntersection_r(context.Handle, handle, other.handle));
    }

    public GeosGeometry Difference(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSDifference_r(context.Handle, handle, other.handle));
    }

    public GeosGeometry SymmetricDifference(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSSymDifference_r(context.Handle, handle, other.handle));
    }

    public GeosGeometry Buffer(double width, int quadSegs)
    {
        var context = GeosContext.Get();
        // quadSegs is the number of segments per quarter circle of a rounded corner: 8 turns the
        // buffer of a point into a 32-sided polygon.
        return context.returnGeometry(GeosNativeMethods.GEOSBuffer_r(context.Handle, handle, width, quadSegs));
    }

    public GeosGeometry BufferWithStyle(double width, int quadSegs, GeosBufferCapStyle capStyle, GeosBufferJoinStyle joinStyle, double mitreLimit)
    {
        var context = GeosContext.Get();
        // The style enums are passed as their int values, so their members must match the GEOS
        // constants.
        return context.returnGeometry(GeosNativeMethods.GEOSBufferWithStyle_r(context.Handle, handle, width, quadSegs, (int)capStyle, (int)joinStyle, mitreLimit));
    }

    public GeosGeometry ConvexHull()
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSConvexHull_r(context.Handle, handle));
    }

    public GeosGeometry Centroid()
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSGetCentroid_r(context.Handle, handle));
    }

    public GeosGeometry MinimumRotatedRectangle()
    {
        var context = GeosContext.Get();
        return context.returnGeometry(GeosNativeMethods.GEOSMinimumRotatedRectangle_r(context.Handle, handle));
    }

    public GeosGeometry MinimumBoundingCircle(out DVector2 center, out double radius)
    {
        var context = GeosContext.Get();
        // GEOS returns the circle and also fills radius and a new center point handle.
        var circle = context.returnGeometry(GeosNativeMethods.GEOSMinimumBoundingCircle_r(context.Handle, handle, out radius, out var centerHandle));
        // The center point is wrapped as owned, so the using block destroys it after its X and Y
        // are read, even if reading fails.
        using (var centerPoint = new GeosGeometry(centerHandle, true))
        {
            context.checkResult(GeosNativeMethods.GEOSGeomGetX_r(context.Handle, centerHandle, out var x));
            context.checkResult(GeosNativeMethods.GEOSGeomGetY_r(context.Handle, centerHandle, out var y));
            center = new DVector2(x, y);
        }
        // Only the circle goes to the caller; the center survives as the DVector2 copy.
        return circle;
    }

    public GeosGeometry GEOSDelaunayTriangulation(double tolerance, bool onlyEdges)
    {
        var context = GeosContext.Get();
        // onlyEdges true asks for the triangle edges as lines, false for the triangles as
        // polygons; the bool becomes the C int 1 or 0.
        return context.returnGeometry(GeosNativeMethods.GEOSDelaunayTriangulation_r(context.Handle, handle, tolerance, onlyEdges ? 1 : 0));
    }

    /// <summary>
    /// A null envelope lets GEOS choose the extent of the diagram.
    /// </summary>
    public GeosGeometry VoronoiDiagram(GeosGeometry envelope, double tolerance, GEOSVoronoiFlags flags)
    {
        var context = GeosContext.Get();
        // envelope?.handle ?? default turns a null envelope into a zero handle.
        return context.returnGeometry(GeosNativeMethods.GEOSVoronoiDiagram_r(context.Handle, handle, envelope?.handle ?? default, tolerance, (int)flags));
    }

    #endregion

    public void Dispose()
    {
        // Only owned, non-zero handles are destroyed; others are left to their owner.
        if (isOwned && handle.Ptr != IntPtr.Zero)
            GeosNativeMethods.GEOSGeom_destroy_r(GeosContext.Get().Handle, handle);

        // Clearing both fields makes Dispose repeatable: a second call destroys nothing.
        isOwned = false;
        handle = default;
    }
}
