/*
 * Mutable multipolygon made of single-polygon builders. Setting the spatial reference or the Z
 * flag overwrites it on every polygon, and Transform forwards to each polygon. Building skips
 * polygons that build to null.
 */
using System.Collections.Generic;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DMultiPolygonBuilder : DGeometryBuilder
	{
		public readonly List<DSinglePolygonBuilder> Polygons;

		public DMultiPolygonBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
		{
			Polygons = new List<DSinglePolygonBuilder>(1);
		}

		public DMultiPolygonBuilder(DMultiPolygon polygon) : base(polygon.SpatRef, polygon.IsZAware)
		{
			Polygons = new List<DSinglePolygonBuilder>(polygon.Polygons.Length);
			foreach (var elem in polygon.Polygons) Polygons.Add(new DSinglePolygonBuilder(elem));
		}

		protected override void spatRefChanged()
		{
			foreach (var elem in Polygons) elem.SpatRef = SpatRef;
		}

		protected override void zAwareChanged()
		{
			foreach (var elem in Polygons) elem.IsZAware = IsZAware;
		}

		public DMultiPolygon BuildMultiPolygon()
		{
			// An empty list gives null, while a list whose polygons all build to null gives an
			// empty multipolygon.
			if (Polygons.Count == 0) return null;

			var newPolygons = new IntelligentArrayList<DSinglePolygon>(Polygons.Count);
			foreach (var builder in Polygons)
			{
				var poly = builder.BuildSinglePolygon();
				if (poly != null) newPolygons.Add(poly);
			}

			return DMultiPolygon.Create(newPolygons.MoveOrCopyToImmutable(), SpatRef, IsZAware);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildMultiPolygon();
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			// The SpatRef setter already pushes the target reference to every polygon before each
			// polygon transforms itself.
			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			foreach (var elem in Polygons) elem.Transform(transform);
		}

		public PathSegment GetSegment(SegmentId segId)
		{
			// exteriorId picks the polygon, and the whole segment id is passed on so that polygon
			// can resolve the rest.
			return Polygons[segId.exteriorId].GetSegment(segId);
		}

		#region property override

		public override GeometryType GeoType => GeometryType.Polygon;

		#endregion
	}
}
