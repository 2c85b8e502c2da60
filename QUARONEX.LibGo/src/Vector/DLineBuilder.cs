/*
 * Mutable single line that adds a cached label point to the path builder's caches and passes all
 * of them into the built DLine.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DLineBuilder : DPathBuilder
	{
		public Cached<DVector2> CachedLabelPoint { get; private set; }

		public DLineBuilder(ISpatRef spatRef, bool zAware, int startCapacity) : base(spatRef, zAware, startCapacity)
		{
		}

		public DLineBuilder(DLine line) : base(line)
		{
			CachedLabelPoint = line.CachedLabelPoint;
		}

		/// <summary>
		/// Converting from another point builder copies its points and extent caches but leaves the
		/// label point and the length empty.
		/// </summary>
		public DLineBuilder(DPointCollectionBuilder builder) : base(builder)
		{
		}

		public DLine BuildLine()
		{
			// A line with no points builds to null.
			if (PointCount == 0) return null;

			return new DLine(GetTrimmedPositions(), GetTrimmedHeights(), SpatRef, CachedExtent, CachedExtentParts,
				CachedZMinMax, CachedLength, CachedLabelPoint);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildLine();
		}

		protected override void xyChanged()
		{
			base.xyChanged();

			CachedLabelPoint = null;
		}

		#region property overrides

		public override GeometryType GeoType => GeometryType.Path;

		#endregion
	}
}
