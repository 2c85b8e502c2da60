/*
 * Declares the platform-invoke entry points into the GEOS C library's reentrant API, so managed
 * code can build, query, combine, test and serialize geometries. Every call except the version
 * query takes a context from GEOS_init_r. That context must stay alive until all objects made with
 * it are destroyed, and is then released with GEOS_finish_r. Geometries, coordinate sequences,
 * prepared geometries, readers and writers cross the boundary as handle types. Strings and buffers
 * come back as raw pointers that the caller copies and then hands to GEOSFree_r, and the two
 * delegate types let GEOS report messages and poll for interruption.
 */
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL {
public static class GeosNativeMethods
{
    /// <summary>
    /// A bare library name lets the runtime's probing add the platform prefix and extension, so one
    /// declaration finds geos_c.dll on Windows and libgeos_c.so or libgeos_c.dylib elsewhere. Cdecl
    /// on each import matches the C ABI. This matters on 32-bit Windows, where the default would be
    /// stdcall.
    /// </summary>
    private const string GeosDll = "geos_c";

    /// <summary>
    /// Creates a fresh context holding its own handlers and state. A context should not be used by
    /// two threads at once, so each thread calling GEOS concurrently needs its own.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosContextHandle GEOS_init_r();

    /// <summary>
    /// Objects made with this context should already be destroyed before this call, because their
    /// destroy calls also need the context.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOS_finish_r(GeosContextHandle context);

    /// <summary>
    /// The delegate must stay referenced from managed code for as long as the context may call it,
    /// because the marshaled function pointer does not keep the delegate from being collected.
    /// userdata is handed back unchanged on every call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSContext_setNoticeMessageHandler_r(GeosContextHandle context, GEOSMessageHandler handler, IntPtr userdata);

    /// <summary>
    /// Functions that fail return their error value (a null handle, 0, -1 or 2, depending on the
    /// call), and the message text reaches only this handler. The same delegate lifetime rule
    /// applies.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSContext_setErrorMessageHandler_r(GeosContextHandle context, GEOSMessageHandler handler, IntPtr userdata);

    /// <summary>
    /// The same delegate lifetime rule applies to this callback as to the message handlers.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSContext_setInterruptCallback_r(GeosContextHandle context, GEOSContextInterruptCallback cb, IntPtr userData);

    /// <summary>
    /// Returns a deep copy owned by the caller and destroyed separately from g. It is useful before
    /// passing a geometry to a constructor that takes ownership.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_clone_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Empty constructors need no coordinates, and the result reports 1 from GEOSisEmpty_r.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createEmptyPoint_r(GeosContextHandle context);

    /// <summary>
    /// On success the geometry takes ownership of coordSeq, so the sequence must not be destroyed
    /// or reused afterwards; the line-string and ring constructors follow the same rule.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createPoint_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createEmptyLineString_r(GeosContextHandle context);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createLineString_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createEmptyLinearRing_r(GeosContextHandle context);

    /// <summary>
    /// The sequence must be closed and hold at least four points. For example, a unit square is
    /// five points: (0,0), (1,0), (1,1), (0,1), (0,0).
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createLinearRing_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createEmptyPolygon_r(GeosContextHandle context);

    /// <summary>
    /// On success this takes ownership of shell and every hole, while the managed array itself is
    /// only read. numHoles must match the number of holes passed, for example 0 for a polygon
    /// without holes.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createPolygon_r(GeosContextHandle context, GeosGeometryHandle shell, GeosGeometryHandle[] holes, uint numHoles);

    /// <summary>
    /// type selects the collection kind, such as a multipoint or a general geometry collection.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createEmptyCollection_r(GeosContextHandle context, GeosGeomTypes type);

    /// <summary>
    /// On success this takes ownership of all numGeoms members, and the members must suit type, for
    /// example only points for a multipoint.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGeom_createCollection_r(GeosContextHandle context, GeosGeomTypes type, GeosGeometryHandle[] geoms, uint numGeoms);

    /// <summary>
    /// size is the point count and dims is 2 for XY or 3 for XYZ, so the square ring above needs
    /// size 5 and dims 2. The caller owns the sequence until a geometry constructor takes it.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosCoordSequenceHandle GEOSCoordSeq_create_r(GeosContextHandle context, uint size, uint dims);

    /// <summary>
    /// Use this only for sequences the caller still owns. Sequences taken by a constructor or
    /// borrowed from a geometry are freed with that geometry.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSCoordSeq_destroy_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq);

    /// <summary>
    /// idx runs from 0 to size - 1. Each setter returns 0 when GEOS reports an error, such as an
    /// index past the end.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_setX_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, double val);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_setY_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, double val);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_setZ_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, double val);

    /// <summary>
    /// The combined setters write two or three ordinates in one native call, which halves or thirds
    /// the crossings when filling many points.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_setXY_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, double x, double y);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_setXYZ_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, double x, double y, double z);

    /// <summary>
    /// Getters return 0 on error, and in that case the out value must not be used.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getX_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, out double val);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getY_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, out double val);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getZ_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, out double val);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getXY_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, out double x, out double y);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getXYZ_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, uint idx, out double x, out double y, out double z);

    /// <summary>
    /// The count comes through the out parameter; the int return is only a success flag, 0 on
    /// error.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getSize_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, out uint size);

    /// <summary>
    /// dims reads back the width the sequence was created with, 2 or 3.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSCoordSeq_getDimensions_r(GeosContextHandle context, GeosCoordSequenceHandle coordSeq, out uint dims);

    /// <summary>
    /// Overlay operations return a new geometry owned by the caller, or a null handle on error, and
    /// leave their inputs unchanged.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSIntersection_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// Dissolves all parts of one geometry into their union, for example two overlapping squares in
    /// a multipolygon into one polygon.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSUnaryUnion_r(GeosContextHandle handle, GeosGeometryHandle g);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSUnion_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSDifference_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSSymDifference_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// quadsegs is the number of segments per quarter circle, so 8 approximates a buffered point
    /// with a 32-sided polygon. A negative width shrinks polygons instead of growing them.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSBuffer_r(GeosContextHandle context, GeosGeometryHandle g, double width, int quadsegs);

    /// <summary>
    /// endCapStyle 1, 2 and 3 select round, flat and square ends, and joinStyle 1, 2 and 3 select
    /// round, mitre and bevel joins. mitreLimit caps how far a mitre join may reach relative to
    /// width.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSBufferWithStyle_r(GeosContextHandle context, GeosGeometryHandle g, double width, int quadsegs, int endCapStyle, int joinStyle, double mitreLimit);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSConvexHull_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Returns the bounding box as a polygon, or as a point when the box collapses to one.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSEnvelope_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Vertices closer than tolerance to the simplified line are dropped, and the result may be
    /// invalid, for example a ring that touches itself.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSSimplify_r(GeosContextHandle context, GeosGeometryHandle g, double tolerance);

    /// <summary>
    /// Repairs invalid input into a new geometry, and collapsed parts may turn into a
    /// lower-dimension or mixed collection.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSMakeValid_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Rewrites g in place into a canonical vertex and ring order. It returns 0 on success and -1
    /// on error, unlike the calls that return 1 for success.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSNormalize_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Returns the distance along line g to the point on g nearest p, and the normalized form
    /// divides this by the line length. For example, on a line of length 10, a point that projects
    /// 4 units in gives 4 here and 0.4 from the next call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern double GEOSProject_r(GeosContextHandle context, GeosGeometryHandle g, GeosGeometryHandle p);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern double GEOSProjectNormalized_r(GeosContextHandle context, GeosGeometryHandle g, GeosGeometryHandle p);

    /// <summary>
    /// The distance comes through the out parameter, and the return is 1 on success and 0 on error.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSDistance_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2, out double dist);
    
    /// <summary>
    /// Byte-returning predicates give 1 for true, 0 for false and 2 on error, so a test for nonzero
    /// would count errors as true. This one is true when the shortest distance is at most dist.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSDistanceWithin_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2, double dist);

    /// <summary>
    /// Returns a two-point sequence, the first point on g1 and the second on g2, which the caller
    /// owns and frees with GEOSCoordSeq_destroy_r.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosCoordSequenceHandle GEOSNearestPoints_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// The Hausdorff and Fréchet distances use the same out value and success flag as the plain
    /// distance call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSHausdorffDistance_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2, out double dist);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSFrechetDistance_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2, out double dist);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSMinimumRotatedRectangle_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// The returned polygon approximates the circle. The radius and center come back as out values,
    /// and the center point is a separate geometry that the caller also owns.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSMinimumBoundingCircle_r(GeosContextHandle context, GeosGeometryHandle g, out double radius, out GeosGeometryHandle center);

    /// <summary>
    /// Frees a geometry the caller owns. Geometries borrowed from a parent, or handed to a
    /// constructor, must not be passed here.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSGeom_destroy_r(GeosContextHandle context, GeosGeometryHandle geometry);

    /// <summary>
    /// Returns a newly allocated, null-terminated, nine-character DE-9IM matrix string, which the
    /// caller copies and then frees with GEOSFree_r.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GEOSRelate_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// Matches an existing matrix string against a pattern without any geometries. Both pointers
    /// must reach null-terminated ASCII buffers that stay fixed in memory for the call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe byte GEOSRelatePatternMatch_r(GeosContextHandle context, byte* intMatrix, byte* imPattern);

    /// <summary>
    /// tolerance snaps nearby input vertices together. onlyEdges 0 returns the triangles as a
    /// collection of polygons, and a nonzero value returns the edges as a multilinestring.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSDelaunayTriangulation_r(GeosContextHandle context, GeosGeometryHandle g, double tolerance, int onlyEdges);

    /// <summary>
    /// env, when not a null handle, sets the clipping area, which is still enlarged to cover the
    /// input sites. flags 1 asks for the edges as lines instead of the cell polygons.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSVoronoiDiagram_r(GeosContextHandle context, GeosGeometryHandle g, GeosGeometryHandle env, double tolerance, int flags);

    /// <summary>
    /// The pattern is nine characters drawn from T, F, *, 0, 1 and 2; for example, T*F**F*** tests
    /// whether g1 lies within g2. The pointer must reach a null-terminated buffer.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe byte GEOSRelatePattern_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2, byte* imPattern);

    /// <summary>
    /// The named predicates use the 1, 0, 2 byte convention with g1 as the subject, so Covers(g1,
    /// g2) asks whether g1 covers g2 and CoveredBy asks the reverse.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSCoveredBy_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSCovers_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// On successful calls, Intersects is always the negation of Disjoint.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSIntersects_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSContains_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSWithin_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSDisjoint_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSTouches_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSCrosses_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSOverlaps_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// Topological equality ignores vertex order and repeated points, unlike the two stricter
    /// comparisons that follow.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSEquals_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// Compares structure vertex by vertex in the same order, letting each coordinate differ by up
    /// to tolerance.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSEqualsExact_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2, double tolerance);

    /// <summary>
    /// Requires the same type, the same structure and the same coordinate values, with no
    /// tolerance.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSEqualsIdentical_r(GeosContextHandle context, GeosGeometryHandle g1, GeosGeometryHandle g2);

    /// <summary>
    /// Builds indexes over g for repeated predicate tests. g is referenced rather than copied, so
    /// it must outlive the prepared geometry and stay unchanged.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosPreparedGeometryHandle GEOSPrepare_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Destroys only the prepared wrapper; the geometry it was built from is still freed
    /// separately.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSPreparedGeom_destroy_r(GeosContextHandle context, GeosPreparedGeometryHandle g);

    /// <summary>
    /// The prepared geometry comes first, so pg1 takes the g1 role of the matching plain predicate.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedIntersects_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedContains_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    /// <summary>
    /// ContainsProperly is false whenever any part of g2 touches the boundary of pg1.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedContainsProperly_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedCoveredBy_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedCovers_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedCrosses_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedDisjoint_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedOverlaps_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedTouches_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedWithin_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    /// <summary>
    /// Tests a point given by coordinates against pg1 without building a point geometry, and the
    /// result follows the 1, 0, 2 convention.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSPreparedContainsXY_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, double x, double y);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSPreparedIntersectsXY_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, double x, double y);

    /// <summary>
    /// The returned matrix string must be freed with GEOSFree_r, as with the plain relate call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GEOSPreparedRelate_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe byte GEOSPreparedRelatePattern_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2, byte* imPattern);

    /// <summary>
    /// Uses the same success flag and out distance as the plain distance call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSPreparedDistance_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2, out double dist);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern char GEOSPreparedDistanceWithin_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2, double dist);

    /// <summary>
    /// Returns a two-point sequence that the caller owns and destroys, as with the plain
    /// nearest-points call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosCoordSequenceHandle GEOSPreparedNearestPoints_r(GeosContextHandle context, GeosPreparedGeometryHandle pg1, GeosGeometryHandle g2);

    /// <summary>
    /// Area and length use the out-value pattern and return 0 on error; points have area 0, and the
    /// area of lines is also 0.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSArea_r(GeosContextHandle context, GeosGeometryHandle g, out double area);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSLength_r(GeosContextHandle context, GeosGeometryHandle g, out double length);

    /// <summary>
    /// These tests return 1, 0 or 2 like the other byte predicates.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSisEmpty_r(GeosContextHandle context, GeosGeometryHandle g);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSisSimple_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Validity follows OGC rules, so a self-intersecting ring gives 0, and GEOSMakeValid_r can
    /// repair such input.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSisValid_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// The SRID is stored on the geometry, and the setter changes g in place.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGetSRID_r(GeosContextHandle context, GeosGeometryHandle g);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSSetSRID_r(GeosContextHandle context, GeosGeometryHandle g, int srid);

    /// <summary>
    /// Works only on non-empty points; other input returns 0, and the out value must then be
    /// ignored.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGeomGetX_r(GeosContextHandle context, GeosGeometryHandle g, out double x);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGeomGetY_r(GeosContextHandle context, GeosGeometryHandle g, out double y);

    /// <summary>
    /// Returns the topological dimension: 0 for points, 1 for lines and 2 for polygons.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGeom_getDimensions_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Returns 2 for XY geometries and 3 when Z values are present.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGeom_getCoordinateDimension_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Returns the sequence inside a point, line or ring. It belongs to g, so it must not be
    /// destroyed and becomes unusable once g is destroyed.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosCoordSequenceHandle GEOSGeom_getCoordSeq_r(GeosContextHandle context, GeosGeometryHandle g);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeomTypes GEOSGeomTypeId_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Returns 1 for a geometry that is not a collection and -1 on error. Indexes for
    /// GEOSGetGeometryN_r run from 0 to the count minus 1.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGetNumGeometries_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// The returned part is borrowed from g and must not be destroyed.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGetGeometryN_r(GeosContextHandle context, GeosGeometryHandle g, int n);

    /// <summary>
    /// Counts holes only, since the shell comes from GEOSGetExteriorRing_r, and returns -1 on
    /// error.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSGetNumInteriorRings_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Rings returned here and by the exterior-ring call are borrowed from the polygon, just like
    /// collection parts.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGetInteriorRingN_r(GeosContextHandle context, GeosGeometryHandle g, int n);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGetExteriorRing_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Returns a new point owned by the caller, and empty input gives an empty point.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSGetCentroid_r(GeosContextHandle context, GeosGeometryHandle g);

    /// <summary>
    /// Readers and writers belong to the context that created them and must be destroyed with that
    /// same context.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosWKTReaderHandle GEOSWKTReader_create_r(GeosContextHandle context);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSWKTReader_destroy_r(GeosContextHandle context, GeosWKTReaderHandle reader);

    /// <summary>
    /// wkt must point to a null-terminated string that the caller allocated. The call returns a new
    /// geometry, or a null handle on a parse error.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSWKTReader_read_r(GeosContextHandle context, GeosWKTReaderHandle reader, IntPtr wkt);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosWKTWriterHandle GEOSWKTWriter_create_r(GeosContextHandle context);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSWKTWriter_destroy_r(GeosContextHandle context, GeosWKTWriterHandle writer);

    /// <summary>
    /// Returns newly allocated null-terminated text, which the caller copies and then frees with
    /// GEOSFree_r.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GEOSWKTWriter_write_r(GeosContextHandle context, GeosWKTWriterHandle writer, GeosGeometryHandle geom);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosWKBReaderHandle GEOSWKBReader_create_r(GeosContextHandle context);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSWKBReader_destroy_r(GeosContextHandle context, GeosWKBReaderHandle reader);

    /// <summary>
    /// Reads exactly size bytes from wkb, so the buffer must stay fixed in memory for the call.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosGeometryHandle GEOSWKBReader_read_r(GeosContextHandle context, GeosWKBReaderHandle reader, IntPtr wkb, nuint size);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern GeosWKBWriterHandle GEOSWKBWriter_create_r(GeosContextHandle context);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSWKBWriter_destroy_r(GeosContextHandle context, GeosWKBWriterHandle writer);

    /// <summary>
    /// Returns a buffer of size bytes that is not null-terminated, so the caller must copy exactly
    /// size bytes and then free the buffer with GEOSFree_r.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GEOSWKBWriter_write_r(GeosContextHandle context, GeosWKBWriterHandle writer, GeosGeometryHandle geom, out nuint size);

    /// <summary>
    /// byteOrder 0 writes big-endian output and 1 writes little-endian output.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSWKBWriter_setByteOrder_r(GeosContextHandle context, GeosWKBWriterHandle writer, int byteOrder);

    /// <summary>
    /// A nonzero value adds the geometry's SRID to the written bytes.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSWKBWriter_setIncludeSRID_r(GeosContextHandle context, GeosWKBWriterHandle writer, byte includeSRID);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GEOSWKBWriter_getByteOrder_r(GeosContextHandle context, GeosWKBWriterHandle writer);

    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GEOSWKBWriter_getIncludeSRID_r(GeosContextHandle context, GeosWKBWriterHandle writer);

    /// <summary>
    /// Frees memory that GEOS allocated for returned strings and buffers; memory from managed
    /// allocators must not be passed here.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GEOSFree_r(GeosContextHandle context, IntPtr mem);

    /// <summary>
    /// Takes no context and returns a static null-terminated version string that must not be freed.
    /// </summary>
    [DllImport(GeosDll, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GEOSversion();

    /// <summary>
    /// message points to a null-terminated C string that is valid only during the call, so the
    /// handler must copy it before returning.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void GEOSMessageHandler(IntPtr message, IntPtr userdata);

    /// <summary>
    /// Polled by GEOS while it works, with userdata handed back as registered.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int GEOSContextInterruptCallback(IntPtr userdata);
}
}
