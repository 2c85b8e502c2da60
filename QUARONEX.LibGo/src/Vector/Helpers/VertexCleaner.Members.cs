namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class VertexCleaner
    {
        /// <summary>
        /// Snaps the vertex to the earliest remembered vertex within the tolerance (true, with that vertex's
        /// index). An exact match or no match gives false; an unmatched vertex is remembered.
        /// </summary>
        public (bool snapped, long index) CheckVertex(DVector2 vertex, out DVector2 adjustedPosition, List<ProblemPosition>? problems)
        {
            // Points within the tolerance differ in X+Y by at most sqrt(2)·tolerance.
            double sum = vertex.X + vertex.Y;
            double range = tolerance * Math.Sqrt(2.0);
            Entry entry = new Entry(count, vertex);
            var idx = list.BinarySearch(entry);

            adjustedPosition = vertex;
            long index = long.MaxValue;
            foreach (Entry near in list.EnumerateUpFrom(idx))
            {
                if (near.Vertex.X + near.Vertex.Y > sum + range)
                    break;
                if (near.Vertex == vertex)
                    return (false, near.Index);
                if (near.Index < index && PointsWithinTolerance(near.Vertex, vertex))
                {
                    index = near.Index;
                    adjustedPosition = near.Vertex;
                }
            }
            foreach (Entry near in list.EnumerateDownFrom(idx))
            {
                if (near.Vertex.X + near.Vertex.Y < sum - range)
                    break;
                if (near.Vertex == vertex)
                    return (false, near.Index);
                if (near.Index < index && PointsWithinTolerance(near.Vertex, vertex))
                {
                    index = near.Index;
                    adjustedPosition = near.Vertex;
                }
            }
            if (index < long.MaxValue)
            {
                problems?.Add(new ProblemPosition(GeometryProblem.UnsnappedVertex, vertex));
                return (true, index);
            }
            list.InsertItem(entry, idx);
            return (false, count++);
        }

        /// <summary>
        /// Valid when the vertex is new (neither a repeat of a remembered vertex nor within the tolerance of one), so it is remembered.
        /// </summary>
        public (bool valid, long index) CheckVertex(DVector2 vertex, out DVector2 adjustedPosition)
        {
            long before = count;
            long index = CheckVertex(vertex, out adjustedPosition, null).index;
            return (count > before, index);
        }
    }
}
