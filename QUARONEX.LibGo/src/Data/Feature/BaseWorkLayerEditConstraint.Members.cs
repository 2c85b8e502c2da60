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

        /// <summary>
        /// The shortest way along the work layer's lines from fromPoint to toPoint (each within tolerance of a line), as
        /// one line; null when either point lies on no line or no way joins them. Line ends closer than tolerance are one
        /// node. With zAware the heights come from getHeightFunc where given, else from the lines.
        /// </summary>
        public DLine FindShortestRoute(double tolerance, DVector2 fromPoint, DVector2 toPoint, bool zAware, Func<DVector2, double> getHeightFunc)
        {
            List<DLine> lines = EnumerateLines().ToList();
            if (!findLine(lines, fromPoint, tolerance, out int fromLine, out int fromSeg, out double fromFactor)
                || !findLine(lines, toPoint, tolerance, out int toLine, out int toSeg, out double toFactor))
                return null;

            var pieces = new List<DLine>();
            if (fromLine == toLine)
            {
                pieces.Add(partOf(lines[fromLine], fromSeg, fromFactor, toSeg, toFactor));
            }
            else
            {
                // Nodes: the merged line ends, then the start (S) and the target (T) on their lines.
                var nodes = new List<DVector2>();
                var cells = new Dictionary<(long, long), List<int>>();
                int nodeOf(DVector2 p)
                {
                    long cx = (long)Math.Floor(p.X / tolerance), cy = (long)Math.Floor(p.Y / tolerance);
                    for (long x = cx - 1; x <= cx + 1; x++)
                        for (long y = cy - 1; y <= cy + 1; y++)
                            if (cells.TryGetValue((x, y), out List<int> ids))
                                foreach (int id in ids)
                                    if ((nodes[id] - p).Length() <= tolerance)
                                        return id;
                    nodes.Add(p);
                    if (!cells.TryGetValue((cx, cy), out List<int> cell))
                        cells[(cx, cy)] = cell = new List<int>();
                    cell.Add(nodes.Count - 1);
                    return nodes.Count - 1;
                }
                var lineStart = new int[lines.Count];
                var lineEnd = new int[lines.Count];
                for (int i = 0; i < lines.Count; i++)
                {
                    lineStart[i] = nodeOf(lines[i].StartPoint);
                    lineEnd[i] = nodeOf(lines[i].EndPoint);
                }
                int s = nodes.Count, t = nodes.Count + 1;
                // Edges: (to node, line piece from the edge's start to its end).
                var edges = new List<(int to, DLine piece)>[nodes.Count + 2];
                for (int i = 0; i < edges.Length; i++)
                    edges[i] = new List<(int, DLine)>();
                for (int i = 0; i < lines.Count; i++)
                {
                    if (i == fromLine || i == toLine)
                        continue;
                    edges[lineStart[i]].Add((lineEnd[i], lines[i]));
                    edges[lineEnd[i]].Add((lineStart[i], lines[i].CreateReversedLine()));
                }
                DLine from = lines[fromLine], to = lines[toLine];
                int lastSeg(DLine l) => l.PointCount - 2;
                edges[s].Add((lineStart[fromLine], partOf(from, fromSeg, fromFactor, 0, 0)));
                edges[s].Add((lineEnd[fromLine], partOf(from, fromSeg, fromFactor, lastSeg(from), 1)));
                edges[lineStart[toLine]].Add((t, partOf(to, 0, 0, toSeg, toFactor)));
                edges[lineEnd[toLine]].Add((t, partOf(to, lastSeg(to), 1, toSeg, toFactor)));

                var dist = new double[edges.Length];
                var previous = new (int node, DLine piece)[edges.Length];
                Array.Fill(dist, double.PositiveInfinity);
                dist[s] = 0;
                var queue = new PriorityQueue<int, double>();
                queue.Enqueue(s, 0);
                while (queue.TryDequeue(out int n, out double d))
                {
                    if (n == t)
                        break;
                    if (d > dist[n])
                        continue;
                    foreach ((int next, DLine piece) in edges[n])
                    {
                        double nd = d + (piece?.Length ?? 0);
                        if (nd < dist[next])
                        {
                            dist[next] = nd;
                            previous[next] = (n, piece);
                            queue.Enqueue(next, nd);
                        }
                    }
                }
                if (double.IsPositiveInfinity(dist[t]))
                    return null;
                for (int n = t; n != s; n = previous[n].node)
                    pieces.Insert(0, previous[n].piece);
            }

            var points = new List<DVector3>();
            foreach (DLine piece in pieces)
            {
                if (piece == null)
                    continue;
                // Each piece starts where the one before ended.
                for (int i = points.Count > 0 ? 1 : 0; i < piece.PointCount; i++)
                    points.Add(piece.getV3(i));
            }
            if (points.Count < 2)
                return null;
            if (zAware && getHeightFunc != null)
                for (int i = 0; i < points.Count; i++)
                    points[i] = new DVector3(points[i].getVec2(), getHeightFunc(points[i].getVec2()));
            return new DLine(points, lines[fromLine].SpatRef, zAware);
        }

        /// <summary>The line nearest to point within tolerance, with the segment and the factor along it.</summary>
        private static bool findLine(List<DLine> lines, DVector2 point, double tolerance, out int lineIndex, out int segment, out double factor)
        {
            lineIndex = -1;
            segment = 0;
            factor = 0;
            double best = double.MaxValue;
            for (int i = 0; i < lines.Count; i++)
            {
                int? seg = lines[i].getNearestSegment(point, tolerance, out _, out double d, out double f);
                if (seg != null && d < best)
                {
                    best = d;
                    lineIndex = i;
                    segment = seg.Value;
                    factor = f;
                }
            }
            return lineIndex >= 0;
        }

        /// <summary>The part of the line from the first position to the second, in that direction; null when they are the same.</summary>
        private static DLine partOf(DLine line, int fromSeg, double fromFactor, int toSeg, double toFactor)
        {
            bool forward = fromSeg != toSeg ? fromSeg < toSeg : fromFactor < toFactor;
            return forward ? line.TryGetLineFromTo(fromSeg, fromFactor, toSeg, toFactor)
                : line.TryGetLineFromTo(toSeg, toFactor, fromSeg, fromFactor)?.CreateReversedLine();
        }
    }
}
