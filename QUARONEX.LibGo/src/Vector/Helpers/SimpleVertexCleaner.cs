/*
 * Stores a read-only resolution for a vertex filter whose Reset has nothing to clear.
 */
namespace QUARONEX.LibGo.Vector.Helpers
{
    public partial class SimpleVertexCleaner : IVertexFilter
    {
        public readonly double Resolution;

        public SimpleVertexCleaner(double resolution)
        {
            Resolution=resolution;
        }

        public void Reset()
        {
        }
    }
}
