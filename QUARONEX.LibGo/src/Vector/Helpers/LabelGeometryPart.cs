/*
 * Reduces a set of label geometry parts to the one most worth labelling, and trims a part's
 * geometry against label areas. DetermineMostSignificantPart prefers the largest polygon, then the
 * longest line, then the first non-null geometry. ClipWith and Subtract replace Geometry with the
 * clipped or differenced result, reduced to components of the part's Type, and report whether
 * anything is left. Once a part's Geometry is null it stays null, and both methods then return
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Vector.Helpers {
    /// <summary>
    /// A class holding the geometry of a label.
    /// </summary>
    public class LabelGeometryPart {
        /// <summary>
        /// Sorts the passed list of parts by size and keeps only the
        /// biggest polygon or line.
        /// </summary>
        public static void DetermineMostSignificantPart(List<LabelGeometryPart> parts) {
            // An empty list, or one with at most one non-null geometry, is left unchanged, null
            // parts included.
            if (parts.Count == 1)
                return;
            if (!parts.Where(p => p.Geometry != null).Skip(1).Any())
                return;
            DSinglePolygon biggestPolygon = null;
            // Members of a multipolygon compete individually, so the winner is always a single
            // polygon. When two areas are equal, the first one met wins because the comparison is
            // strict.
            foreach (LabelGeometryPart part in parts.Where(p => p.Geometry != null && p.Type == GeometryType.Polygon)) {
                if (part.Geometry is DSinglePolygon) {
                    DSinglePolygon polygon = (DSinglePolygon)part.Geometry;
                    if (biggestPolygon == null || polygon.Area > biggestPolygon.Area)
                        biggestPolygon = polygon;
                } else if (part.Geometry is DMultiPolygon) {
                    foreach (DSinglePolygon polygon in ((DMultiPolygon)part.Geometry).Polygons) {
                        if (biggestPolygon == null || polygon.Area > biggestPolygon.Area)
                            biggestPolygon = polygon;
                    }
                }
            }
            // The list is replaced by a new part marked OnlyOneLabel, whatever flag the winning
            // part had.
            if (biggestPolygon != null) {
                parts.Clear();
                parts.Add(new LabelGeometryPart(biggestPolygon, GeometryType.Polygon, true));
            } else {
                DLine biggestLine = null;
                // Reached only when no polygon was found; lines inside a polyline compete
                // individually by Length, and ties keep the first one met.
                foreach (LabelGeometryPart part in parts.Where(p => p.Geometry != null && p.Type == GeometryType.Polyline)) {
                    if (part.Geometry is DLine) {
                        DLine line = (DLine)part.Geometry;
                        if (biggestLine == null || line.Length > biggestLine.Length)
                            biggestLine = line;
                    } else if (part.Geometry is DPolyline) {
                        foreach (DLine line in ((DPolyline)part.Geometry).Lines) {
                            if (biggestLine == null || line.Length > biggestLine.Length)
                                biggestLine = line;
                        }
                    }
                }
                if (biggestLine != null) {
                    parts.Clear();
                    parts.Add(new LabelGeometryPart(biggestLine, GeometryType.Polyline, true));
                } else {
                    // Neither a polygon nor a line was usable, so the first non-null part is kept
                    // as it is; the check at the top guarantees that one exists.
                    LabelGeometryPart geomPart = parts.First(p => p.Geometry != null);
                    parts.Clear();
                    parts.Add(geomPart);
                }
            }
        }

        /// <summary>
        /// The geometry that needs to be rendered on the screen.
        /// </summary>
        public DGeometry Geometry { get; private set; }

        /// <summary>
        /// Decides which branch of DetermineMostSignificantPart considers this part and which
        /// components survive clipping or subtraction.
        /// </summary>
        public readonly GeometryType Type;

        /// <summary>
        /// Indicates whether the containing part needs to keep only a single
        /// label for this part's geometry.
        /// </summary>
        public readonly bool OnlyOneLabel;

        /// <summary>
        /// Constructs a new instance of the LabelGeometryPart class.
        /// </summary>
        public LabelGeometryPart(DGeometry geometry, GeometryType type, bool onlyOneLabel) {
            this.Geometry = geometry;
            this.Type = type;
            this.OnlyOneLabel = onlyOneLabel;
        }

        /// <summary>
        /// Clips the geometry of this part with the passed envelope.
        /// </summary>
        public bool ClipWith(DEnvelope labelEnvelope, Extent labelExtent, bool alwaysClip) {
            if (Geometry == null)
                return false;
            // A geometry wholly outside the label envelope is dropped and reported as gone.
            if (!Extent.Intersects(Geometry.Extent, labelEnvelope.Extent)) {
                Geometry = null;
                return false;
            }
            bool needsClip = true;
            if (!alwaysClip) {
                // Unless clipping is forced, a single label point inside the label extent is
                // enough to keep the whole geometry.
                foreach (var end in Geometry.EnumerateLabelPoints(OnlyOneLabel, 0)) {
                    if (labelExtent.isPointInside(end.Item1)) {
                        needsClip = false;
                        break;
                    }
                }
            }
            if (needsClip) {
                DGeometry newGeometry = GeometryOperator.ComputeIntersection(Geometry, labelEnvelope, false);
                // If the same reference comes back, the geometry is left untouched and counts as
                // kept. Any other result is reduced to components of Type, which can be null.
                if (!object.ReferenceEquals(newGeometry, Geometry)) {
                    Geometry = DGeometry.GetComponents(Type, newGeometry);
                    return Geometry != null;
                }
            }
            return true;
        }

        /// <summary>
        /// Subtracts the passed polygon from the geometry of this part.
        /// </summary>
        public bool Subtract(DSinglePolygon polygon) {
            if (Geometry == null)
                return false;
            // Follows the same reference rule as ClipWith.
            DGeometry newGeometry = GeometryOperator.ComputeDifference(Geometry, polygon, false);
            if (!object.ReferenceEquals(newGeometry, Geometry)) {
                Geometry = DGeometry.GetComponents(Type, newGeometry);
                return Geometry != null;
            }
            return true;
        }
    }
}
