using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Feature
{
    public partial class BaseWorkLayerEditConstraint
    {
        /// <summary>
        /// Joins the two line ends meeting at each of the points (see ConnectFeaturesAtPoint), so that after an edit
        /// lines only end where they meet others or nothing.
        /// </summary>
        private void ConnectFeaturesAtPoints(CoordinatePrecision precision, List<DVector2> points, ref OrderedUniqueLinkedList<FeatureRow> changedFeatures)
        {
            List<FeaturePointEntry> sortedEntries = GetSortedPointEntries();
            foreach (DVector2 pnt in points)
            {
                ConnectFeaturesAtPoint(precision, ref sortedEntries, pnt, ref changedFeatures);
            }
            // The sorted list was kept in step; the loose-end and index caches were not.
            invalidatePointEntries();
        }

        /// <summary>
        /// Adds the line to the work layer split where it meets the existing lines, and splits those lines there too,
        /// so that lines only meet at their ends. The line's ends become connect candidates.
        /// </summary>
        private void AddAndSplitWorklayerLine(DLine line, DPolyline oldPolyline, ref FeatureRow changedFeature, ref OrderedUniqueLinkedList<FeatureRow> changedFeatures, ref List<DVector2> possibleConnects)
        {
            CoordinatePrecision precision = featureClass.CoordinatePrecision;
            var newPolyline = new DPolyline(line);
            List<FeatureRow> candidates;
            if (lineSpatialIndex != null)
            {
                var relevant = new UniqueList<FeatureRow>();
                lineSpatialIndex.GetRelevant(line, spatialIndexOptions.LineLengthThreshold, relevant, ref booleanSpatialIndex);
                candidates = relevant.ToList();
            }
            else
            {
                candidates = featureClass.ValidFeatures.Where(f => f.Geometry != null && Extent.Intersects(f.Geometry.Extent, line.Extent)).ToList();
            }

            var splitPoints = new List<DVector2>();
            foreach (FeatureRow other in candidates)
            {
                if (ReferenceEquals(other, changedFeature) || other.Geometry is not DPolyline otherLine)
                    continue;
                List<DVector2> intersections = SplitInfo.GetIntersections(newPolyline, otherLine);
                if (intersections.Count == 0)
                    continue;
                splitPoints.AddRange(intersections);
                List<DPolyline> otherParts = otherLine.SplitLine(intersections);
                if (otherParts.Count > 1)
                {
                    FeatureRow otherFeature = other;
                    addFeatures(precision, new DPolyline(otherParts.SelectMany(p => p.Lines).ToList(), otherLine.SpatRef), otherLine, ref otherFeature, ref changedFeatures);
                }
            }

            DPolyline parts = splitPoints.Count == 0
                ? newPolyline
                : new DPolyline(newPolyline.SplitLine(splitPoints).SelectMany(p => p.Lines).ToList(), line.SpatRef);
            addFeatures(precision, parts, oldPolyline, ref changedFeature, ref changedFeatures);

            possibleConnects.Add(line.StartPoint);
            possibleConnects.Add(line.EndPoint);
        }
    }
}
