/*
 * Bundles an extent with an index range given by a first and a last index, as one readonly value.
 */
namespace QUARONEX.LibGo.Vector.Helpers
{
    public readonly struct ExtentPart
    {
        public readonly int firstIndex;
        public readonly int lastIndex;
        public readonly Extent extent;

        public ExtentPart(int firstIndex, int lastIndex, Extent extent)
        {
            this.firstIndex = firstIndex;
            this.lastIndex = lastIndex;
            this.extent = extent;
        }
    }
}
