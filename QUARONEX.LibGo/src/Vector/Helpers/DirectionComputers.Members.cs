namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class SimpleDirectionComputer
    {
        /// <summary>The unit direction of segment <paramref name="seg"/>.</summary>
        public DVector2 ComputeDirection(DPath path, int seg, DVector2 position)
            => DVector2.Normalize(path.Points[seg + 1] - path.Points[seg]);
    }

    public partial class UprightDirectionComputer
    {
        /// <summary>The inner computer's direction, turned round when it points left so that text stays upright.</summary>
        public DVector2 ComputeDirection(DPath path, int seg, DVector2 position)
        {
            DVector2 dir = internalComputer.ComputeDirection(path, seg, position);
            return dir.X < 0 ? -dir : dir;
        }
    }
}
