namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class SimpleVertexCleaner
    {
        /// <summary>
        /// Snaps the vertex to the grid of <see cref="Resolution"/>; true when that moved it.
        /// </summary>
        public bool CheckVertex(DVector2 vertex, out DVector2 adjustedPosition, List<ProblemPosition> problems)
        {
            adjustedPosition = Resolution > 0
                ? new DVector2(Math.Round(vertex.X / Resolution) * Resolution, Math.Round(vertex.Y / Resolution) * Resolution)
                : vertex;
            bool moved = adjustedPosition != vertex;
            if (moved)
                problems?.Add(new ProblemPosition(GeometryProblem.UnsnappedVertex, vertex));
            return moved;
        }
    }
}
