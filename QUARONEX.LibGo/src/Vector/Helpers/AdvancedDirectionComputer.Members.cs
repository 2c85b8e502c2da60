namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class AdvancedDirectionComputer
    {
        /// <summary>
        /// The direction from the point where the path, followed backwards from <paramref name="position"/>, leaves the
        /// test circle around it to the point where it leaves it forwards (the path's end where it does not leave it),
        /// so that a symbol of the circle's diameter follows the path's course rather than one short segment.
        /// </summary>
        public DVector2 ComputeDirection(DPath path, int seg, DVector2 position)
        {
            for (int i = 0; i < tempPath.Length; i++)
                tempPath[i] = TestPath[i] + position;
            var points = path.Points;
            DVector2 forward = leaveCircle(path, position, seg + 1, 1);
            DVector2 backward = leaveCircle(path, position, seg, -1);
            DVector2 dir = forward - backward;
            if (dir.LengthSq() == 0)
                dir = points[seg + 1] - points[seg];
            return DVector2.Normalize(dir);
        }

        /// <summary>
        /// Walks the path from position over the vertices next, next + step ... and gives where it first crosses tempPath.
        /// </summary>
        private DVector2 leaveCircle(DPath path, DVector2 position, int next, int step)
        {
            var points = path.Points;
            DVector2 from = position;
            for (int i = next; i >= 0 && i < points.Length; i += step)
            {
                DVector2 to = points[i];
                bool found = false;
                DVector2 nearest = to;
                for (int k = 0; k + 1 < tempPath.Length; k++)
                {
                    if (GeometryHelpers.LineSegmentIntersect(from, to, tempPath[k], tempPath[k + 1], path.Precision, out var isec) &&
                        (!found || (isec - from).LengthSq() < (nearest - from).LengthSq()))
                    {
                        nearest = isec;
                        found = true;
                    }
                }
                if (found)
                    return nearest;
                from = to;
            }
            return from;
        }
    }
}
