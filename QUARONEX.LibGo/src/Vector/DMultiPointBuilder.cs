/*
 * Mutable point set that reuses the shared point-collection storage and builds a DMultiPoint,
 * passing along its extent and Z caches. With no points it builds null.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DMultiPointBuilder : DPointCollectionBuilder
	{
		public DMultiPointBuilder(ISpatRef spatRef, bool zAware, int startCapacity) : base(spatRef, zAware,
			startCapacity)
		{
		}

		public DMultiPointBuilder(DMultiPoint multiPoint) : base(multiPoint)
		{
		}

		public DMultiPoint BuildMultiPoint()
		{
			if (PointCount == 0) return null;

			// The heights are a default array when the builder is not z-aware.
			return new DMultiPoint(GetTrimmedPositions(), GetTrimmedHeights(), SpatRef, CachedExtent, CachedExtentParts,
				CachedZMinMax);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildMultiPoint();
		}

		#region property override

		public override GeometryType GeoType => GeometryType.MultiPoint;

		#endregion
	}
}
