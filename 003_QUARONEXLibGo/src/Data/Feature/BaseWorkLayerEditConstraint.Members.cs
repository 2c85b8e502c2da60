using System.Collections.Immutable;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Feature
{
    public partial class BaseWorkLayerEditConstraint
    {
        /// <summary>
        /// The shortest way along the work layer's lines from fromPoint to toPoint, both lying on lines (within
        /// tolerance). Lines are walked end to end, as they only meet at their ends. Null when a point is on no line
        /// or no way joins them. With zAware the heights come from getHeightFunc.
        /// </summary>
        public DLine? FindShortestRoute(double tolerance, DVector2 fromPoint, DVector2 toPoint, bool zAware, Func<DVector2, double>? getHeightFunc)
        {
            List<DLine> lines = EnumerateLines().ToList();
            if (!tryLocateOnLines(lines, fromPoint, tolerance, out int fromLine, out double fromPos) ||
                !tryLocateOnLines(lines, toPoint, tolerance, out int toLine, out double toPos))
                return null;

            List<DVector2> route;
            if (fromLine == toLine)
            {
                route = subLine(lines[fromLine].Points, fromPos, toPos);
            }
            else
            {
                // Dijkstra over the line ends; a node is an end rounded to the tolerance.
                (long, long) node(DVector2 p) => ((long)Math.Round(p.X / tolerance), (long)Math.Round(p.Y / tolerance));
                var adjacency = new Dictionary<(long, long), List<int>>();
                for (int i = 0; i < lines.Count; i++)
                {
                    foreach (DVector2 end in new[] { lines[i].StartPoint, lines[i].EndPoint })
                    {
                        if (!adjacency.TryGetValue(node(end), out var list))
                            adjacency[node(end)] = list = new List<int>();
                        list.Add(i);
                    }
                }
                var dist = new Dictionary<(long, long), double>();
                var prev = new Dictionary<(long, long), (int Line, (long, long) From)>();
                var queue = new PriorityQueue<(long, long), double>();
                ImmutableArray<DVector2> first = lines[fromLine].Points;
                double firstEndPos = first.Length - 1;
                foreach (double endPos in new[] { 0d, firstEndPos })
                {
                    var n = node(endPos == 0 ? first[0] : first[^1]);
                    double d = pathLength(subLine(first, fromPos, endPos));
                    if (!dist.TryGetValue(n, out double old) || d < old)
                    {
                        dist[n] = d;
                        queue.Enqueue(n, d);
                    }
                }
                ImmutableArray<DVector2> last = lines[toLine].Points;
                double best = double.MaxValue;
                (long, long)? bestNode = null;
                while (queue.TryDequeue(out var current, out double d))
                {
                    if (d > dist[current] || d >= best)
                        continue;
                    foreach (double endPos in new[] { 0d, last.Length - 1d })
                    {
                        if (node(endPos == 0 ? last[0] : last[^1]) == current)
                        {
                            double total = d + pathLength(subLine(last, endPos, toPos));
                            if (total < best)
                            {
                                best = total;
                                bestNode = current;
                            }
                        }
                    }
                    foreach (int i in adjacency.GetValueOrDefault(current) ?? new List<int>())
                    {
                        var other = node(lines[i].StartPoint) == current ? node(lines[i].EndPoint) : node(lines[i].StartPoint);
                        double next = d + lines[i].Length;
                        if (!dist.TryGetValue(other, out double old) || next < old)
                        {
                            dist[other] = next;
                            prev[other] = (i, current);
                            queue.Enqueue(other, next);
                        }
                    }
                }
                if (bestNode == null)
                    return null;

                // Walk back from the end node to a start node, then lay the lines out forwards.
                var walked = new List<(int Line, (long, long) From)>();
                for (var n = bestNode.Value; prev.TryGetValue(n, out var step); n = step.From)
                    walked.Add(step);
                walked.Reverse();
                var startNode = walked.Count > 0 ? walked[0].From : bestNode.Value;
                route = subLine(first, fromPos, node(first[0]) == startNode ? 0 : firstEndPos);
                foreach (var (line, from) in walked)
                {
                    IEnumerable<DVector2> points = lines[line].Points;
                    route.AddRange(node(lines[line].StartPoint) == from ? points : points.Reverse());
                }
                route.AddRange(subLine(last, node(last[0]) == bestNode.Value ? 0 : last.Length - 1, toPos));
            }

            // Points joined twice at the line ends are dropped.
            var cleaned = new List<DVector2>();
            foreach (DVector2 p in route)
            {
                if (cleaned.Count == 0 || (cleaned[^1] - p).Length() > tolerance)
                    cleaned.Add(p);
            }
            if (cleaned.Count < 2)
                return null;
            ISpatRef spatRef = featureClass.DestSpatRef;
            return zAware
                ? new DLine(cleaned.Select(p => new DVector3(p, getHeightFunc?.Invoke(p) ?? 0d)).ToList(), spatRef, true)
                : new DLine(cleaned.ToImmutableArray(), spatRef);
        }

        /// <summary>
        /// The line a point lies on (within tolerance) and its position there: segment index plus the factor along it.
        /// </summary>
        private static bool tryLocateOnLines(List<DLine> lines, DVector2 point, double tolerance, out int lineIndex, out double position)
        {
            lineIndex = -1;
            position = 0;
            double bestDist = double.MaxValue;
            for (int i = 0; i < lines.Count; i++)
            {
                ImmutableArray<DVector2> points = lines[i].Points;
                for (int s = 0; s < points.Length - 1; s++)
                {
                    double d = GeometryHelpers.GetDistPointSegment(points[s], points[s + 1], point, out _, out double factor);
                    if (d <= tolerance && d < bestDist)
                    {
                        bestDist = d;
                        lineIndex = i;
                        position = s + factor;
                    }
                }
            }
            return lineIndex >= 0;
        }

        /// <summary>
        /// The part of a line between two positions (segment index plus factor), in the order given.
        /// </summary>
        private static List<DVector2> subLine(ImmutableArray<DVector2> points, double fromPos, double toPos)
        {
            DVector2 at(double pos)
            {
                int s = Math.Min((int)Math.Floor(pos), points.Length - 2);
                return points[s] + (points[s + 1] - points[s]) * (pos - s);
            }
            var result = new List<DVector2> { at(fromPos) };
            if (fromPos <= toPos)
            {
                for (int i = (int)Math.Floor(fromPos) + 1; i < toPos; i++)
                    result.Add(points[i]);
            }
            else
            {
                for (int i = (int)Math.Ceiling(fromPos) - 1; i > toPos; i--)
                    result.Add(points[i]);
            }
            result.Add(at(toPos));
            return result;
        }

        private static double pathLength(List<DVector2> points)
        {
            double length = 0;
            for (int i = 1; i < points.Count; i++)
                length += (points[i] - points[i - 1]).Length();
            return length;
        }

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
