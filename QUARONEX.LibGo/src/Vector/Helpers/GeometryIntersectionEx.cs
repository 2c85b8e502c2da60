/*
 * Decides whether two vector geometries intersect by switching on their geometry types in two
 * levels. IsGeometryIntersectingGeometry switches on the first geometry's type. Point, multipoint,
 * line, polyline, ring, envelope and multipatch cases go straight to GeometryIntersection. Single
 * polygons, multipolygons and collections go to this class's own switches on the second geometry's
 * type, which pass the pair to GeometryIntersection with the arguments swapped. Multi-part and
 * collection methods reject early on extents and return true on the first member that intersects.
 * Single-polygon pairs end in ring splitting through SplitInfo.
 */
using System;

namespace QUARONEX.LibGo.Vector.Helpers;

public static class GeometryIntersectionEx
{
    /// <summary>
    /// Dispatches on the first geometry's type only; the second is passed on untyped. The casts
    /// rely on GeoType agreeing with the runtime class. GeometryType.Path is read as DLine and
    /// GeometryType.Polygon as DMultiPolygon, so a mismatch raises InvalidCastException rather than
    /// the exception below.
    /// </summary>
    public static bool IsGeometryIntersectingGeometry(DGeometry a, DGeometry b)
    {
        switch(a.GeoType)
        {
            case GeometryType.Point:
                return GeometryIntersection.IsPointIntersectingGeometry((DPoint)a, b);
            case GeometryType.MultiPoint:
                return GeometryIntersection.IsMultiPointIntersectingGeometry((DMultiPoint)a, b);
            case GeometryType.Path:
                return GeometryIntersection.IsLineIntersectingGeometry((DLine)a, b);
            case GeometryType.Polyline:
                return GeometryIntersection.IsPolylineIntersectingGeometry((DPolyline)a, b);
            case GeometryType.Ring:
                return GeometryIntersection.IsRingIntersectingGeometry((DRing)a, b);
            case GeometryType.SinglePolygon:
                return IsSinglePolygonIntersectingGeometry((DSinglePolygon)a, b);
            case GeometryType.Polygon:
                return IsMultiPolygonIntersectingGeometry((DMultiPolygon)a, b);
            case GeometryType.Envelope:
                return GeometryIntersection.IsEnvelopeIntersectingGeometry((DEnvelope)a, b);
            case GeometryType.MultiPatch:
                return GeometryIntersection.IsMultiPatchIntersectingGeometry((DMultiPatch)a, b);
            case GeometryType.GeometryCollection:
                return IsGeometryCollectionIntersectingGeometry((DGeometryCollection)a, b);
            // Any GeoType value not named above throws a plain Exception instead of returning
            // false.
            default:
                throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Second-level switch used when the first geometry is a collection. The other geometry's type
    /// picks the pairwise method, with the collection passed as the second argument to the
    /// GeometryIntersection helpers and as the first to the local ones.
    /// </summary>
    public static bool IsGeometryCollectionIntersectingGeometry(DGeometryCollection a, DGeometry b)
    {
        switch(b.GeoType)
        {
            case GeometryType.Point:
                return GeometryIntersection.IsPointIntersectingGeometryCollection((DPoint)b, a);
            case GeometryType.MultiPoint:
                return GeometryIntersection.IsMultiPointIntersectingGeometryCollection((DMultiPoint)b, a);
            case GeometryType.Path:
                return GeometryIntersection.IsLineIntersectingGeometryCollection((DLine)b, a);
            case GeometryType.Polyline:
                return GeometryIntersection.IsPolylineIntersectingGeometryCollection((DPolyline)b, a);
            case GeometryType.Ring:
                return GeometryIntersection.IsRingIntersectingGeometryCollection((DRing)b, a);
            case GeometryType.SinglePolygon:
                return IsSinglePolygonIntersectingGeometryCollection((DSinglePolygon)b, a);
            case GeometryType.Polygon:
                return IsMultiPolygonIntersectingGeometryCollection((DMultiPolygon)b, a);
            case GeometryType.Envelope:
                return GeometryIntersection.IsEnvelopeIntersectingGeometryCollection((DEnvelope)b, a);
            case GeometryType.MultiPatch:
                return GeometryIntersection.IsMultiPatchIntersectingGeometryCollection((DMultiPatch)b, a);
            case GeometryType.GeometryCollection:
                // Two collections go to the pairwise method, which iterates b's members and calls
                // back into this switch. Nested collections are therefore unwrapped one level per
                // call.
                return IsGeometryCollectionIntersectingGeometryCollection(a, (DGeometryCollection)b);
            default:
                throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Rejects on extents, then tests each member of B against the whole of A and stops at the
    /// first hit; an empty B returns false. The tolerance is A's Precision, so swapping the
    /// arguments can change a borderline extent test.
    /// </summary>
    public static bool IsGeometryCollectionIntersectingGeometryCollection(DGeometryCollection dGeometryCollectionA, DGeometryCollection dGeometryCollectionB)
    {
        if (!Extent.IntersectsWithTolerance(dGeometryCollectionA.Extent, dGeometryCollectionB.Extent, dGeometryCollectionA.Precision))
            return false;

        foreach (DGeometry geom in dGeometryCollectionB.Geometries)
        {
            if (IsGeometryCollectionIntersectingGeometry(dGeometryCollectionA, geom))
                return true;
        }

        return false;
    }
    /// <summary>
    /// Same pattern with a multipolygon as the fixed side. Point-like types go to
    /// GeometryIntersection with b first, while polygonal and composite types stay in this class.
    /// </summary>
    public static bool IsMultiPolygonIntersectingGeometry(DMultiPolygon a, DGeometry b)
    {
        switch (b.GeoType)
        {
            case GeometryType.Point:
                return GeometryIntersection.IsPointIntersectingMultiPolygon((DPoint)b, a);
            case GeometryType.MultiPoint:
                return GeometryIntersection.IsMultiPointIntersectingMultiPolygon((DMultiPoint)b, a);
            case GeometryType.Path:
                return GeometryIntersection.IsLineIntersectingMultiPolygon((DLine)b, a);
            case GeometryType.Polyline:
                return GeometryIntersection.IsPolylineIntersectingMultiPolygon((DPolyline)b, a);
            case GeometryType.Ring:
                return GeometryIntersection.IsRingIntersectingMultiPolygon((DRing)b, a);
            case GeometryType.SinglePolygon:
                return IsSinglePolygonIntersectingMultiPolygon((DSinglePolygon)b, a);
            case GeometryType.Polygon:
                return IsMultiPolygonIntersectingMultiPolygon(a, (DMultiPolygon)b);
            case GeometryType.Envelope:
                return IsMultiPolygonIntersectingEnvelope(a, (DEnvelope)b);
            case GeometryType.MultiPatch:
                return IsMultiPolygonIntersectingMultiPatch(a, (DMultiPatch)b);
            case GeometryType.GeometryCollection:
                return IsMultiPolygonIntersectingGeometryCollection(a, (DGeometryCollection)b);
            default:
                throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Every polygon of A is tested against all of B, so the cost grows with the product of the
    /// polygon counts. The extent check up front skips that work when the bounding boxes are apart.
    /// No polygons in A gives false.
    /// </summary>
    public static bool IsMultiPolygonIntersectingMultiPolygon(DMultiPolygon dMultiPolygonA, DMultiPolygon dMultiPolygonB)
    {
        if (!Extent.IntersectsWithTolerance(dMultiPolygonA.Extent, dMultiPolygonB.Extent, dMultiPolygonA.Precision))
            return false;

        foreach (var poly in dMultiPolygonA.Polygons)
        {
            if (IsSinglePolygonIntersectingMultiPolygon(poly, dMultiPolygonB))
                return true;
        }

        return false;
    }
    /// <summary>
    /// The envelope is checked polygon by polygon, and each check converts it to a polygon again,
    /// because IsSinglePolygonIntersectingEnvelope calls GetPolygon on every call.
    /// </summary>
    public static bool IsMultiPolygonIntersectingEnvelope(DMultiPolygon dMultiPolygon, DEnvelope dEnvelope)
    {
        if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent, dEnvelope.Extent, dMultiPolygon.Precision))
            return false;

        foreach (var poly in dMultiPolygon.Polygons)
        {
            if (IsSinglePolygonIntersectingEnvelope(poly, dEnvelope))
                return true;
        }

        return false;
    }
    public static bool IsMultiPolygonIntersectingMultiPatch(DMultiPolygon dMultiPolygon, DMultiPatch dMultiPatch)
    {
        if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent, dMultiPatch.Extent, dMultiPolygon.Precision))
            return false;

        foreach (var poly in dMultiPolygon.Polygons)
        {
            if (IsSinglePolygonIntersectingMultiPatch(poly, dMultiPatch))
                return true;
        }

        return false;
    }
    /// <summary>
    /// Each member goes through IsMultiPolygonIntersectingGeometry, so a nested collection recurses
    /// into this method again. An empty collection gives false.
    /// </summary>
    public static bool IsMultiPolygonIntersectingGeometryCollection(DMultiPolygon dMultiPolygon, DGeometryCollection dGeometryCollection)
    {
        if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent, dGeometryCollection.Extent, dMultiPolygon.Precision))
            return false;

        foreach (DGeometry geom in dGeometryCollection.Geometries)
        {
            if (IsMultiPolygonIntersectingGeometry(dMultiPolygon, geom))
                return true;
        }

        return false;
    }
    /// <summary>
    /// Entry point when a single polygon is on the first side. SinglePolygon, Polygon, Envelope,
    /// MultiPatch and GeometryCollection stay local; the rest go to GeometryIntersection with the
    /// arguments swapped.
    /// </summary>
    public static bool IsSinglePolygonIntersectingGeometry(DSinglePolygon a, DGeometry b)
    {
        switch (b.GeoType)
        {
            case GeometryType.Point:
                return GeometryIntersection.IsPointIntersectingSinglePolygon((DPoint)b, a);
            case GeometryType.MultiPoint:
                return GeometryIntersection.IsMultiPointIntersectingSinglePolygon((DMultiPoint)b, a);
            case GeometryType.Path:
                return GeometryIntersection.IsLineIntersectingSinglePolygon((DLine)b, a);
            case GeometryType.Polyline:
                return GeometryIntersection.IsPolylineIntersectingSinglePolygon((DPolyline)b, a);
            case GeometryType.Ring:
                return GeometryIntersection.IsRingIntersectingSinglePolygon((DRing)b, a);
            case GeometryType.SinglePolygon:
                return IsSinglePolygonIntersectingSinglePolygon(a, (DSinglePolygon)b);
            case GeometryType.Polygon:
                return IsSinglePolygonIntersectingMultiPolygon(a, (DMultiPolygon)b);
            case GeometryType.Envelope:
                return IsSinglePolygonIntersectingEnvelope(a, (DEnvelope)b);
            case GeometryType.MultiPatch:
                return IsSinglePolygonIntersectingMultiPatch(a, (DMultiPatch)b);
            case GeometryType.GeometryCollection:
                return IsSinglePolygonIntersectingGeometryCollection(a, (DGeometryCollection)b);
            default:
                throw new Exception("Invalid Geometry Type");
        }
    }
    /// <summary>
    /// Works in stages and returns at the first decisive one. The order is extents, then crossings
    /// of the two exterior rings, then each hole of B against A's exterior, then each hole of A
    /// against B's exterior, and finally GeometryOverlap on the split wrappers. The tolerance comes
    /// from A's Precision.
    /// </summary>
    public static bool IsSinglePolygonIntersectingSinglePolygon(DSinglePolygon dSinglePolygonA, DSinglePolygon dSinglePolygonB)
    {
        if (!Extent.IntersectsWithTolerance(dSinglePolygonA.Extent, dSinglePolygonB.Extent, dSinglePolygonA.Precision))
            return false;

        // SplitInfo wraps each exterior ring. After ComputeIntersections runs on both wrappers,
        // A's SplitCount is read to tell whether the exteriors cross.
        SplitInfo exSplitInfoA = new(dSinglePolygonA.ExRing);
        SplitInfo exSplitInfoB = new(dSinglePolygonB.ExRing);
        SplitInfo.ComputeIntersections(exSplitInfoA, exSplitInfoB, false);
        // With no crossings, the exteriors are either apart or one is nested in the other. One
        // vertex from each side decides which: B's first exterior point is tested against A, and
        // A's first against B.
        if (exSplitInfoA.SplitCount == 0)
        {
            // If neither first vertex lies inside the other exterior ring, checked against the
            // ring alone, the polygons are taken as apart.
            if (!dSinglePolygonA.ExRing.IsInsideSimple(dSinglePolygonB.ExRing.Points[0]) && !dSinglePolygonB.ExRing.IsInsideSimple(dSinglePolygonA.ExRing.Points[0]))
                return false;
            // The polygon-level IsInside is tried next. When it is false for both, neither return
            // fires and control falls through to the hole loops.
            if (dSinglePolygonA.IsInside(dSinglePolygonB.ExRing.Points[0], false) || dSinglePolygonB.IsInside(dSinglePolygonA.ExRing.Points[0], false))
                return true;
        }
        else
        {
            // With crossings, SplitPath cuts each exterior at its split points. Its return value
            // and out value are only tested for null: both returns null means intersecting, and
            // both out values non-null means overlap.
            DPolyline splitPath1 = exSplitInfoA.SplitPath(false, out DPolyline outerSplitDLines1);
            DPolyline splitPath2 = exSplitInfoB.SplitPath(false, out DPolyline outerSplitDLines2);
            if (splitPath1 == null && splitPath2 == null)
                return true;

            if (outerSplitDLines1 != null && outerSplitDLines2 != null)
                return true;  // overlaping
        }

        // Each hole of B is split against A's exterior. A hole with no crossings that contains A's
        // first exterior vertex gives false at once, without looking at B's remaining holes or at
        // A's holes.
        foreach (var inRingB in dSinglePolygonB.InRings)
        {
            SplitInfo inSplitInfoB = new(inRingB);
            SplitInfo.ComputeIntersections(exSplitInfoA, inSplitInfoB, false);

            if (inSplitInfoB.SplitCount == 0 && (inRingB.IsInsideSimple(dSinglePolygonA.ExRing.Points[0])))
                return false;

            // When the hole is crossed, a non-null outer part from SplitPath counts as overlap and
            // ends the test.
            if (inSplitInfoB.SplitCount > 0)
            {
                DPolyline splitPath2 = inSplitInfoB.SplitPath(false, out DPolyline outerSplitDLines2);
                if (outerSplitDLines2 != null)
                    return true;  // overlaping
            }
        }

        // Mirror of the loop above with the roles swapped: A's holes are split against B's
        // exterior and tested with B's first exterior vertex.
        foreach (var inRingA in dSinglePolygonA.InRings)
        {
            SplitInfo inSplitInfoA = new(inRingA);
            SplitInfo.ComputeIntersections(exSplitInfoB, inSplitInfoA, false);

            if (inSplitInfoA.SplitCount == 0 && (inRingA.IsInsideSimple(dSinglePolygonB.ExRing.Points[0])))
                return false;

            if (inSplitInfoA.SplitCount > 0)
            {
                DPolyline splitPath1 = inSplitInfoA.SplitPath(false, out DPolyline outerSplitDLines1);
                if (outerSplitDLines1 != null)
                    return true;  // overlaping
            }
        }

        // When no stage decided, each exterior split wrapper is checked against the whole other
        // polygon, in both directions. These are the same exSplitInfoA and exSplitInfoB objects
        // that were passed to the ComputeIntersections calls above.
        return GeometryOverlap.checkForRealIntersectionsWithPolygon(exSplitInfoA, dSinglePolygonB) || GeometryOverlap.checkForRealIntersectionsWithPolygon(exSplitInfoB, dSinglePolygonA);
    }
    /// <summary>
    /// Checks the extent against the whole multipolygon first, then each member polygon in turn;
    /// the per-polygon call repeats the extent test on that polygon's own box. An empty Polygons
    /// list gives false.
    /// </summary>
    public static bool IsSinglePolygonIntersectingMultiPolygon(DSinglePolygon dSinglePolygon, DMultiPolygon dMultiPolygon)
    {
        if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent, dMultiPolygon.Extent, dSinglePolygon.Precision))
            return false;

        foreach (var poly in dMultiPolygon.Polygons)
        {
            if (IsSinglePolygonIntersectingSinglePolygon(dSinglePolygon, poly))
                return true;
        }

        return false;
    }
    /// <summary>
    /// The envelope is turned into a polygon and handled as a polygon pair. There is no separate
    /// extent check here, because the pair method does one.
    /// </summary>
    public static bool IsSinglePolygonIntersectingEnvelope(DSinglePolygon dSinglePolygon, DEnvelope dEnvelope)
    {
        return IsSinglePolygonIntersectingSinglePolygon(dSinglePolygon, dEnvelope.GetPolygon());
    }
    public static bool IsSinglePolygonIntersectingMultiPatch(DSinglePolygon dSinglePolygon, DMultiPatch dMultiPatch)
    {
        if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent, dMultiPatch.Extent, dSinglePolygon.Precision))
            return false;

        return true;
    }
    /// <summary>
    /// Rejects on extents, then tests the polygon against each member. Nested collections come back
    /// here through IsSinglePolygonIntersectingGeometry.
    /// </summary>
    public static bool IsSinglePolygonIntersectingGeometryCollection(DSinglePolygon dSinglePolygon, DGeometryCollection dGeometryCollection)
    {
        if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent, dGeometryCollection.Extent, dSinglePolygon.Precision))
            return false;

        foreach (DGeometry geom in dGeometryCollection.Geometries)
        {
            if (IsSinglePolygonIntersectingGeometry(dSinglePolygon, geom))
                return true;
        }

        return false;
    }
}
