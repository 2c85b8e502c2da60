/*
 * Defines equality of two sector raster descriptions from their corner lists, or their extents
 * when corners are absent, together with their size, cell size and modes.
 */
using System.Linq;

namespace QUARONEX.LibGo.Processing.Correlator
{
    public partial class CorrelSectorRasterInfo
    {
        /// <summary>
        /// Same sector raster: same corners (or extent when there are none), size, cell size and modes.
        /// </summary>
        public static bool operator == (CorrelSectorRasterInfo left, CorrelSectorRasterInfo right)
        {
            // ReferenceEquals and the is null test avoid calling this operator again on the
            // operands.
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            // If only one side has corners, the two are unequal. If both have corners, the extents
            // are never compared.
            bool sameCorners = left.corners == null || right.corners == null
                ? left.corners == null && right.corners == null && left.extent == right.extent
                : left.corners.SequenceEqual(right.corners);
            return sameCorners && left.width == right.width && left.height == right.height
                && left.untransformedCorrelation == right.untransformedCorrelation
                && left.cellsize == right.cellsize && left.adapt1ACellsize == right.adapt1ACellsize;
        }
    }
}
