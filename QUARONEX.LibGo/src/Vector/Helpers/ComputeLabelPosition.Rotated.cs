using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public static partial class ComputeLabelPosition
    {
        /// <summary>
        /// Label position of the polygon for a horizontal label: the position and cut sizes of
        /// <see cref="GetLabelPosition"/> with an angle of 0.
        /// </summary>
        public static Cached<(DVector2, float, DVector2)> GetRotatedLabelPosition(IComputeAxisAlignedLineCuts obj)
        {
            var (position, cutSizes) = GetLabelPosition(obj);
            return new Cached<(DVector2, float, DVector2)>((position, 0f, cutSizes));
        }
    }
}
