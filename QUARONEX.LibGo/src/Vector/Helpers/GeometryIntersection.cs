/*
 * Decides whether two vector geometries touch or overlap, returning only a bool and never building
 * the shared part. The entry method reads the first geometry's GeoType, casts it and calls a
 * per-type method, which reads the second geometry's GeoType, so each pair of types ends at one
 * concrete test. Many cases swap the arguments so that one implementation serves both orders.
 * Composite types loop over their parts and stop at the first hit, and most loops sit behind an
 * extent test that returns false early. Tolerances come from the Precision of whichever geometry
 * is first in the concrete test that is reached.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Vector.Helpers
{
	/// <summary>
	/// Stateless static class: every method depends only on its arguments, and tests nest by
	/// calling one another, sometimes recursively through geometry collections.
	/// </summary>
	public static class GeometryIntersection
	{

        /// <summary>
        /// Two-level dispatch, first on a's type here and then on b's type inside the called
        /// method. For example, an envelope a and a point b go to IsEnvelopeIntersectingGeometry,
        /// which swaps them and calls IsPointIntersectingEnvelope(point, envelope), so the point's
        /// precision is the one used.
        /// </summary>
        public static bool IsGeometryIntersectingGeometry(DGeometry a, DGeometry b)
        {
            // Each cast follows the GeoType value, so an object whose runtime class does not match
            // its GeoType fails at the cast with an InvalidCastException rather than reaching a
            // test.
            switch (a.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingGeometry((DPoint)a, b);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingGeometry((DMultiPoint)a, b);
                case GeometryType.Path:
                    return IsLineIntersectingGeometry((DLine)a, b);
                case GeometryType.Polyline:
                    return IsPolylineIntersectingGeometry((DPolyline)a, b);
                case GeometryType.Ring:
                    return IsRingIntersectingGeometry((DRing)a, b);
                case GeometryType.SinglePolygon:
                    return IsSinglePolygonIntersectingGeometry((DSinglePolygon)a, b);
                case GeometryType.Polygon:
                    return IsMultiPolygonIntersectingGeometry((DMultiPolygon)a, b);
                case GeometryType.Envelope:
                    return IsEnvelopeIntersectingGeometry((DEnvelope)a, b);
                case GeometryType.MultiPatch:
                    return IsMultiPatchIntersectingGeometry((DMultiPatch)a, b);
                case GeometryType.GeometryCollection:
                    return IsGeometryCollectionIntersectingGeometry((DGeometryCollection)a, b);
                default:
                    // Reached only when GeoType holds a value outside the ten handled here; all
                    // per-type dispatchers below throw the same exception for the same case.
                    throw new Exception("Invalid Geometry Type");
            }
        }

        #region GeometryCollection

        /// <summary>
        /// Second-level dispatch for a collection a. Every case except
        /// collection-against-collection puts b first and a second, so the per-type
        /// "...IntersectingGeometryCollection" method of b's type does the work and loops over a's
        /// members.
        /// </summary>
        public static bool IsGeometryCollectionIntersectingGeometry(DGeometryCollection a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingGeometryCollection((DPoint)b, a);

                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingGeometryCollection((DMultiPoint)b, a);

                case GeometryType.Path:
                    return IsLineIntersectingGeometryCollection((DLine)b, a);

                case GeometryType.Polyline:
                    return IsPolylineIntersectingGeometryCollection((DPolyline)b, a);

                case GeometryType.Ring:
                    return IsRingIntersectingGeometryCollection((DRing)b, a);

                case GeometryType.SinglePolygon:
                    return IsSinglePolygonIntersectingGeometryCollection((DSinglePolygon)b, a);

                case GeometryType.Polygon:
                    return IsMultiPolygonIntersectingGeometryCollection((DMultiPolygon)b, a);

                case GeometryType.Envelope:
                    return IsEnvelopeIntersectingGeometryCollection((DEnvelope)b, a);

                case GeometryType.MultiPatch:
                    return IsMultiPatchIntersectingGeometryCollection((DMultiPatch)b, a);

                case GeometryType.GeometryCollection:
                    // Two collections are not swapped: the members of b are walked and each is
                    // sent back through this dispatcher against a.
                    return IsGeometryCollectionIntersectingGeometryCollection(a, (DGeometryCollection)b);

                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// True as soon as any member of B meets collection A. Each member goes back through
        /// IsGeometryCollectionIntersectingGeometry, which in turn walks A's members, so the cost
        /// is roughly members of A times members of B. Nested collections recurse the same way.
        /// </summary>
        public static bool IsGeometryCollectionIntersectingGeometryCollection(DGeometryCollection dGeometryCollectionA, DGeometryCollection dGeometryCollectionB)
        {
            // Extent test using A's precision; if it fails, no member pair is examined. A B with
            // no members gives false once this test passes.
            if (!Extent.IntersectsWithTolerance(dGeometryCollectionA.Extent, dGeometryCollectionB.Extent, dGeometryCollectionA.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollectionB.Geometries)
                {
                    // Because the member is swapped into first place by the dispatcher, the
                    // per-pair tests below use the member's precision, not A's.
                    if (IsGeometryCollectionIntersectingGeometry(dGeometryCollectionA, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion GeometryCollection


        #region MultiPatch

        /// <summary>
        /// Dispatch for a multipatch a. Every case routes to a method that looks only at the
        /// multipatch's extent or at a collection's members, so no multipatch face is ever examined
        /// here.
        /// </summary>
        public static bool IsMultiPatchIntersectingGeometry(DMultiPatch a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingMultiPatch((DPoint)b, a);

                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingMultiPatch((DMultiPoint)b, a);

                case GeometryType.Path:
                    return IsLineIntersectingMultiPatch((DLine)b, a);

                case GeometryType.Polyline:
                    return IsPolylineIntersectingMultiPatch((DPolyline)b, a);

                case GeometryType.Ring:
                    return IsRingIntersectingMultiPatch((DRing)b, a);

                case GeometryType.SinglePolygon:
                    return IsSinglePolygonIntersectingMultiPatch((DSinglePolygon)b, a);

                case GeometryType.Polygon:
                    return IsMultiPolygonIntersectingMultiPatch((DMultiPolygon)b, a);

                case GeometryType.Envelope:
                    return IsEnvelopeIntersectingMultiPatch((DEnvelope)b, a);

                case GeometryType.MultiPatch:
                    return IsMultiPatchIntersectingMultiPatch(a, (DMultiPatch)b);

                case GeometryType.GeometryCollection:
                    return IsMultiPatchIntersectingGeometryCollection(a, (DGeometryCollection)b);

                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// The answer comes from the extents alone: two multipatches whose extents meet within A's
        /// tolerance count as intersecting.
        /// </summary>
        public static bool IsMultiPatchIntersectingMultiPatch(DMultiPatch dMultiPatchA, DMultiPatch dMultiPatchB)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPatchA.Extent, dMultiPatchB.Extent, dMultiPatchA.Precision))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Multipatch against each collection member in turn; members are re-dispatched by type, so
        /// a nested collection recurses into this method again.
        /// </summary>
        public static bool IsMultiPatchIntersectingGeometryCollection(DMultiPatch dMultiPatch, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPatch.Extent, dGeometryCollection.Extent, dMultiPatch.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsMultiPatchIntersectingGeometry(dMultiPatch, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion MultiPatch
        #region Envelope


        /// <summary>
        /// Dispatch for an envelope a. Point, multipoint, line, polyline, ring and polygon cases
        /// swap so the other geometry comes first, and those methods use the other geometry's
        /// precision.
        /// </summary>
        public static bool IsEnvelopeIntersectingGeometry(DEnvelope a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingEnvelope((DPoint)b, a);

                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingEnvelope((DMultiPoint)b, a);

                case GeometryType.Path:
                    return IsLineIntersectingEnvelope((DLine)b, a);

                case GeometryType.Polyline:
                    return IsPolylineIntersectingEnvelope((DPolyline)b, a);

                case GeometryType.Ring:
                    return IsRingIntersectingEnvelope((DRing)b, a);

                case GeometryType.SinglePolygon:
                    return IsSinglePolygonIntersectingEnvelope((DSinglePolygon)b, a);

                case GeometryType.Polygon:
                    return IsMultiPolygonIntersectingEnvelope((DMultiPolygon)b, a);

                case GeometryType.Envelope:
                    return IsEnvelopeIntersectingEnvelope(a, (DEnvelope)b);

                case GeometryType.MultiPatch:
                    return IsEnvelopeIntersectingMultiPatch(a, (DMultiPatch)b);

                case GeometryType.GeometryCollection:
                    return IsEnvelopeIntersectingGeometryCollection(a, (DGeometryCollection)b);

                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// Two envelopes meet exactly when their extents do, using A's precision, so no polygon
        /// conversion is needed here.
        /// </summary>
        public static bool IsEnvelopeIntersectingEnvelope(DEnvelope dEnvelopeA, DEnvelope dEnvelopeB)
        {
            return Extent.IntersectsWithTolerance(dEnvelopeA.Extent, dEnvelopeB.Extent, dEnvelopeA.Precision);
        }

        /// <summary>
        /// Same extent-only rule as the other multipatch tests.
        /// </summary>
        public static bool IsEnvelopeIntersectingMultiPatch(DEnvelope dEnvelope, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dEnvelope.Extent, dMultiPatch.Extent, dEnvelope.Precision))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Envelope against each member, re-dispatched by member type; the extent test first skips
        /// collections lying wholly apart.
        /// </summary>
        public static bool IsEnvelopeIntersectingGeometryCollection(DEnvelope dEnvelope, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dEnvelope.Extent, dGeometryCollection.Extent, dEnvelope.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsEnvelopeIntersectingGeometry(dEnvelope, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion Envelope
        #region MultiPolygon

        /// <summary>
        /// Dispatch for a multipolygon a. The lower-dimension types swap to come first; envelope,
        /// multipatch and collection keep a first and are handled in this region.
        /// </summary>
        public static bool IsMultiPolygonIntersectingGeometry(DMultiPolygon a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingMultiPolygon((DPoint)b, a);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingMultiPolygon((DMultiPoint)b, a);
                case GeometryType.Path:
                    return IsLineIntersectingMultiPolygon((DLine)b, a);
                case GeometryType.Polyline:
                    return IsPolylineIntersectingMultiPolygon((DPolyline)b, a);
                case GeometryType.Ring:
                    return IsRingIntersectingMultiPolygon((DRing)b, a);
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
        /// True if any single polygon of A meets B. Each part is then tested against B's extent and
        /// against every polygon of B, so the work is parts of A times parts of B after the outer
        /// extent test.
        /// </summary>
        public static bool IsMultiPolygonIntersectingMultiPolygon(DMultiPolygon dMultiPolygonA, DMultiPolygon dMultiPolygonB)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPolygonA.Extent, dMultiPolygonB.Extent, dMultiPolygonA.Precision))
            {
                return false;
            }
            else
            {
                // Empty Polygons lists give false after the extent test passes.
                foreach (var dSinglePolygon in dMultiPolygonA.Polygons)
                {
                    if (IsSinglePolygonIntersectingMultiPolygon(dSinglePolygon, dMultiPolygonB))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Each part of the multipolygon is compared with the envelope through its polygon form, so
        /// a part wholly inside the rectangle still counts.
        /// </summary>
        public static bool IsMultiPolygonIntersectingEnvelope(DMultiPolygon dMultiPolygon, DEnvelope dEnvelope)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent, dEnvelope.Extent, dMultiPolygon.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dSinglePolygon in dMultiPolygon.Polygons)
                {
                    if (IsSinglePolygonIntersectingEnvelope(dSinglePolygon, dEnvelope))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Per-part loop; IsSinglePolygonIntersectingMultiPatch only compares extents, so the first
        /// part whose extent meets the multipatch's extent makes this true.
        /// </summary>
        public static bool IsMultiPolygonIntersectingMultiPatch(DMultiPolygon dMultiPolygon, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent, dMultiPatch.Extent, dMultiPolygon.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dSinglePolygon in dMultiPolygon.Polygons)
                {
                    if (IsSinglePolygonIntersectingMultiPatch(dSinglePolygon, dMultiPatch))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Multipolygon against each member of the collection, re-dispatched by the member's type.
        /// </summary>
        public static bool IsMultiPolygonIntersectingGeometryCollection(DMultiPolygon dMultiPolygon, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPolygon.Extent, dGeometryCollection.Extent, dMultiPolygon.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsMultiPolygonIntersectingGeometry(dMultiPolygon, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion MultiPolygon
        #region SinglePolygon


        /// <summary>
        /// Dispatch for a single polygon a. Point, multipoint, line, polyline and ring swap to come
        /// first; the remaining types keep the polygon first.
        /// </summary>
        public static bool IsSinglePolygonIntersectingGeometry(DSinglePolygon a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingSinglePolygon((DPoint)b, a);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingSinglePolygon((DMultiPoint)b, a);
                case GeometryType.Path:
                    return IsLineIntersectingSinglePolygon((DLine)b, a);
                case GeometryType.Polyline:
                    return IsPolylineIntersectingSinglePolygon((DPolyline)b, a);
                case GeometryType.Ring:
                    return IsRingIntersectingSinglePolygon((DRing)b, a);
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
        /// Two-stage test with no extent pre-check. First the outer rings are tested for crossings;
        /// if none are found, the polygons are either apart or one lies inside the other, which the
        /// two containment checks settle. Example: A wholly inside a hole of B gives no crossings,
        /// A's first point is in B's outer ring and in the hole but A does not cross the hole, and
        /// B's first point is outside A, so the result is false.
        /// </summary>
        public static bool IsSinglePolygonIntersectingSinglePolygon(DSinglePolygon dSinglePolygonA, DSinglePolygon dSinglePolygonB)
        {
            // Only the outer rings are compared here; holes only matter in the containment checks
            // that follow.
            if (SplitInfo.HasIntersections(dSinglePolygonA.ExRing, dSinglePolygonB.ExRing))
            {
                return true;
            }

            //If not, it's possible that they don't intersect, but one is inside the other or that 
            //one is inside the exring of the other but inside of the inring.
            if (IsPathIntersectingSinglePolygonHelper(dSinglePolygonA.ExRing, dSinglePolygonB) ||
                 IsPathIntersectingSinglePolygonHelper(dSinglePolygonB.ExRing, dSinglePolygonA))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as the overload above, but any problems found are appended to the list. The
        /// list may be null, since every Add is null-conditional. The crossing test receives the
        /// list and type; a containment hit adds one RingStructure entry.
        /// </summary>
        public static bool IsSinglePolygonIntersectingSinglePolygon(DSinglePolygon dSinglePolygonA, DSinglePolygon dSinglePolygonB, List<ProblemPosition> problems, GeometryProblem type)
        {
            // When the outer rings cross, the method returns here, so no containment entry is
            // added on top of whatever this call records.
            if (SplitInfo.HasIntersections(dSinglePolygonA.ExRing, dSinglePolygonB.ExRing, problems, type))
            {
                return true;
            }

            //If not, it's possible that they don't intersect, but one is inside the other or that 
            //one is inside the exring of the other but inside of the inring.
            if (IsPathIntersectingSinglePolygonHelper(dSinglePolygonA.ExRing, dSinglePolygonB))
            {
                // The problem is placed at the start point of A's outer ring, the ring found lying
                // inside B.
                problems?.Add(new ProblemPosition(GeometryProblem.RingStructure, dSinglePolygonA.ExRing.StartPoint));
                return true;
            }
            else if (IsPathIntersectingSinglePolygonHelper(dSinglePolygonB.ExRing, dSinglePolygonA))
            {
                // Reached only if A is not inside B, so at most one containment problem is added
                // per call.
                problems?.Add(new ProblemPosition(GeometryProblem.RingStructure, dSinglePolygonB.ExRing.StartPoint));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Extent test using the single polygon's precision, then each part of the multipolygon is
        /// tested in turn; the first meeting part ends the loop.
        /// </summary>
        public static bool IsSinglePolygonIntersectingMultiPolygon(DSinglePolygon dSinglePolygon, DMultiPolygon dMultiPolygon)
        {
            if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent, dMultiPolygon.Extent, dSinglePolygon.Precision))
            {
                return false;
            }

            // Each part uses the two-stage polygon test, so a polygon lying wholly inside one
            // part, or enclosing one, counts.
            foreach (var dMultiSinglePolygon in dMultiPolygon.Polygons)
            {
                if (IsSinglePolygonIntersectingSinglePolygon(dSinglePolygon, dMultiSinglePolygon))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The envelope becomes a rectangle polygon so that containment in either direction is
        /// caught, not just edge crossings. No extent pre-check is made, and a new polygon is built
        /// on every call.
        /// </summary>
        public static bool IsSinglePolygonIntersectingEnvelope(DSinglePolygon dSinglePolygon, DEnvelope dEnvelope)
        {
            return IsSinglePolygonIntersectingSinglePolygon(dSinglePolygon, dEnvelope.GetPolygon());
        }

        /// <summary>
        /// Extent-only result: the polygon's shape is not compared with any multipatch face.
        /// </summary>
        public static bool IsSinglePolygonIntersectingMultiPatch(DSinglePolygon dSinglePolygon, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent, dMultiPatch.Extent, dSinglePolygon.Precision))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Each member is re-dispatched with the polygon kept first, so nested collections recurse
        /// back into this method.
        /// </summary>
        public static bool IsSinglePolygonIntersectingGeometryCollection(DSinglePolygon dSinglePolygon, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dSinglePolygon.Extent, dGeometryCollection.Extent, dSinglePolygon.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsSinglePolygonIntersectingGeometry(dSinglePolygon, dGeometry))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion SinglePolygon
        #region Ring

        /// <summary>
        /// Dispatch for a ring a. Point, multipoint, line and polyline swap to come first; the rest
        /// keep the ring first.
        /// </summary>
        public static bool IsRingIntersectingGeometry(DRing a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingRing((DPoint)b, a);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingRing((DMultiPoint)b, a);
                case GeometryType.Path:
                    return IsLineIntersectingRing((DLine)b, a);
                case GeometryType.Polyline:
                    return IsPolylineIntersectingRing((DPolyline)b, a);
                case GeometryType.Ring:
                    return IsRingIntersectingRing(a, (DRing)b);
                case GeometryType.SinglePolygon:
                    return IsRingIntersectingSinglePolygon(a, (DSinglePolygon)b);
                case GeometryType.Polygon:
                    return IsRingIntersectingMultiPolygon(a, (DMultiPolygon)b);
                case GeometryType.Envelope:
                    return IsRingIntersectingEnvelope(a, (DEnvelope)b);
                case GeometryType.MultiPatch:
                    return IsRingIntersectingMultiPatch(a, (DMultiPatch)b);
                case GeometryType.GeometryCollection:
                    return IsRingIntersectingGeometryCollection(a, (DGeometryCollection)b);
                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// Ring against ring is only a boundary-crossing test: a ring wholly inside another without
        /// touching it gives false, unlike ring against polygon.
        /// </summary>
        public static bool IsRingIntersectingRing(DRing dRingA, DRing dRingB)
        {
            return SplitInfo.HasIntersections(dRingA, dRingB);
        }

        /// <summary>
        /// A ring is compared with the polygon's outer ring for crossings first. If there are none,
        /// containment of the ring's first point decides, with holes taken into account by the
        /// helper.
        /// </summary>
        public static bool IsRingIntersectingSinglePolygon(DRing dRing, DSinglePolygon dSinglePolygon)
        {
            if (SplitInfo.HasIntersections(dRing, dSinglePolygon.ExRing))
            {
                return true;
            }

            // The helper assumes no crossing with the outer ring was found, so that one point can
            // stand for the whole ring.
            return IsPathIntersectingSinglePolygonHelper(dRing, dSinglePolygon);
        }

        /// <summary>
        /// Extent test with the ring's precision, then each polygon part in turn; the first hit
        /// ends the loop.
        /// </summary>
        public static bool IsRingIntersectingMultiPolygon(DRing dRing, DMultiPolygon dMultiPolygon)
        {
            if (!Extent.IntersectsWithTolerance(dRing.Extent, dMultiPolygon.Extent, dRing.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dSinglePolygon in dMultiPolygon.Polygons)
                {
                    if (IsRingIntersectingSinglePolygon(dRing, dSinglePolygon))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The extent test runs before any polygon is built, so rings far from the envelope are
        /// rejected cheaply.
        /// </summary>
        public static bool IsRingIntersectingEnvelope(DRing dRing, DEnvelope dEnvelope)
        {
            if (!Extent.IntersectsWithTolerance(dRing.Extent, dEnvelope.Extent, dRing.Precision))
            {
                return false;
            }
            else
            {
                // The envelope is turned into a polygon so that a ring wholly inside the rectangle
                // is found by the containment test as well as by edge crossings.
                return IsRingIntersectingSinglePolygon(dRing, dEnvelope.GetPolygon());
            }
        }

        /// <summary>
        /// Extent-only rule, as for the other multipatch pairs.
        /// </summary>
        public static bool IsRingIntersectingMultiPatch(DRing dRing, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dRing.Extent, dMultiPatch.Extent, dRing.Precision))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Ring against each member, re-dispatched by type; nested collections recurse here.
        /// </summary>
        public static bool IsRingIntersectingGeometryCollection(DRing dRing, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dRing.Extent, dGeometryCollection.Extent, dRing.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsRingIntersectingGeometry(dRing, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion Ring
        #region Polyline

        /// <summary>
        /// Dispatch for a polyline a. Point, multipoint and line swap to come first; every other
        /// type keeps the polyline first.
        /// </summary>
        public static bool IsPolylineIntersectingGeometry(DPolyline a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingPolyline((DPoint)b, a);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingPolyline((DMultiPoint)b, a);
                case GeometryType.Path:
                    return IsLineIntersectingPolyline((DLine)b, a);
                case GeometryType.Polyline:
                    return IsPolylineIntersectingPolyline(a, (DPolyline)b);
                case GeometryType.Ring:
                    return IsPolylineIntersectingRing(a, (DRing)b);
                case GeometryType.SinglePolygon:
                    return IsPolylineIntersectingSinglePolygon(a, (DSinglePolygon)b);
                case GeometryType.Polygon:
                    return IsPolylineIntersectingMultiPolygon(a, (DMultiPolygon)b);
                case GeometryType.Envelope:
                    return IsPolylineIntersectingEnvelope(a, (DEnvelope)b);
                case GeometryType.MultiPatch:
                    return IsPolylineIntersectingMultiPatch(a, (DMultiPatch)b);
                case GeometryType.GeometryCollection:
                    return IsPolylineIntersectingGeometryCollection(a, (DGeometryCollection)b);
                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// True if any line of A meets polyline B. Each line then repeats an extent test against B
        /// before comparing it with every line of B.
        /// </summary>
        public static bool IsPolylineIntersectingPolyline(DPolyline dPolylineA, DPolyline dPolylineB)
        {
            if (!Extent.IntersectsWithTolerance(dPolylineA.Extent, dPolylineB.Extent, dPolylineA.Precision))
            {
                return false;
            }
            else
            {
                // Lines are tested in list order, and an empty Lines list gives false.
                foreach (var dLine in dPolylineA.Lines)
                {
                    if (IsLineIntersectingPolyline(dLine, dPolylineB))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only boundary crossings count here, because IsLineIntersectingRing treats the ring as a
        /// path: a polyline wholly inside the ring without touching it gives false.
        /// </summary>
        public static bool IsPolylineIntersectingRing(DPolyline dPolyline, DRing dRing)
        {
            if (!Extent.IntersectsWithTolerance(dPolyline.Extent, dRing.Extent, dPolyline.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dLine in dPolyline.Lines)
                {
                    if (IsLineIntersectingRing(dLine, dRing))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Compares every line with all rings of every polygon part, outer rings and holes alike,
        /// without an outer extent test. It finds boundary contact only: a polyline wholly inside a
        /// polygon and clear of its holes gives false.
        /// </summary>
        public static bool IsPolylineIntersectingRings(DPolyline dPolyline, DMultiPolygon dPoly)
        {
            foreach (var dLine in dPolyline.Lines)
            {
                if (IsLineIntersectingRings(dLine, dPoly))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same boundary-only test for one polygon; each line does its own extent test inside
        /// IsLineIntersectingRings.
        /// </summary>
        public static bool IsPolylineIntersectingRings(DPolyline dPolyline, DSinglePolygon dPoly)
        {
            foreach (var dLine in dPolyline.Lines)
            {
                if (IsLineIntersectingRings(dLine, dPoly))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the ring-only tests, this counts a polyline lying wholly inside the polygon,
        /// because each line goes through the crossing-then-containment test.
        /// </summary>
        public static bool IsPolylineIntersectingSinglePolygon(DPolyline dPolyline, DSinglePolygon dSinglePolygon)
        {
            if (!Extent.IntersectsWithTolerance(dPolyline.Extent, dSinglePolygon.Extent, dPolyline.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dLine in dPolyline.Lines)
                {
                    if (IsLineIntersectingSinglePolygon(dLine, dSinglePolygon))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Extent test with the polyline's precision, then each line against the whole
        /// multipolygon, which repeats the extent test per line.
        /// </summary>
        public static bool IsPolylineIntersectingMultiPolygon(DPolyline dPolyline, DMultiPolygon dMultiPolygon)
        {
            if(!Extent.IntersectsWithTolerance(dPolyline.Extent, dMultiPolygon.Extent, dPolyline.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dLine in dPolyline.Lines)
                {
                    if (IsLineIntersectingMultiPolygon(dLine, dMultiPolygon))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Each line is compared with the envelope's polygon form, so a polyline wholly inside the
        /// rectangle counts.
        /// </summary>
        public static bool IsPolylineIntersectingEnvelope(DPolyline dPolyline, DEnvelope dEnvelope)
        {
            if (!Extent.IntersectsWithTolerance(dPolyline.Extent, dEnvelope.Extent, dPolyline.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dLine in dPolyline.Lines)
                {
                    if (IsLineIntersectingEnvelope(dLine, dEnvelope))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Line by line, but each line's test only compares extents, so this is true once any
        /// line's extent meets the multipatch's extent.
        /// </summary>
        public static bool IsPolylineIntersectingMultiPatch(DPolyline dPolyline, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dPolyline.Extent, dMultiPatch.Extent, dPolyline.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dLine in dPolyline.Lines)
                {
                    if (IsLineIntersectingMultiPatch(dLine, dMultiPatch))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Polyline against each member, re-dispatched by member type.
        /// </summary>
        public static bool IsPolylineIntersectingGeometryCollection(DPolyline dPolyline, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dPolyline.Extent, dGeometryCollection.Extent, dPolyline.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsPolylineIntersectingGeometry(dPolyline, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion Polyline
        #region Line

        /// <summary>
        /// Dispatch for a line a, the GeometryType.Path case. Point and multipoint swap to come
        /// first; every other type keeps the line first.
        /// </summary>
        public static bool IsLineIntersectingGeometry(DLine a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingLine((DPoint)b, a);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingLine((DMultiPoint)b, a);
                case GeometryType.Path:
                    return IsLineIntersectingLine(a, (DLine)b);
                case GeometryType.Polyline:
                    return IsLineIntersectingPolyline(a, (DPolyline)b);
                case GeometryType.Ring:
                    return IsLineIntersectingRing(a, (DRing)b);
                case GeometryType.SinglePolygon:
                    return IsLineIntersectingSinglePolygon(a, (DSinglePolygon)b);
                case GeometryType.Polygon:
                    return IsLineIntersectingMultiPolygon(a, (DMultiPolygon)b);
                case GeometryType.Envelope:
                    return IsLineIntersectingEnvelope(a, (DEnvelope)b);
                case GeometryType.MultiPatch:
                    return IsLineIntersectingMultiPatch(a, (DMultiPatch)b);
                case GeometryType.GeometryCollection:
                    return IsLineIntersectingGeometryCollection(a, (DGeometryCollection)b);
                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// Single crossing test between two paths; there is no extent check at this level.
        /// </summary>
        public static bool IsLineIntersectingLine(DLine dLineA, DLine dLineB)
        {
            return SplitInfo.HasIntersections(dLineA, dLineB);
        }

        /// <summary>
        /// Extent test with the line's precision, then each line of the polyline in turn.
        /// </summary>
        public static bool IsLineIntersectingPolyline(DLine dLine, DPolyline dPolyline)
        {
            if (!Extent.IntersectsWithTolerance(dLine.Extent, dPolyline.Extent, dLine.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPolylineLine in dPolyline.Lines)
                {
                    if (IsLineIntersectingLine(dLine, dPolylineLine))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Boundary crossing only: the ring is treated as a path, so a line inside the ring that
        /// never touches it gives false.
        /// </summary>
        public static bool IsLineIntersectingRing(DLine dLine, DRing dRing)
        {
            return SplitInfo.HasIntersections(dLine, dRing);
        }

        /// <summary>
        /// Each polygon part's rings are tested for boundary contact; no extent test is made for
        /// the multipolygon as a whole.
        /// </summary>
        public static bool IsLineIntersectingRings(DLine dLine, DMultiPolygon dPolygon)
        {
            foreach (var dSinglePolygon in dPolygon.Polygons)
            {
                if (IsLineIntersectingRings(dLine, dSinglePolygon))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Boundary-only test against the outer ring and then each hole. Unlike
        /// IsLineIntersectingSinglePolygon, a line lying wholly inside the polygon gives false.
        /// </summary>
        public static bool IsLineIntersectingRings(DLine dLineA, DSinglePolygon dPolygonB)
        {
            if (!Extent.IntersectsWithTolerance(dLineA.Extent, dPolygonB.Extent, dLineA.Precision))
            {
                return false;
            }

            // Outer ring first, since a crossing there ends the test without visiting the holes.
            if (IsLineIntersectingRing(dLineA, dPolygonB.ExRing))
            {
                return true;
            }

            // An empty InRings list leaves the outer-ring result, which is false at this point.
            foreach (var dRing in dPolygonB.InRings)
            {
                if (IsLineIntersectingRing(dLineA, dRing))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Crossing test on the outer ring, then a containment check of the line's first point.
        /// Example: for a square with a hole, a line fully inside the solid part gives true, and a
        /// line fully inside the hole gives false.
        /// </summary>
        public static bool IsLineIntersectingSinglePolygon(DLine dLine, DSinglePolygon dSinglePolygon)
        {
            if (SplitInfo.HasIntersections(dLine, dSinglePolygon.ExRing))
            {
                return true;
            }

            //If not, it's possible that the line is inside the exring of the polygon but inside of the inring.
            return IsPathIntersectingSinglePolygonHelper(dLine, dSinglePolygon);
        }

        /// <summary>
        /// Extent test with the line's precision, then each polygon part in turn.
        /// </summary>
        public static bool IsLineIntersectingMultiPolygon(DLine dLine, DMultiPolygon dMultiPolygon)
        {
            if (!Extent.IntersectsWithTolerance(dLine.Extent, dMultiPolygon.Extent, dLine.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dSinglePolygon in dMultiPolygon.Polygons)
                {
                    if (IsLineIntersectingSinglePolygon(dLine, dSinglePolygon))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The extent test runs first so that no polygon is built for far-apart pairs.
        /// </summary>
        public static bool IsLineIntersectingEnvelope(DLine dLine, DEnvelope dEnvelope)
        {
            if (!Extent.IntersectsWithTolerance(dLine.Extent, dEnvelope.Extent, dLine.Precision))
            {
                return false;
            }
            else
            {
                // The envelope is turned into a polygon so that a line wholly inside the rectangle
                // is found by the containment test as well as by edge crossings.
                return IsLineIntersectingSinglePolygon(dLine, dEnvelope.GetPolygon());
            }
        }

        /// <summary>
        /// Extent-only rule, as for the other multipatch pairs.
        /// </summary>
        public static bool IsLineIntersectingMultiPatch(DLine dLine, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dLine.Extent, dMultiPatch.Extent, dLine.Precision))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Line against each member, re-dispatched by type; nested collections recurse here.
        /// </summary>
        public static bool IsLineIntersectingGeometryCollection(DLine dLine, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dLine.Extent, dGeometryCollection.Extent, dLine.Precision))
            {
                return false;
            }
            else
            {
                foreach(var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsLineIntersectingGeometry(dLine, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion Line


        #region MultiPoint

        /// <summary>
        /// Dispatch for a multipoint a. Only the point case swaps; for every other type the
        /// multipoint stays first, and its precision sets the tolerances.
        /// </summary>
        public static bool IsMultiPointIntersectingGeometry(DMultiPoint a, DGeometry b)
        {
            switch(b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingMultiPoint((DPoint)b, a);
                case GeometryType.MultiPoint:
                    return IsMultiPointIntersectingMultiPoint(a, (DMultiPoint)b);
                case GeometryType.Path:
                    return IsMultiPointIntersectingLine(a, (DLine)b);
                case GeometryType.Polyline:
                    return IsMultiPointIntersectingPolyline(a, (DPolyline)b);
                case GeometryType.Ring:
                    return IsMultiPointIntersectingRing(a, (DRing)b);
                case GeometryType.SinglePolygon:
                    return IsMultiPointIntersectingSinglePolygon(a, (DSinglePolygon)b);
                case GeometryType.Polygon:
                    return IsMultiPointIntersectingMultiPolygon(a, (DMultiPolygon)b);
                case GeometryType.Envelope:
                    return IsMultiPointIntersectingEnvelope(a, (DEnvelope)b);
                case GeometryType.MultiPatch:
                    return IsMultiPointIntersectingMultiPatch(a, (DMultiPatch)b);
                case GeometryType.GeometryCollection:
                    return IsMultiPointIntersectingGeometryCollection(a, (DGeometryCollection)b);
                default:
                    throw new Exception("Invalid Geometry Type");

            }
        }

        /// <summary>
        /// True if any point of A matches a point of B within A's tolerance. Each point of A is
        /// checked against B's extent and then against each point of B, so the cost is at most
        /// points of A times points of B.
        /// </summary>
        public static bool IsMultiPointIntersectingMultiPoint(DMultiPoint dMultiPointA, DMultiPoint dMultiPointB)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPointA.Extent, dMultiPointB.Extent, dMultiPointA.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPointA.Points)
                {
                    // The vector point from A is passed together with A's precision, so B's
                    // precision is never used.
                    if (IsPointIntersectingMultiPointHelper(dMultiPointA.Precision, dPoint, dMultiPointB))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A point counts when it lies within PointsIdenticalTol of the line, as checked by
        /// IsSegmentNear; the first such point ends the loop.
        /// </summary>
        public static bool IsMultiPointIntersectingLine(DMultiPoint dMultiPoint, DLine dLine)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dLine.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    // The same tolerance that makes two points identical also sets the allowed
                    // distance from a segment.
                    if(dLine.IsSegmentNear(dPoint, dMultiPoint.Precision.PointsIdenticalTol))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Same proximity rule as for a line, applied to the whole polyline.
        /// </summary>
        public static bool IsMultiPointIntersectingPolyline(DMultiPoint dMultiPoint, DPolyline dPolyline)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dPolyline.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    if (dPolyline.IsSegmentNear(dPoint, dMultiPoint.Precision.PointsIdenticalTol))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Proximity to the ring's boundary only: a point well inside the ring does not count,
        /// unlike the polygon cases.
        /// </summary>
        public static bool IsMultiPointIntersectingRing(DMultiPoint dMultiPoint, DRing dRing)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dRing.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    if (dRing.IsSegmentNear(dPoint, dMultiPoint.Precision.PointsIdenticalTol))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Here interior points count too, because IsInside is asked rather than segment proximity.
        /// </summary>
        public static bool IsMultiPointIntersectingSinglePolygon(DMultiPoint dMultiPoint, DSinglePolygon dSinglePolygon)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dSinglePolygon.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    // includeBorders set to true makes a point lying on the boundary count as
                    // intersecting.
                    if (dSinglePolygon.IsInside(dPoint, includeBorders: true))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Same inside-or-on-border rule, asked of the multipolygon as a whole.
        /// </summary>
        public static bool IsMultiPointIntersectingMultiPolygon(DMultiPoint dMultiPoint, DMultiPolygon dMultiPolygon)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dMultiPolygon.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    if (dMultiPolygon.IsInside(dPoint, includeBorders: true))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Each point is tested against the envelope's extent with the multipoint's precision; no
        /// polygon is built.
        /// </summary>
        public static bool IsMultiPointIntersectingEnvelope(DMultiPoint dMultiPoint, DEnvelope dEnvelope)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dEnvelope.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    // The envelope's own extent is the rectangle, so this point-in-extent test is
                    // the whole answer for each point.
                    if (dEnvelope.Extent.isPointInsideWithTolerance(dPoint, dMultiPoint.Precision))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Each point is tested only against the multipatch's extent, so the first point inside
        /// that extent makes the result true.
        /// </summary>
        public static bool IsMultiPointIntersectingMultiPatch(DMultiPoint dMultiPoint, DMultiPatch dMultiPatch)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dMultiPatch.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dPoint in dMultiPoint.Points)
                {
                    if (IsPointIntersectingMultiPatchHelper(dMultiPoint.Precision,dPoint,dMultiPatch))
                    {
                        return true;
                    };
                }
                return false;
            }
        }

        /// <summary>
        /// Multipoint against each member, re-dispatched by member type.
        /// </summary>
        public static bool IsMultiPointIntersectingGeometryCollection(DMultiPoint dMultiPoint, DGeometryCollection dGeometryCollection)
        {
            if (!Extent.IntersectsWithTolerance(dMultiPoint.Extent, dGeometryCollection.Extent, dMultiPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsMultiPointIntersectingGeometry(dMultiPoint, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion MultiPoint


        #region Point

        /// <summary>
        /// Dispatch for a point a: the point stays first in every case, so its precision is always
        /// the one used.
        /// </summary>
        public static bool IsPointIntersectingGeometry(DPoint a, DGeometry b)
        {
            switch (b.GeoType)
            {
                case GeometryType.Point:
                    return IsPointIntersectingPoint(a, (DPoint)b);
                case GeometryType.MultiPoint:
                    return IsPointIntersectingMultiPoint(a, (DMultiPoint) b);
                case GeometryType.Path:
                    return IsPointIntersectingLine(a, (DLine) b);
                case GeometryType.Polyline:
                    return IsPointIntersectingPolyline(a, (DPolyline) b);
                case GeometryType.Ring:
                    return IsPointIntersectingRing(a, (DRing) b);
                case GeometryType.SinglePolygon:
                    return IsPointIntersectingSinglePolygon(a, (DSinglePolygon) b);
                case GeometryType.Polygon:
                    return IsPointIntersectingMultiPolygon(a, (DMultiPolygon) b);
                case GeometryType.Envelope:
                    return IsPointIntersectingEnvelope(a, (DEnvelope) b);
                case GeometryType.MultiPatch:
                    return IsPointIntersectingMultiPatch(a, (DMultiPatch) b);
                case GeometryType.GeometryCollection:
                    return IsPointIntersectingGeometryCollection(a, (DGeometryCollection) b);
                default:
                    throw new Exception("Invalid Geometry Type");
            }
        }

        /// <summary>
        /// Identity within the first point's precision; the second point's precision is ignored.
        /// </summary>
        public static bool IsPointIntersectingPoint(DPoint dPointA, DPoint dPointB)
        {
            return dPointA.Precision.PointsIdentical(dPointA.Vec2, dPointB.Vec2);
        }

        /// <summary>
        /// The point's precision and coordinates are passed to the shared helper, which the
        /// multipoint-to-multipoint test also uses.
        /// </summary>
        public static bool IsPointIntersectingMultiPoint(DPoint dPoint, DMultiPoint dMultiPoint)
        {
            return IsPointIntersectingMultiPointHelper(dPoint.Precision, dPoint.Vec2, dMultiPoint);
        }

        /// <summary>
        /// A point meets a line when it lies within PointsIdenticalTol of one of its segments.
        /// </summary>
        public static bool IsPointIntersectingLine(DPoint dPoint, DLine dLine)
        {
            return dLine.IsSegmentNear(dPoint.Vec2, dPoint.Precision.PointsIdenticalTol);
        }

        public static bool IsPointIntersectingPolyline(DPoint dPoint, DPolyline dPolyline)
        {
            return dPolyline.IsSegmentNear(dPoint.Vec2, dPoint.Precision.PointsIdenticalTol);
        }

        public static bool IsPointIntersectingRing(DPoint dPoint, DRing dRing)
        {
            return dRing.IsSegmentNear(dPoint.Vec2, dPoint.Precision.PointsIdenticalTol);
        }

        /// <summary>
        /// A point on the border or inside the polygon counts; the point's own precision is not
        /// passed here.
        /// </summary>
        public static bool IsPointIntersectingSinglePolygon(DPoint dPoint, DSinglePolygon dSinglePolygon)
        {
            return dSinglePolygon.IsInside(dPoint.Vec2, includeBorders: true);
        }

        public static bool IsPointIntersectingMultiPolygon(DPoint dPoint, DMultiPolygon dMultiPolygon)
        {
            return dMultiPolygon.IsInside(dPoint.Vec2, includeBorders: true);
        }

        /// <summary>
        /// The envelope is treated as its extent, with the point's precision as tolerance.
        /// </summary>
        public static bool IsPointIntersectingEnvelope(DPoint dPoint, DEnvelope dEnvelope)
        {
            return dEnvelope.Extent.isPointInsideWithTolerance(dPoint.Vec2, dPoint.Precision);
        }

        /// <summary>
        /// Extent-only test through the shared helper.
        /// </summary>
        public static bool IsPointIntersectingMultiPatch(DPoint dPoint, DMultiPatch dMultiPatch)
        {
            return IsPointIntersectingMultiPatchHelper(dPoint.Precision, dPoint.Vec2, dMultiPatch);
        }

        /// <summary>
        /// Unlike the other collection tests, this pre-check puts the point itself in the
        /// collection's extent rather than comparing two extents.
        /// </summary>
        public static bool IsPointIntersectingGeometryCollection(DPoint dPoint, DGeometryCollection dGeometryCollection)
        {
            // A point outside the collection's extent cannot meet any member, so members are only
            // visited once the point is inside it.
            if (!dGeometryCollection.Extent.isPointInsideWithTolerance(dPoint.Vec2, dPoint.Precision))
            {
                return false;
            }
            else
            {
                foreach (var dGeometry in dGeometryCollection.Geometries)
                {
                    if (IsPointIntersectingGeometry(dPoint, dGeometry))
                        return true;
                }
                return false;
            }
        }

        #endregion Point


        #region Helper Functions

        /// <summary>
        /// Takes a raw vector and a precision so that both a point and each point of a multipoint
        /// can share it. The extent test comes first, then identity against each point.
        /// </summary>
        public static bool IsPointIntersectingMultiPointHelper(CoordinatePrecision precision, DVector2 dPoint, DMultiPoint dMultiPoint)
        {
            // Rejects points outside the multipoint's extent before the per-point loop, which can
            // only succeed for a point inside it.
            if (!dMultiPoint.Extent.isPointInsideWithTolerance(dPoint, precision)) { return false; };
            foreach (var point in dMultiPoint.Points)
            {
                // The first identical point ends the loop; duplicates in the multipoint make no
                // difference to the result.
                if (precision.PointsIdentical(dPoint, point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True exactly when the point lies inside the multipatch's extent within tolerance; no
        /// multipatch face is examined.
        /// </summary>
        public static bool IsPointIntersectingMultiPatchHelper(CoordinatePrecision precision, DVector2 dPoint, DMultiPatch dMultiPatch)
        {
            if (!dMultiPatch.Extent.isPointInsideWithTolerance(dPoint, precision)) { return false; };
            return true;
        }

        /// <summary>
        /// Containment test for a path already known not to cross the polygon's outer ring, so one
        /// point stands for all of it. Requires at least one point in the path. Example: for a 10
        /// by 10 square with a hole from 4 to 6, a start at (20,20) gives false, (1,1) gives true,
        /// and (5,5) gives whatever the crossing test with the hole gives.
        /// </summary>
        private static bool IsPathIntersectingSinglePolygonHelper(DPath path, DSinglePolygon polygon)
        {
            // Only the first vertex is used; the result relies on the caller having already ruled
            // out crossings with the outer ring.
            DVector2 dPoint = path.Points[0];
            //If it's not in the exring, it can't intersect with the inring.
            if (!polygon.ExRing.IsInsideSimple(dPoint))
            {
                return false;
            }

            // Holes are checked in order and the first hole containing the point decides the
            // result; later holes are not examined.
            foreach (var inRing in polygon.InRings)
            {
                //If it is in the inring, we test if the line intersects it.
                if (inRing.IsInside(dPoint, true))
                {
                    // A path starting in a hole meets the polygon only if it crosses that hole's
                    // boundary; otherwise it lies wholly in the hole.
                    return SplitInfo.HasIntersections(path, inRing);
                }
            }
            // The point lies in the outer ring and in no hole, so the path touches the polygon's
            // solid part.
            return true;
        }

        #endregion Helper Functions

    }
}
