using System.Collections.Immutable;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
    public sealed partial class DRing
    {
        public DRing(ImmutableArray<DVector2> points, ISpatRef spatRef) : base(points, spatRef)
        {
        }

        public DRing(ImmutableArray<DVector2> points, ImmutableArray<double> heights, ISpatRef spatRef) : base(points, heights, spatRef)
        {
        }

        /// <summary>
        /// Heights from the Z of the points only when zAware (as the DLine constructor of this form).
        /// </summary>
        public DRing(ICollection<DVector3> verts, ISpatRef spatRef, bool zAware) : base(verts, spatRef, zAware)
        {
        }

        /// <summary>
        /// Takes over caches known to hold for the given points (e.g. after a change of spatial reference only).
        /// </summary>
        public DRing(ImmutableArray<DVector2> points, ImmutableArray<double> heights, ISpatRef spatRef,
            Cached<Extent> cachedExtent, Cached<ExtentPartLevels> cachedExtentParts, Cached<MinMax> cachedZMinMax,
            Cached<double> cachedLength, Cached<ValueTuple<DVector2, DVector2>> cachedLabelPoint, Cached<double> cachedArea)
            : base(points, heights, spatRef, cachedExtent, cachedExtentParts, cachedZMinMax, cachedLength)
        {
            CachedLabelPoint = cachedLabelPoint;
            CachedArea = cachedArea;
        }

        /// <summary>
        /// Same Z awareness and the same points (and heights) in the same order.
        /// </summary>
        public bool IsSameRing(DRing other) => isSamePoints(other);
    }
}
