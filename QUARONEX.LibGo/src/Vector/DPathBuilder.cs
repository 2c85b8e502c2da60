/*
 * Point collection read as an ordered path. It adds a cached length that is cleared on any XY
 * change, and it returns the segment between consecutive points.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public abstract class DPathBuilder : DPointCollectionBuilder
	{
		public Cached<double> CachedLength { get; private set; }

		protected override void xyChanged()
		{
			base.xyChanged();

			CachedLength = null;
		}

		protected DPathBuilder(ISpatRef spatRef, bool zAware, int startCapacity) : base(spatRef, zAware, startCapacity)
		{
		}

		protected DPathBuilder(DPath path) : base(path)
		{
			CachedLength = path.CachedLength;
		}

		protected DPathBuilder(DPointCollectionBuilder builder) : base(builder)
		{
		}

		public PathSegment GetSegment(int segId)
		{
			// Segment n joins points n and n+1, so valid ids run from 0 to PointCount - 2. Four
			// points give segments 0, 1 and 2.
			var startPnt = GetPosition(segId);
			var endPnt = GetPosition(segId + 1);
			return new PathSegment(in startPnt, in endPnt);
		}
	}
}
