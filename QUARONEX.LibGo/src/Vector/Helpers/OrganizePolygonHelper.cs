/*
 * Rebuilds a multipolygon so that every hole belongs to the ring that directly encloses it. Each
 * ring is first wrapped in a RingEntry that remembers its original exterior. A mode-specific pass
 * then records which rings contain each ring. WasChanged takes the nesting parity to decide
 * exterior versus hole and attaches each hole to its parent. If any ring ends up under a different
 * exterior, new single polygons are built from the exterior entries; otherwise the input is
 * returned as is.
 */
using QUARONEX.LibGo.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public static class OrganizePolygonHelper
    {
        /// <summary>
        /// Orders entries by AbsArea ascending. It is used both to sort the positive rings and to
        /// binary-search them.
        /// </summary>
        public class RingAreaComparer : IComparer<RingEntry>
        {
            public int Compare(RingEntry x, RingEntry y)
            {
                return x.AbsArea.CompareTo(y.AbsArea);
            }
        }

        /// <summary>
        /// OriginalExRing is null for rings that were exteriors and holds the owning exterior for
        /// rings that were holes.
        /// </summary>
        public class RingEntry
        {
            public readonly DRing Ring;
            public readonly DRing OriginalExRing;
            public double AbsArea;

            /// <summary>
            /// Counts the rings that contain this ring. The list is created on the first
            /// AddInsideOfRing call.
            /// </summary>
            private int insideOfRingsCount = 0;
            private List<RingEntry> insideOfRings = null;
            private List<DRing> innerRings = null;

            private static int CompareByInsideOfRingsCount(RingEntry a, RingEntry b)
            {
                // Sorts in descending order, so the container that itself has the most containers,
                // the nearest enclosing one, comes first.
                return b.insideOfRingsCount.CompareTo(a.insideOfRingsCount);
            }

            /// <summary>
            /// Even depth means exterior: depth 0 is top level, 1 is a hole, and 2 is an island
            /// inside a hole.
            /// </summary>
            public bool IsExteriorRing => (insideOfRingsCount & 1) == 0;

            public void AddInsideOfRing(RingEntry outerRing)
            {
                if (insideOfRingsCount == 0)
                {
                    insideOfRings = new List<RingEntry>(1);
                }
                insideOfRingsCount++;
                insideOfRings.Add(outerRing);
            }

            public void AddInnerRing(DRing innerRing)
            {
                if (innerRings == null)
                {
                    innerRings = new List<DRing>(1);
                }
                innerRings.Add(innerRing);
            }

            public RingEntry(DRing ring, DRing originalExRing)
            {
                this.Ring = ring;
                this.OriginalExRing = originalExRing;
            }

            /// <summary>
            /// For a hole, the nearest container becomes its parent, and the hole registers itself
            /// there through AddInnerRing. This side effect means the method must run exactly once
            /// per entry and before GetPolygon. The result is true when the resulting parent
            /// differs from OriginalExRing. A top-level ring compares null with null and counts as
            /// changed only if it was formerly a hole.
            /// </summary>
            public bool WasChanged(out bool isExterior)
            {
                isExterior = IsExteriorRing;
                DRing innerExterior = null;
                if (!isExterior)
                {
                    if (insideOfRingsCount > 1)
                    {
                        insideOfRings.Sort(CompareByInsideOfRingsCount);
                    }
                    var innerExteriorEntry = insideOfRings[0];
                    innerExterior = innerExteriorEntry.Ring;
                    if (!innerExteriorEntry.IsExteriorRing)
                    {
                        // With consistent nesting, the nearest container of an odd-depth ring has
                        // even depth. Anything else means the containment data is contradictory.
                        throw new Exception("Invalid Ring structure.");
                    }
                    innerExteriorEntry.AddInnerRing(this.Ring);
                }
                return innerExterior != OriginalExRing;
            }

            public DSinglePolygon GetPolygon()
            {
                if (innerRings != null)
                {
                    return new DSinglePolygon(Ring, innerRings.ToImmutableArray());
                }
                else
                {
                    return new DSinglePolygon(Ring);
                }
            }
        }

        public static DMultiPolygon OrganizePolygon(DMultiPolygon poly, OrganizePolygonMode mode, List<ProblemPosition> problems = null)
        {
            // Skip mode, null input, or a single polygon without holes is returned unchanged.
            if (mode == OrganizePolygonMode.Skip || poly == null || (poly.Polygons.Length == 1 && poly.Polygons[0].InRings.Length == 0))
            {
                return poly;
            }
            var entries = new List<RingEntry>(poly.Polygons.Length);
            foreach (var pol in poly.Polygons)
            {
                entries.Add(new RingEntry(pol.ExRing, null));
                foreach (var inRing in pol.InRings)
                {
                    entries.Add(new RingEntry(inRing, pol.ExRing));
                }
            }
            double pointsIdenticalTol = poly.Precision.PointsIdenticalTol;
            // Positive area marks an exterior. Each following non-positive ring is assigned to the
            // latest exterior, while non-positive rings before the first exterior keep depth 0 and
            // become exteriors.
            if (mode == OrganizePolygonMode.AssumeCorrectOrientationAndOrder)
            {
                RingEntry parentRing = null;
                foreach (var entry in entries)
                {
                    if (entry.Ring.Area > 0)
                    {
                        parentRing = entry;
                        continue;
                    }
                    if (parentRing != null)
                    {
                        entry.AddInsideOfRing(parentRing);
                    }
                }
            }
            else if (mode == OrganizePolygonMode.AssumeCorrectOrientation)
            {
                // Only non-positive rings are searched for a container. The positive rings are
                // collected and sorted once, on the first hole. Each hole gets at most one
                // container: the smallest larger ring that contains it.
                List<RingEntry> orderedEntries = null;
                RingAreaComparer thisComparer = new RingAreaComparer();
                foreach (var entry in entries)
                {
                    var ring = entry.Ring;
                    if (ring.Area <= 0)
                    {
                        if (orderedEntries == null)
                        {
                            orderedEntries = new List<RingEntry>(entries.Count);
                            foreach (var entry2 in entries)
                            {
                                if (entry2.Ring.Area > 0)
                                {
                                    entry2.AbsArea = entry2.Ring.Area;
                                    orderedEntries.Add(entry2);
                                }
                            }
                            orderedEntries.Sort(thisComparer);
                        }
                        var dummyEntry = new RingEntry(null, null);
                        dummyEntry.AbsArea = -ring.Area;
                        // BinarySearch returns ~index when the value is absent, and +1 then Abs
                        // turns that into index. For areas [2,5,9], a hole of area 4 gives -2+1 →
                        // 1 and starts at 5. A hole of area 5 is found at 1 and starts at 2, so
                        // the equal-area ring is skipped.
                        var startIndex = Math.Abs(orderedEntries.BinarySearch(dummyEntry, thisComparer) + 1);
                        for (int j = startIndex; j < orderedEntries.Count; j++)
                        {
                            var entry2 = orderedEntries[j];
                            if (IsRingInsideOfOther(ring, entry2.Ring, pointsIdenticalTol))
                            {
                                entry.AddInsideOfRing(entry2);
                                break;
                            }
                        }
                    }
                }
            }
            else if (mode == OrganizePolygonMode.AssumeNoSelfIntersection)
            {
                // Only strictly larger rings can contain a ring here. Every container is recorded,
                // so the count equals the nesting depth.
                foreach (var entry in entries)
                {
                    entry.AbsArea = Math.Abs(entry.Ring.Area);
                }
                foreach (var entry in entries)
                {
                    var ring = entry.Ring;
                    var a1 = entry.AbsArea;
                    foreach (var entry2 in entries)
                    {
                        if (entry2.AbsArea <= a1)
                        {
                            continue;
                        }
                        if (IsRingInsideOfOther(ring, entry2.Ring, pointsIdenticalTol))
                        {
                            entry.AddInsideOfRing(entry2);
                        }
                    }
                }
            }
            else
            {
                // Every other ring is tested regardless of area or orientation, which costs n²
                // containment tests.
                foreach (var entry in entries)
                {
                    var ring = entry.Ring;
                    foreach (var entry2 in entries)
                    {
                        if (entry2 == entry)
                        {
                            continue;
                        }
                        if (IsRingInsideOfOther(ring, entry2.Ring, pointsIdenticalTol))
                        {
                            entry.AddInsideOfRing(entry2);
                        }
                    }
                }
            }
            var outCount = 0;
            bool organizeNeeded = false;
            // Parents must be attached through WasChanged for all entries before any GetPolygon
            // call in the next loop.
            foreach (var entry in entries)
            {
                bool outer;
                if (entry.WasChanged(out outer))
                {
                    organizeNeeded = true;
                    problems?.Add(new ProblemPosition(GeometryProblem.RingStructure, entry.Ring.StartPoint));
                }
                if (outer)
                {
                    outCount++;
                }
            }
            if (organizeNeeded)
            {
                // outCount presizes the list to the number of exterior rings.
                var array = new IntelligentArrayList<DSinglePolygon>(outCount);
                foreach (var entry in entries)
                {
                    if (entry.IsExteriorRing)
                    {
                        array.Add(entry.GetPolygon());
                    }
                }
                return new DMultiPolygon(array.MoveOrCopyToImmutable(), poly.SpatRef, poly.IsZAware);
            }
            return poly;
        }

        /// <summary>
        /// The first vertex that is not within pointsIdenticalTol of the other ring's segments
        /// decides the answer with a simple inside test. If every vertex touches the other ring,
        /// the rings are compared through their intersections instead.
        /// </summary>
        public static bool IsRingInsideOfOther(DRing ring, DRing otherRing, double pointsIdenticalTol)
        {
            var points = ring.Points;
            foreach (var pos in points)
            {
                if (!otherRing.IsSegmentNear(pos, pointsIdenticalTol))
                {
                    return otherRing.IsInsideSimple(pos);
                }
            }
            return CheckForInsideIntersections(ring, otherRing);
        }

        /// <summary>
        /// Splits the ring where it crosses otherRing and probes a point on the sub-pieces next to
        /// each kept split point. The first probe that lies inside otherRing returns true.
        /// </summary>
        private static bool CheckForInsideIntersections(DRing ring, DRing otherRing)
        {
            var splitInfo = new SplitInfo(ring);
            var splitInfo2 = new SplitInfo(otherRing);
            SplitInfo.ComputeIntersections(splitInfo, splitInfo2, false);
            int splitCount = splitInfo.SplitCount;
            for (int j = 0; j < splitCount; j++)
            {
                SplitInfo.SecInfo secInfo = splitInfo.getSecInfo(j);
                if (secInfo.discard != 0)
                {
                    continue;
                }
                if (secInfo.s != 0.0)
                {
                    // The probe sits halfway between this split and the previous kept split on the
                    // same segment, or halfway from the segment start. For example, s=0.6 with no
                    // earlier split gives 0.3.
                    double prevFactor = secInfo.s / 2.0;
                    for (int prev = j - 1; prev > 0 && splitInfo.getSecInfo(prev).idx == secInfo.idx; prev--)
                    {
                        if (splitInfo.getSecInfo(prev).discard == 0)
                        {
                            prevFactor = (secInfo.s + splitInfo.getSecInfo(prev).s) / 2.0;
                            break;
                        }
                    }
                    if (otherRing.IsInside(splitInfo.Path.GetPosition(secInfo.idx, prevFactor), false))
                    {
                        return true;
                    }
                }
                if (secInfo.s != 1.0)
                {
                    // The probe sits halfway toward the next kept split on the same segment, or
                    // toward the segment end. For example, s=0.6 with no later split gives 0.8.
                    double nextFactor = 1.0 - (1.0 - secInfo.s) / 2.0;
                    for (int next = j + 1; next < splitCount && splitInfo.getSecInfo(next).idx == secInfo.idx; next++)
                    {
                        if (splitInfo.getSecInfo(next).discard == 0)
                        {
                            nextFactor = (secInfo.s + splitInfo.getSecInfo(next).s) / 2.0;
                            break;
                        }
                    }
                    if (otherRing.IsInside(splitInfo.Path.GetPosition(secInfo.idx, nextFactor), false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
