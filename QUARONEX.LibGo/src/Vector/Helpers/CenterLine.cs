using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public static partial class CenterLine
    {
        /// <summary>
        /// We use AV regular lines to compute each AV segment cost
        /// </summary>
        /// <param name="usedline"></param>
        /// <param name="otherline"></param>
        /// <param name="ring"></param>
        /// <param name="maxL"></param>
        /// <returns></returns>
        private static double getMinWidth(DLine usedline, DLine otherline, DRing ring, double maxL)
        {
            // The smallest of the width segment lengths; with no segments the result stays
            // double.MaxValue.
            var segs = getWidthSegments(usedline, otherline, ring, maxL);

            double minWidth = double.MaxValue;

            foreach (var seg in segs)
            {
                if (seg.Length < minWidth)
                {
                    minWidth = seg.Length;
                }
            }

            return minWidth;
        }

    }
}
