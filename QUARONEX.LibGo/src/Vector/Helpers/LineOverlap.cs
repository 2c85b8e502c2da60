/*
 * Finds the parts of lines or polygon boundaries that overlap another geometry. Each overload
 * wraps the path being cut in a SplitInfo and records its intersections against one or more other
 * paths with SplitInfo.ComputeIntersections. It then splits only that first path and joins the
 * pieces with ConnectLines. Null inputs give null, as does a split with no output. Polygons take
 * part only through their exterior rings.
 */
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// Helper methods that compute the overlap of lines with the different primitives.
    /// </summary>
    public static class LineOverlap {
        /// <summary>
        /// Only pi1 is split, so the result is built from pieces of the first path, cut where the
        /// second path meets it.
        /// </summary>
        private static DPolyline getOverlappingLines(DPath line, DPath line2) {
            if (line == null || line2 == null)
                return null;
            SplitInfo pi1 = new SplitInfo(line);
            SplitInfo pi2 = new SplitInfo(line2);
            SplitInfo.ComputeIntersections(pi1, pi2, false);
            pi1.SplitPath(false, out DPolyline polyline);
            // SplitPath may yield null, which is passed through as null.
            return polyline?.ConnectLines(true);
        }

        /// <summary>
        /// Intersects the passed lines and returns the overlapping segments.
        /// </summary>
        public static DPolyline GetOverlappingLines(DLine line, DLine line2) {
            return getOverlappingLines(line, line2);
        }

        /// <summary>
        /// Intersects the passed line and line string and returns the overlapping segments.
        /// </summary>
        public static DPolyline GetOverlappingLines(DLine line, DPolyline polyline) {
            if (line == null || polyline == null)
                return null;
            // One SplitInfo collects the intersections with every line of the polyline before a
            // single split, so the line is cut against all of them together rather than once per
            // line.
            SplitInfo pi1 = new SplitInfo(line);
            foreach (DLine currLine in polyline.Lines) {
                SplitInfo pi2 = new SplitInfo(currLine);
                SplitInfo.ComputeIntersections(pi1, pi2, false);
            }
            pi1.SplitPath(false, out DPolyline resultPolyline);
            return resultPolyline?.ConnectLines(true);
        }

        /// <summary>
        /// Intersects the passed line and polygon and returns the overlapping segments.
        /// </summary>
        public static DPolyline GetOverlappingLines(DLine line, DSinglePolygon polygon) {
            // A null line is handled by the shared helper, which returns null; only the polygon's
            // exterior ring is compared.
            if (polygon == null)
                return null;
            return getOverlappingLines(line, polygon.ExRing);
        }

        /// <summary>
        /// Intersects the passed line and multipolygon and returns the overlapping segments.
        /// </summary>
        public static DPolyline GetOverlappingLines(DLine line, DMultiPolygon polygon) {
            if (line == null || polygon == null)
                return null;
            SplitInfo pi1 = new SplitInfo(line);
            // Holes of the polygons are ignored; each exterior ring adds its intersections to the
            // same SplitInfo.
            foreach (DSinglePolygon currPolygon in polygon.Polygons) {
                SplitInfo pi2 = new SplitInfo(currPolygon.ExRing);
                SplitInfo.ComputeIntersections(pi1, pi2, false);
            }
            pi1.SplitPath(false, out DPolyline resultPolyline);
            return resultPolyline?.ConnectLines(true);
        }

        /// <summary>
        /// Intersects the passed multipolygons and returns the overlapping segments.
        /// </summary>
        public static DPolyline GetOverlappingLines(DMultiPolygon polygon1, DMultiPolygon polygon2) {
            if (polygon1 == null || polygon2 == null)
                return null;
            List<DLine> overlap = new List<DLine>();
            // Each polygon of the first multipolygon is split against the rings of all polygons of
            // the second, and the pieces from every polygon are pooled.
            foreach (DSinglePolygon currPolygon1 in polygon1.Polygons) {
                SplitInfo pi1 = new SplitInfo(currPolygon1.ExRing);
                foreach (DSinglePolygon currPolygon2 in polygon2.Polygons) {
                    SplitInfo pi2 = new SplitInfo(currPolygon2.ExRing);
                    SplitInfo.ComputeIntersections(pi1, pi2, false);
                }
                pi1.SplitPath(false, out DPolyline tmpOverlap);
                if (tmpOverlap != null)
                    overlap.AddRange(tmpOverlap.Lines);
            }
            // The pooled pieces take polygon1's spatial reference and are joined again across
            // polygons; no pieces at all gives null.
            if (overlap.Count > 0)
                return (new DPolyline(overlap, polygon1.SpatRef)).ConnectLines(true);
            return null;
        }

        /// <summary>
        /// Intersects the passed polylines and returns the overlapping segments.
        /// </summary>
        public static DPolyline GetOverlappingLines(DPolyline polylineA, DPolyline polylineB) {
            if (polylineA == null || polylineB == null)
                return null;
            // A first polyline with a single line goes through the line overload, which skips the
            // pooling step.
            if (polylineA.Lines.Length == 1)
                return LineOverlap.GetOverlappingLines(polylineA.Lines[0], polylineB);
            List<DLine> overlap = new List<DLine>();
            // Pools pieces in the same way as the multipolygon overload: the first polyline's
            // lines are cut, and its spatial reference is used for the result.
            foreach (DLine line1 in polylineA.Lines) {
                SplitInfo pi1 = new SplitInfo(line1);
                foreach (DLine line2 in polylineB.Lines) {
                    SplitInfo pi2 = new SplitInfo(line2);
                    SplitInfo.ComputeIntersections(pi1, pi2, false);
                }
                pi1.SplitPath(false, out DPolyline tmpOverlap);
                if (tmpOverlap != null)
                    overlap.AddRange(tmpOverlap.Lines);
            }
            if (overlap.Count > 0)
                return (new DPolyline(overlap, polylineA.SpatRef)).ConnectLines(true);
            return null;
        }
    }
}
