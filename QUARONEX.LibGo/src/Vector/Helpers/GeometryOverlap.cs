/*
 * Decides whether two vector geometries overlap using double dispatch. The entry method switches
 * on the first geometry's type. Each per-type method then switches on the second geometry's type
 * and calls one pair handler, swapping arguments so that the type listed earlier in the switches
 * (point, multipoint, line, polyline, ring, single polygon, multipolygon, envelope, multipatch,
 * collection) always comes first. Many handlers first reject pairs whose extents fail a tolerance
 * test. Multi-part geometries and collections return true at the first member that overlaps, and
 * paths and polygons are cut at their mutual intersections through SplitInfo. The class holds no
 * fields, and each SplitInfo is created and used inside a single call.
 */
using System;

namespace QUARONEX.LibGo.Vector.Helpers;



/// <summary>
/// Every pair handler that tests extents takes the tolerance from its first argument's Precision.
/// Because dispatch always puts the earlier-ranked type first, a pair gets the same tolerance
/// whichever order the caller passes it in.
/// </summary>
public static class GeometryOverlap {
    #region IsGeometryOverlappingGeometry_Methods...
    /// <summary>
    /// The order of a and b does not change which handler runs. For example, polyline with point
    /// and point with polyline both end in IsPointOverlappingPolyline(point, polyline), so the
    /// result and the precision used are the same.
    /// </summary>
    public static bool IsGeometryOverlappingGeometry (DGeometry a, DGeometry b){
        // The Path type is cast to DLine and the Polygon type to DMultiPolygon. An object whose
        // runtime class does not match its GeoType makes the cast throw InvalidCastException
        // before any geometry is compared.
        switch (a.GeoType){
            case GeometryType.Point:            return IsPointOverlappingGeometry           ((DPoint)           a,b);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingGeometry      ((DMultiPoint)      a,b);
            case GeometryType.Path:             return IsLineOverlappingGeometry            ((DLine)            a,b);
            case GeometryType.Polyline:         return IsPolylineOverlappingGeometry        ((DPolyline)        a,b);
            case GeometryType.Ring:             return IsRingOverlappingGeometry            ((DRing)            a,b);
            case GeometryType.SinglePolygon:    return IsSinglePolygonOverlappingGeometry   ((DSinglePolygon)   a,b);
            case GeometryType.Polygon:          return IsMultiPolygonOverlappingGeometry    ((DMultiPolygon)    a,b);
            case GeometryType.Envelope:         return IsEnvelopeOverlappingGeometry        ((DEnvelope)        a,b);
            case GeometryType.MultiPatch:       return IsMultiPatchOverlappingGeometry      ((DMultiPatch)      a,b);
            case GeometryType.GeometryCollection:return IsGeometryCollectionOverlappingGeometry((DGeometryCollection)a,b);
            // Reached for any GeoType value not listed above; a plain Exception is thrown rather
            // than false returned.
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    #endregion IsGeometryOverlappingGeometry_Methods...


    #region IsGeometryCollectionOverlappingGeometry_Methods...
    /// <summary>
    /// A collection ranks last, so every non-collection b is passed first and the collection
    /// second. The chosen handler then walks the collection's members, so this method itself never
    /// iterates a.
    /// </summary>
    public static bool IsGeometryCollectionOverlappingGeometry (
        DGeometryCollection a, 
        DGeometry b
    ) {
        switch (b.GeoType) {
            case GeometryType.Point:            return IsPointOverlappingGeometryCollection           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingGeometryCollection      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingGeometryCollection            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingGeometryCollection        ((DPolyline)        b,a);
            case GeometryType.Ring:             return IsRingOverlappingGeometryCollection            ((DRing)            b,a);
            case GeometryType.SinglePolygon:    return IsSinglePolygonOverlappingGeometryCollection   ((DSinglePolygon)   b,a);
            case GeometryType.Polygon:          return IsMultiPolygonOverlappingGeometryCollection    ((DMultiPolygon)    b,a);
            case GeometryType.Envelope:         return IsEnvelopeOverlappingGeometryCollection        ((DEnvelope)        b,a);
            case GeometryType.MultiPatch:       return IsMultiPatchOverlappingGeometryCollection      ((DMultiPatch)      b,a);
            // Only the collection-with-collection pair keeps a and b in their given order.
            case GeometryType.GeometryCollection:return IsGeometryCollectionOverlappingGeometryCollection(a,(DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }

    /// <summary>
    /// Each member of B is matched against the whole of A by going back through
    /// IsGeometryCollectionOverlappingGeometry, which in turn iterates A's members. The work is
    /// therefore roughly members of A times members of B, and nested collections recurse through
    /// the same path.
    /// </summary>
    public static bool IsGeometryCollectionOverlappingGeometryCollection (
        DGeometryCollection dGeometryCollectionA,
        DGeometryCollection dGeometryCollectionB
    ) {
        // The extents are compared within A's precision before any member is visited, so two
        // far-apart collections cost a single box test.
        if (!Extent.IntersectsWithTolerance(dGeometryCollectionA.Extent,dGeometryCollectionB.Extent,dGeometryCollectionA.Precision)) return false;

        // Returns at the first member of B that overlaps anything in A. An empty B falls through
        // to false.
        foreach (var geo in dGeometryCollectionB.Geometries)
                if (IsGeometryCollectionOverlappingGeometry(dGeometryCollectionA,geo)) return true;

        return false;
    }
    #endregion IsGeometryCollectionOverlappingGeometry_Methods...


    #region IsMultiPatchOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for a multipatch. Only a multipatch and a collection rank at or after it, so every
    /// other type is passed as the first argument.
    /// </summary>
    public static bool IsMultiPatchOverlappingGeometry (DMultiPatch a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingMultiPatch           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingMultiPatch      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingMultiPatch            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingMultiPatch        ((DPolyline)        b,a);
            case GeometryType.Ring:             return IsRingOverlappingMultiPatch            ((DRing)            b,a);
            case GeometryType.SinglePolygon:    return IsSinglePolygonOverlappingMultiPatch   ((DSinglePolygon)   b,a);
            case GeometryType.Polygon:          return IsMultiPolygonOverlappingMultiPatch    ((DMultiPolygon)    b,a);
            case GeometryType.Envelope:         return IsEnvelopeOverlappingMultiPatch        ((DEnvelope)        b,a);
            case GeometryType.MultiPatch:       return IsMultiPatchOverlappingMultiPatch      (a,(DMultiPatch)    b);
            case GeometryType.GeometryCollection:return IsMultiPatchOverlappingGeometryCollection(a,(DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// The answer here rests on the extent test alone: two multipatches whose extents meet within
    /// A's tolerance are reported as overlapping, without any test of their patches.
    /// </summary>
    public static bool IsMultiPatchOverlappingMultiPatch (DMultiPatch dMultiPatchA, DMultiPatch dMultiPatchB){
        if (!Extent.IntersectsWithTolerance(dMultiPatchA.Extent,dMultiPatchB.Extent,dMultiPatchA.Precision)) return false;
        return true;
    }
    /// <summary>
    /// The collection's extent is tested first; each member then goes back through
    /// IsMultiPatchOverlappingGeometry, so a member collection recurses into this method.
    /// </summary>
    public static bool IsMultiPatchOverlappingGeometryCollection (DMultiPatch dMultiPatch, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dMultiPatch.Extent,dGeometryCollection.Extent,dMultiPatch.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsMultiPatchOverlappingGeometry(dMultiPatch,geo)) return true;

        return false;
    }
    #endregion IsMultiPatchOverlappingGeometry_Methods...


    #region IsEnvelopeOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for an envelope. The point through multipolygon types come first in their handlers,
    /// while envelope, multipatch and collection keep the envelope as the first argument.
    /// </summary>
    public static bool IsEnvelopeOverlappingGeometry (DEnvelope a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingEnvelope           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingEnvelope      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingEnvelope            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingEnvelope        ((DPolyline)        b,a);
            case GeometryType.Ring:             return IsRingOverlappingEnvelope            ((DRing)            b,a);
            case GeometryType.SinglePolygon:    return IsSinglePolygonOverlappingEnvelope   ((DSinglePolygon)   b,a);
            case GeometryType.Polygon:          return IsMultiPolygonOverlappingEnvelope    ((DMultiPolygon)    b,a);
            case GeometryType.Envelope:         return IsEnvelopeOverlappingEnvelope        (a,                 (DEnvelope)     b);
            case GeometryType.MultiPatch:       return IsEnvelopeOverlappingMultiPatch      (a,                 (DMultiPatch)   b);
            case GeometryType.GeometryCollection:return IsEnvelopeOverlappingGeometryCollection(a,             (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    
    
    /// <summary>
    /// Unlike the other handlers, this one uses no tolerance. It builds the intersection box and
    /// requires both its width and height to be strictly positive. For example, boxes [0,2]x[0,2]
    /// and [1,3]x[1,3] intersect in [1,2]x[1,2] with width 1 and height 1, giving true. If the
    /// intersection box has zero width or height, as with boxes meeting only along an edge, the
    /// result is false.
    /// </summary>
    public static bool IsEnvelopeOverlappingEnvelope (DEnvelope dEnvelopeA, DEnvelope dEnvelopeB){
        var intersectExtent = Extent.Intersect(dEnvelopeA.Extent,dEnvelopeB.Extent);
        return (intersectExtent.Width > 0.0 && intersectExtent.Height > 0.0);
    }
    /// <summary>
    /// As with the multipatch pair, the envelope is reported as overlapping a multipatch as soon as
    /// their extents meet within the envelope's tolerance.
    /// </summary>
    public static bool IsEnvelopeOverlappingMultiPatch (DEnvelope dEnvelope, DMultiPatch dMultiPatch){
        if (!Extent.IntersectsWithTolerance(dEnvelope.Extent,dMultiPatch.Extent,dEnvelope.Precision)) return false;
        return true;
    }
    /// <summary>
    /// Returns at the first collection member that overlaps the envelope; nested collections
    /// recurse through IsEnvelopeOverlappingGeometry.
    /// </summary>
    public static bool IsEnvelopeOverlappingGeometryCollection (DEnvelope dEnvelope, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dEnvelope.Extent,dGeometryCollection.Extent,dEnvelope.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsEnvelopeOverlappingGeometry(dEnvelope,geo)) return true;

        return false;
    }
    #endregion IsEnvelopeOverlappingGeometry_Methods...


    #region IsMultiPolygonOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for a multipolygon (GeometryType.Polygon). The point through single polygon types
    /// come first in their handlers; envelope, multipatch and collection are handled with the
    /// multipolygon first.
    /// </summary>
    public static bool IsMultiPolygonOverlappingGeometry (DMultiPolygon a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingMultiPolygon           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingMultiPolygon      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingMultiPolygon            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingMultiPolygon        ((DPolyline)        b,a);
            case GeometryType.Ring:             return IsRingOverlappingMultiPolygon            ((DRing)            b,a);
            case GeometryType.SinglePolygon:    return IsSinglePolygonOverlappingMultiPolygon   ((DSinglePolygon)   b,a);
            case GeometryType.Polygon:          return IsMultiPolygonOverlappingMultiPolygon    (a,                 (DMultiPolygon) b);
            case GeometryType.Envelope:         return IsMultiPolygonOverlappingEnvelope        (a,                 (DEnvelope)     b);
            case GeometryType.MultiPatch:       return IsMultiPolygonOverlappingMultiPatch      (a,                 (DMultiPatch)   b);
            case GeometryType.GeometryCollection:return IsMultiPolygonOverlappingGeometryCollection(a,             (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// After the extent test, each polygon of A is tested against all of B through
    /// IsSinglePolygonOverlappingMultiPolygon. That method repeats an extent test per polygon, so A
    /// parts far from B are dropped cheaply.
    /// </summary>
    public static bool IsMultiPolygonOverlappingMultiPolygon (DMultiPolygon dMultiPolygonA, DMultiPolygon dMultiPolygonB){
        if (!Extent.IntersectsWithTolerance(dMultiPolygonA.Extent,dMultiPolygonB.Extent,dMultiPolygonA.Precision)) return false;

        foreach (var polygon in dMultiPolygonA.Polygons)
                if (IsSinglePolygonOverlappingMultiPolygon(polygon,dMultiPolygonB)) return true;

        return false;
    }
    /// <summary>
    /// Each polygon is compared with the envelope through IsSinglePolygonOverlappingEnvelope, which
    /// turns the envelope into a polygon on every call.
    /// </summary>
    public static bool IsMultiPolygonOverlappingEnvelope (DMultiPolygon dMultiPolygon, DEnvelope dEnvelope){
        if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent,dEnvelope.Extent,dMultiPolygon.Precision)) return false;

        foreach (var polygon in dMultiPolygon.Polygons)
                if (IsSinglePolygonOverlappingEnvelope(polygon,dEnvelope)) return true;

        return false;
    }
    /// <summary>
    /// Each polygon repeats an extent test against the multipatch; only the box test decides the
    /// result.
    /// </summary>
    public static bool IsMultiPolygonOverlappingMultiPatch (DMultiPolygon dMultiPolygon, DMultiPatch dMultiPatch){
        if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent,dMultiPatch.Extent,dMultiPolygon.Precision)) return false;

        foreach (var polygon in dMultiPolygon.Polygons)
                if (IsSinglePolygonOverlappingMultiPatch(polygon,dMultiPatch)) return true;

        return false;
    }
    /// <summary>
    /// Members of the collection go back through IsMultiPolygonOverlappingGeometry, so each member
    /// is paired with the whole multipolygon.
    /// </summary>
    public static bool IsMultiPolygonOverlappingGeometryCollection (DMultiPolygon dMultiPolygon, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent,dGeometryCollection.Extent,dMultiPolygon.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsMultiPolygonOverlappingGeometry(dMultiPolygon,geo)) return true;

        return false;
    }
    #endregion IsMultiPolygonOverlappingGeometry_Methods...


    #region IsSinglePolygonOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for a single polygon. The point through ring types come first in their handlers;
    /// the higher-ranked types take the single polygon as the first argument.
    /// </summary>
    public static bool IsSinglePolygonOverlappingGeometry (DSinglePolygon a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingSinglePolygon           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingSinglePolygon      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingSinglePolygon            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingSinglePolygon        ((DPolyline)        b,a);
            case GeometryType.Ring:             return IsRingOverlappingSinglePolygon            ((DRing)            b,a);
            case GeometryType.SinglePolygon:    return IsSinglePolygonOverlappingSinglePolygon   (a,                 (DSinglePolygon)b);
            case GeometryType.Polygon:          return IsSinglePolygonOverlappingMultiPolygon    (a,                 (DMultiPolygon) b);
            case GeometryType.Envelope:         return IsSinglePolygonOverlappingEnvelope        (a,                 (DEnvelope)     b);
            case GeometryType.MultiPatch:       return IsSinglePolygonOverlappingMultiPatch      (a,                 (DMultiPatch)   b);
            case GeometryType.GeometryCollection:return IsSinglePolygonOverlappingGeometryCollection(a,             (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Builds SplitInfo on both exterior rings and records where they cross. With no crossings, the
    /// polygons overlap only if one contains a vertex of the other. With crossings, shared rejected
    /// edges from SplitPath settle the case. Holes that fully contain the other polygon rule out
    /// overlap. Otherwise, points probed inside each split piece of one exterior ring are tested
    /// against the other polygon. Each exterior ring must have at least one point, since Points[0]
    /// is read.
    /// </summary>
    public static bool IsSinglePolygonOverlappingSinglePolygon (DSinglePolygon dSinglePolygonA,DSinglePolygon dSinglePolygonB){
        if (!Extent.IntersectsWithTolerance(dSinglePolygonA.Extent,dSinglePolygonB.Extent,dSinglePolygonA.Precision)) return false;

        // Only the exterior rings are split here. Holes get their own SplitInfo further down and
        // are compared against these two.
        var splitInfoA = new SplitInfo(dSinglePolygonA.ExRing);
        var splitInfoB = new SplitInfo(dSinglePolygonB.ExRing);
        // This fills splitInfoA and splitInfoB together. splitInfoA.SplitCount is read below as
        // the crossing count, and both are read again by checkForRealIntersectionsWithPolygon.
        SplitInfo.ComputeIntersections(splitInfoA,splitInfoB);

        if (splitInfoA.SplitCount == 0){
            // With no crossings, the case is decided by containment: if neither ring holds the
            // other's first vertex, neither encloses the other, so the polygons are treated as
            // disjoint.
            if (!dSinglePolygonA.ExRing.IsInsideSimple(dSinglePolygonB.ExRing.Points[0]) &&
                    !dSinglePolygonB.ExRing.IsInsideSimple(dSinglePolygonA.ExRing.Points[0])) return false;

            // Here the whole polygon's IsInside is used, not just the exterior ring. If both of
            // these tests fail, control falls through to the hole checks and the final probe test.
            if (dSinglePolygonA.IsInside(dSinglePolygonB.ExRing.Points[0], false)) return true;
            if (dSinglePolygonB.IsInside(dSinglePolygonA.ExRing.Points[0], false)) return true;
		} else {
            // The split pieces from each ring are read only for null; the rejected pieces returned
            // through the out parameters are compared below.
            var polylineA = splitInfoA.SplitPath(false,out var polylineRejectA);
            var polylineB = splitInfoB.SplitPath(false,out var polylineRejectB);
            // When SplitPath returns null for both rings, the pair is reported as overlapping
            // without further tests.
            if (polylineA == null && polylineB == null) return true;
            // Takes the first segment of A's rejected polyline and looks for a segment of B's
            // rejected lines with both ends matching within A's PointsDuplicate tolerance. The
            // match is directional: points[i-1] must match FromPoint and points[i] ToPoint, so the
            // same segment stored in reverse order does not match here.
            if (polylineRejectA != null && polylineRejectB != null){
                var precision = dSinglePolygonA.Precision;
                var segmentA  = polylineRejectA.Lines[0].getSegment(0);
                foreach (var line in polylineRejectB.Lines){
                    var points = line.Points;
                    for (int i=1;i < points.Length;i++)
                        if (precision.PointsDuplicate(points[i],segmentA.ToPoint) && 
                                    precision.PointsDuplicate(points[i-1],segmentA.FromPoint)) return true;
                }
			}
        }

        // These hole checks run after the exterior rings were split, and splitInfoA is passed
        // again. Whatever ComputeIntersections records on it from B's holes is therefore present
        // when the final probe test reads splitInfoA.
        foreach (var ring in dSinglePolygonB.InRings){
            var splitInfoC = new SplitInfo(ring);
            SplitInfo.ComputeIntersections(splitInfoA,splitInfoC);
            // If no part of A's exterior crosses this hole of B, and A's first vertex lies inside
            // it, then all of A lies in the hole and the polygons do not overlap.
            if (splitInfoC.SplitCount == 0 && ring.IsInsideSimple(dSinglePolygonA.ExRing.Points[0])) return false;
        }
        // This is the mirror of the loop above: A's holes against B's exterior ring, using B's
        // first vertex.
        foreach (var ring in dSinglePolygonA.InRings){
            var splitInfoC = new SplitInfo(ring);
            SplitInfo.ComputeIntersections(splitInfoB,splitInfoC);
            if (splitInfoC.SplitCount == 0 && ring.IsInsideSimple(dSinglePolygonB.ExRing.Points[0])) return false;
        }

        // Probes are tried on A's ring against B first and then on B's ring against A; the first
        // probe found inside decides true.
        return (
            checkForRealIntersectionsWithPolygon(splitInfoA,dSinglePolygonB) || 
                checkForRealIntersectionsWithPolygon(splitInfoB,dSinglePolygonA)
        );
    }
	/// <summary>
	/// Walks the split records of one ring. Each record gives a segment index (idx) and a position
	/// s from 0 to 1 along that segment, and records with a nonzero discard are skipped. For each
	/// kept split, the method probes a point just before and just after it on the same segment, and
	/// returns true if either probe lies inside otherPolygon. A probe inside means part of the ring
	/// between crossings runs through the other polygon.
	/// </summary>
	internal static bool checkForRealIntersectionsWithPolygon (SplitInfo splitInfo,DSinglePolygon otherPolygon){
        int count = splitInfo.SplitCount;
        for (int parentInfoIndex=0;parentInfoIndex < count;parentInfoIndex++){
            var parentInfo = splitInfo.getSecInfo(parentInfoIndex);
            // Discarded records make no probes, but the scans below can still pass over them to
            // reach a kept neighbour.
            if (parentInfo.discard != 0) continue;
            // When s is 0 the split sits at the segment start and there is nothing before it on
            // this segment to probe.
            if (parentInfo.s != 0.0){
                // By default the probe is halfway between the segment start and the split. For
                // example, s = 0.4 gives t = 0.2.
                double t = parentInfo.s / 2.0;
                // Scans back over earlier records and stops at the first one on another segment,
                // so this relies on records for one segment being adjacent.
                for (int k = (parentInfoIndex - 1); k > 0; k--){
                    if (splitInfo.getSecInfo(k).idx != parentInfo.idx) break;
                    // An earlier kept split on the same segment moves the probe to the midpoint of
                    // the two. For example, s = 0.4 with an earlier split at 0.1 gives t = 0.25.
                    if (splitInfo.getSecInfo(k).discard == 0){ t = (parentInfo.s + splitInfo.getSecInfo(k).s) / 2.0; break; }
				}
                // GetPosition turns segment index and parameter into a point on the path, which is
                // then tested against the other polygon.
                if (otherPolygon.IsInside(splitInfo.Path.GetPosition(parentInfo.idx,t), false)) return true;
            }
            // When s is 1 the split sits at the segment end and there is nothing after it on this
            // segment to probe.
            if (parentInfo.s != 1.0){
                // By default the probe is halfway between the split and the segment end. For
                // example, s = 0.4 gives t = 1 - 0.6/2 = 0.7.
                double t = 1.0 - ((1.0 - parentInfo.s) / 2.0);
                for (int l=parentInfoIndex + 1;l < count;l++){
                    if (splitInfo.getSecInfo(l).idx != parentInfo.idx) break;
                    // The next kept split on the same segment moves the probe to the midpoint of
                    // the two. For example, s = 0.4 followed by s = 0.8 gives t = 0.6.
                    if (splitInfo.getSecInfo(l).discard == 0){ t = (parentInfo.s + splitInfo.getSecInfo(l).s) / 2.0; break;}
				}
                if (otherPolygon.IsInside(splitInfo.Path.GetPosition(parentInfo.idx,t), false)) return true;
            }
        }
        return false;
	}
    /// <summary>
    /// After the extent test, each polygon of the multipolygon is compared in full with the single
    /// polygon; the first overlap returns true.
    /// </summary>
    public static bool IsSinglePolygonOverlappingMultiPolygon (DSinglePolygon dSinglePolygon, DMultiPolygon dMultiPolygon){
        if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent,dMultiPolygon.Extent,dSinglePolygon.Precision)) return false;

        foreach (var polygon in dMultiPolygon.Polygons)
                if (IsSinglePolygonOverlappingSinglePolygon(dSinglePolygon,polygon)) return true;

        return false;
    }
    /// <summary>
    /// The envelope is converted to a polygon and checked with the polygon rules and tolerance. For
    /// touching boxes this can differ from IsEnvelopeOverlappingEnvelope, which requires a strictly
    /// positive intersection width and height.
    /// </summary>
    public static bool IsSinglePolygonOverlappingEnvelope (DSinglePolygon dSinglePolygon, DEnvelope dEnvelope)
            => IsSinglePolygonOverlappingSinglePolygon(dSinglePolygon,dEnvelope.GetPolygon());
    /// <summary>
    /// As with the other multipatch pairs, the result depends only on whether the extents meet
    /// within the polygon's tolerance.
    /// </summary>
    public static bool IsSinglePolygonOverlappingMultiPatch (DSinglePolygon dSinglePolygon, DMultiPatch dMultiPatch){
        if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent,dMultiPatch.Extent,dSinglePolygon.Precision)) return false;
        return true;
    }
    /// <summary>
    /// Members of the collection go back through IsSinglePolygonOverlappingGeometry; nested
    /// collections recurse.
    /// </summary>
    public static bool IsSinglePolygonOverlappingGeometryCollection (DSinglePolygon dSinglePolygon, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent,dGeometryCollection.Extent,dSinglePolygon.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsSinglePolygonOverlappingGeometry(dSinglePolygon,geo)) return true;

        return false;
    }
    #endregion IsSinglePolygonOverlappingGeometry_Methods...
    
    
    #region IsRingOverlappingGeometry_Methods(A)...
    /// <summary>
    /// Dispatch for a ring. The point, multipoint, line and polyline types come first in their
    /// handlers; the higher-ranked types take the ring first.
    /// </summary>
    public static bool IsRingOverlappingGeometry (DRing a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingRing           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingRing      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingRing            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingRing        ((DPolyline)        b,a);
            case GeometryType.Ring:             return IsRingOverlappingRing            (a,                 (DRing)b);
            case GeometryType.SinglePolygon:    return IsRingOverlappingSinglePolygon   (a,                 (DSinglePolygon)b);
            case GeometryType.Polygon:          return IsRingOverlappingMultiPolygon    (a,                 (DMultiPolygon)b);
            case GeometryType.Envelope:         return IsRingOverlappingEnvelope        (a,                 (DEnvelope)b);
            case GeometryType.MultiPatch:       return IsRingOverlappingMultiPatch      (a,                 (DMultiPatch)b);
            case GeometryType.GeometryCollection:return IsRingOverlappingGeometryCollection(a,             (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Two rings are compared as plain paths through IsPathOverlappingPathHelper, with no extent
    /// test first.
    /// </summary>
    public static bool IsRingOverlappingRing (DRing dRingA, DRing dRingB) 
            => IsPathOverlappingPathHelper(dRingA,dRingB);
    public static bool IsRingOverlappingSinglePolygon (DRing dRing, DSinglePolygon dSinglePolygon) => false;
    public static bool IsRingOverlappingMultiPolygon (DRing dRing, DMultiPolygon dMultiPolygon) => false;
    public static bool IsRingOverlappingEnvelope (DRing dRing, DEnvelope dEnvelope) => false;
    public static bool IsRingOverlappingMultiPatch (DRing dRing, DMultiPatch dMultiPatch) => false;
    /// <summary>
    /// The ring is paired with each member of the collection through IsRingOverlappingGeometry,
    /// after one extent test on the whole collection.
    /// </summary>
    public static bool IsRingOverlappingGeometryCollection (DRing dRing, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dRing.Extent,dGeometryCollection.Extent,dRing.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsRingOverlappingGeometry(dRing,geo)) return true;

        return false;
    }
    #endregion IsRingOverlappingGeometry_Methods(A)...


    #region IsPolylineOverlappingGeometry_Methods(A)...
    /// <summary>
    /// Dispatch for a polyline. Point, multipoint and line are passed first; polyline and all
    /// higher-ranked types take the polyline first.
    /// </summary>
    public static bool IsPolylineOverlappingGeometry (DPolyline a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingPolyline           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingPolyline      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingPolyline            ((DLine)            b,a);
            case GeometryType.Polyline:         return IsPolylineOverlappingPolyline        (a,                 (DPolyline)    b);
            case GeometryType.Ring:             return IsPolylineOverlappingRing            (a,                 (DRing)             b);
            case GeometryType.SinglePolygon:    return IsPolylineOverlappingSinglePolygon   (a,                 (DSinglePolygon)    b);
            case GeometryType.Polygon:          return IsPolylineOverlappingMultiPolygon    (a,                 (DMultiPolygon)     b);
            case GeometryType.Envelope:         return IsPolylineOverlappingEnvelope        (a,                 (DEnvelope)         b);
            case GeometryType.MultiPatch:       return IsPolylineOverlappingMultiPatch      (a,                 (DMultiPatch)       b);
            case GeometryType.GeometryCollection:return IsPolylineOverlappingGeometryCollection(a,             (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Each line of A is compared with the whole of B; IsLineOverlappingPolyline repeats an extent
    /// test per line.
    /// </summary>
    public static bool IsPolylineOverlappingPolyline (DPolyline dPolylineA, DPolyline dPolylineB){
        if (!Extent.IntersectsWithTolerance(dPolylineA.Extent,dPolylineB.Extent,dPolylineA.Precision)) return false;

        foreach (var line in dPolylineA.Lines)
                if (IsLineOverlappingPolyline(line,dPolylineB)) return true;

        return false;
    }
    /// <summary>
    /// Each line of the polyline is compared with the ring as a path-to-path overlap.
    /// </summary>
    public static bool IsPolylineOverlappingRing (DPolyline dPolyline, DRing dRing){
        if (!Extent.IntersectsWithTolerance(dPolyline.Extent,dRing.Extent,dPolyline.Precision)) return false;

        foreach (var line in dPolyline.Lines)
                if (IsLineOverlappingRing(line,dRing)) return true;

        return false;
    }
    /// <summary>
    /// Compares each line with every boundary ring of every polygon in dPolygonB; this method makes
    /// no extent test of its own, leaving that to the per-polygon overload below.
    /// </summary>
    public static bool IsPolylineOverlappingRings (DPolyline dPolylineA, DMultiPolygon dPolygonB){
        foreach (var line in dPolylineA.Lines)
                if (IsLineOverlappingRings(line,dPolygonB)) return true;

        return false;
    }
    public static bool IsPolylineOverlappingSinglePolygon (DPolyline dPolyline,DSinglePolygon dSinglePolygon) => false;
    public static bool IsPolylineOverlappingMultiPolygon (DPolyline dPolyline, DMultiPolygon dMultiPolygon) => false;
    public static bool IsPolylineOverlappingEnvelope (DPolyline dPolyline, DEnvelope dEnvelope) => false;
    public static bool IsPolylineOverlappingMultiPatch (DPolyline dPolyline, DMultiPatch dMultiPatch) => false;

    /// <summary>
    /// Members of the collection go back through IsPolylineOverlappingGeometry, so a member
    /// polyline reaches IsPolylineOverlappingPolyline.
    /// </summary>
    public static bool IsPolylineOverlappingGeometryCollection (DPolyline dPolyline, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dPolyline.Extent,dGeometryCollection.Extent,dPolyline.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
            if (IsPolylineOverlappingGeometry(dPolyline,geo)) return true;

        return false;
    }
    #endregion IsPolylineOverlappingGeometry_Methods...

    
    #region IsLineOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for a single line (GeometryType.Path). Only point and multipoint are passed ahead
    /// of it.
    /// </summary>
    public static bool IsLineOverlappingGeometry (DLine a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingLine           ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingLine      ((DMultiPoint)      b,a);
            case GeometryType.Path:             return IsLineOverlappingLine            (a,                 (DLine)             b);
            case GeometryType.Polyline:         return IsLineOverlappingPolyline        (a,                 (DPolyline)         b);
            case GeometryType.Ring:             return IsLineOverlappingRing            (a,                 (DRing)             b);
            case GeometryType.SinglePolygon:    return IsLineOverlappingSinglePolygon   (a,                 (DSinglePolygon)    b);
            case GeometryType.Polygon:          return IsLineOverlappingMultiPolygon    (a,                 (DMultiPolygon)     b);
            case GeometryType.Envelope:         return IsLineOverlappingEnvelope        (a,                 (DEnvelope)         b);
            case GeometryType.MultiPatch:       return IsLineOverlappingMultiPatch      (a,                 (DMultiPatch)       b);
            case GeometryType.GeometryCollection:return IsLineOverlappingGeometryCollection(a,             (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Two lines go straight to the path helper, with no extent test in this method.
    /// </summary>
    public static bool IsLineOverlappingLine (DLine dLineA, DLine dLineB) 
            => IsPathOverlappingPathHelper(dLineA,dLineB);
    /// <summary>
    /// Each line of the polyline is compared with dLine, after one extent test on the whole
    /// polyline.
    /// </summary>
    public static bool IsLineOverlappingPolyline (DLine dLine, DPolyline dPolyline){
        if (!Extent.IntersectsWithTolerance(dLine.Extent,dPolyline.Extent,dLine.Precision)) return false;

        foreach (var line in dPolyline.Lines)
                if (IsLineOverlappingLine(dLine,line)) return true;

        return false;
    }
    /// <summary>
    /// A line and a ring are both paths, so the same helper that compares two lines is used.
    /// </summary>
    public static bool IsLineOverlappingRing (DLine dLine, DRing dRing) 
            => IsPathOverlappingPathHelper(dLine,dRing);
    /// <summary>
    /// Goes through each polygon and returns at the first polygon whose exterior or interior rings
    /// overlap the line.
    /// </summary>
    public static bool IsLineOverlappingRings (DLine dLineA, DMultiPolygon dPolygonB){
        foreach (var polygon in dPolygonB.Polygons)
                if (IsLineOverlappingRings(dLineA,polygon)) return true;

        return false;
    }
    /// <summary>
    /// Tests the line against the polygon's boundary only: the exterior ring first, then each
    /// interior ring, each as a path-to-path overlap.
    /// </summary>
    public static bool IsLineOverlappingRings (DLine dLineA, DSinglePolygon dPolygonB){
        if (!Extent.IntersectsWithTolerance(dLineA.Extent,dPolygonB.Extent,dLineA.Precision)) return false;

        if (IsLineOverlappingRing(dLineA,dPolygonB.ExRing)) return true;

        foreach (DRing ring in dPolygonB.InRings)
                if (IsLineOverlappingRing(dLineA,ring)) return true;
    
        return false;
    }
    public static bool IsLineOverlappingSinglePolygon (DLine dLine, DSinglePolygon dSinglePolygon) => false;
    public static bool IsLineOverlappingMultiPolygon (DLine dLine, DMultiPolygon dMultiPolygon) => false;
    public static bool IsLineOverlappingEnvelope (DLine dLine, DEnvelope dEnvelope) => false;
    public static bool IsLineOverlappingMultiPatch (DLine dLine, DMultiPatch dMultiPatch) => false;

    public static bool IsLineOverlappingGeometryCollection (DLine dLine, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dLine.Extent,dGeometryCollection.Extent,dLine.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsLineOverlappingGeometry(dLine,geo)) return true;

        return false;
    }
    #endregion IsLineOverlappingGeometry_Methods...

    
    #region IsMultiPointOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for a multipoint. Only a single point is passed ahead of it.
    /// </summary>
    public static bool IsMultiPointOverlappingGeometry (DMultiPoint a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingMultiPoint     ((DPoint)           b,a);
            case GeometryType.MultiPoint:       return IsMultiPointOverlappingMultiPoint(a,                 (DMultiPoint)b);
            case GeometryType.Path:             return IsMultiPointOverlappingLine      (a,                 (DLine)             b);
            case GeometryType.Polyline:         return IsMultiPointOverlappingPolyline  (a,                 (DPolyline)         b);
            case GeometryType.Ring:             return IsMultiPointOverlappingRing      (a,                 (DRing)             b);
            case GeometryType.SinglePolygon:    return IsMultiPointOverlappingSinglePolygon (a,             (DSinglePolygon)    b);
            case GeometryType.Polygon:          return IsMultiPointOverlappingMultiPolygon  (a,             (DMultiPolygon)     b);
            case GeometryType.Envelope:         return IsMultiPointOverlappingEnvelope  (a,                 (DEnvelope)         b);
            case GeometryType.MultiPatch:       return IsMultiPointOverlappingMultiPatch(a,                 (DMultiPatch)       b);
            case GeometryType.GeometryCollection:return IsMultiPointOverlappingGeometryCollection(a,        (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// True when any point of A matches any point of B under A's PointsIdentical. Each point of A
    /// first gets a point-in-extent test against B, and the worst case is every point of A compared
    /// with every point of B.
    /// </summary>
    public static bool IsMultiPointOverlappingMultiPoint (DMultiPoint dMultiPointA, DMultiPoint dMultiPointB){
        if (!Extent.IntersectsWithTolerance(dMultiPointA.Extent,dMultiPointB.Extent,dMultiPointA.Precision)) return false;

        // A's precision is used for all comparisons, which matches the rule that the first
        // argument supplies the tolerance.
        CoordinatePrecision precision = dMultiPointA.Precision;
        foreach(var point in dMultiPointA.Points)
                if (IsPointOverlappingMultiPointHelper(precision,point,dMultiPointB)) return true;

        return false;
    }
    public static bool IsMultiPointOverlappingLine (DMultiPoint dMultiPoint, DLine dLine) => false;
    public static bool IsMultiPointOverlappingPolyline (DMultiPoint dMultiPoint, DPolyline dPolyline) => false;
    public static bool IsMultiPointOverlappingRing (DMultiPoint dMultiPoint, DRing dRing) => false;
    public static bool IsMultiPointOverlappingSinglePolygon (DMultiPoint dMultiPoint, DSinglePolygon dSinglePolygon) => false;
    public static bool IsMultiPointOverlappingMultiPolygon (DMultiPoint dMultiPoint, DMultiPolygon dMultiPolygon) => false;
    public static bool IsMultiPointOverlappingEnvelope (DMultiPoint dMultiPoint, DEnvelope dEnvelope) => false;
    public static bool IsMultiPointOverlappingMultiPatch (DMultiPoint dMultiPoint, DMultiPatch dMultiPatch) => false;

    /// <summary>
    /// Members of the collection go back through IsMultiPointOverlappingGeometry, so a member
    /// multipoint reaches the point-by-point test.
    /// </summary>
    public static bool IsMultiPointOverlappingGeometryCollection (DMultiPoint dMultiPoint, DGeometryCollection dGeometryCollection){
        if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent,dGeometryCollection.Extent,dMultiPoint.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsMultiPointOverlappingGeometry(dMultiPoint,geo)) return true;

        return false;
    }
    #endregion IsMultiPointOverlappingGeometry_Methods...

    
    #region IsPointOverlappingGeometry_Methods...
    /// <summary>
    /// Dispatch for a point. A point ranks first, so it keeps the first argument in every case.
    /// </summary>
    public static bool IsPointOverlappingGeometry (DPoint a, DGeometry b){
        switch (b.GeoType){
            case GeometryType.Point:            return IsPointOverlappingPoint      (a,                 (DPoint)    b);
            case GeometryType.MultiPoint:       return IsPointOverlappingMultiPoint (a,                 (DMultiPoint)   b);
            case GeometryType.Path:             return IsPointOverlappingLine       (a,                 (DLine)         b);
            case GeometryType.Polyline:         return IsPointOverlappingPolyline   (a,                 (DPolyline)     b);
            case GeometryType.Ring:             return IsPointOverlappingRing       (a,                 (DRing)         b);
            case GeometryType.SinglePolygon:    return IsPointOverlappingSinglePolygon (a,              (DSinglePolygon)b);
            case GeometryType.Polygon:          return IsPointOverlappingMultiPolygon  (a,              (DMultiPolygon )b);
            case GeometryType.Envelope:         return IsPointOverlappingEnvelope   (a,                 (DEnvelope)     b);
            case GeometryType.MultiPatch:       return IsPointOverlappingMultiPatch (a,                 (DMultiPatch)   b);
            case GeometryType.GeometryCollection:return IsPointOverlappingGeometryCollection(a,         (DGeometryCollection)b);
            default: throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Two points overlap when they are identical under the first point's precision; no extent test
    /// is needed.
    /// </summary>
    public static bool IsPointOverlappingPoint (DPoint dPointA, DPoint dPointB) 
            => dPointA.Precision.PointsIdentical(dPointA.Vec2,dPointB.Vec2);
    public static bool IsPointOverlappingMultiPoint (DPoint dPoint, DMultiPoint dMultiPoint) 
            => IsPointOverlappingMultiPointHelper(dPoint.Precision,dPoint.Vec2,dMultiPoint);
    public static bool IsPointOverlappingLine (DPoint dPoint, DLine dLine) => false;
    public static bool IsPointOverlappingPolyline (DPoint dPoint, DPolyline dPolyline) => false;
    public static bool IsPointOverlappingRing (DPoint dPoint, DRing dRing) => false;
    public static bool IsPointOverlappingSinglePolygon (DPoint dPoint, DSinglePolygon dSinglePolygon) => false;
    public static bool IsPointOverlappingMultiPolygon (DPoint dPoint, DMultiPolygon dMultiPolygon) => false;
    public static bool IsPointOverlappingEnvelope (DPoint dPoint, DEnvelope dEnvelope) => false;
    public static bool IsPointOverlappingMultiPatch (DPoint dPoint, DMultiPatch dMultiPatch) => false;

    /// <summary>
    /// A point has no useful extent to intersect, so it is tested for containment in the
    /// collection's extent within its tolerance instead.
    /// </summary>
    public static bool IsPointOverlappingGeometryCollection (DPoint dPoint, DGeometryCollection dGeometryCollection){
        if (!dGeometryCollection.Extent.isPointInsideWithTolerance(dPoint.Vec2,dPoint.Precision)) return false;

        foreach (var geo in dGeometryCollection.Geometries)
                if (IsPointOverlappingGeometry(dPoint,geo)) return true;

        return false;
    }
    /// <summary>
    /// Takes a raw DVector2 and an explicit precision so that both the single-point and multipoint
    /// callers can share it. A point outside the multipoint's extent, beyond tolerance, returns
    /// false without scanning.
    /// </summary>
    static public bool IsPointOverlappingMultiPointHelper (CoordinatePrecision precision, DVector2 dPoint, DMultiPoint dMultiPoint){
        if (!dMultiPoint.Extent.isPointInsideWithTolerance(dPoint,precision)) return false;

        // Linear scan that returns at the first identical point; an empty multipoint yields false.
        foreach(var point in dMultiPoint.Points) 
                if (precision.PointsIdentical(dPoint,point)) return true;
        
        return false;
    }
    #endregion IsPointOverlappingGeometry_Methods...


    #region IsPathOverlappingRing_Methods...
    /// <summary>
    /// Shared by the line and ring handlers: cuts both paths at their mutual intersections and
    /// reads the overlap from what SplitPath rejects on A.
    /// </summary>
    public static bool IsPathOverlappingPathHelper (DPath dPathA, DPath dPathB){
        var splitInfoA = new SplitInfo(dPathA);
        var splitInfoB = new SplitInfo(dPathB);
        // This fills both SplitInfo objects; only splitInfoA is read afterwards.
        SplitInfo.ComputeIntersections(splitInfoA,splitInfoB);

        // Paths that never meet cannot overlap, so SplitPath is not called.
        if (splitInfoA.SplitCount == 0) return false;

        splitInfoA.SplitPath(false,out var polyLineReject);
        // The kept pieces returned by SplitPath are ignored; the answer is only whether a rejected
        // polyline came back.
        return (polyLineReject != null);
    }
    #endregion IsPathOverlappingRing_Methods...
}
