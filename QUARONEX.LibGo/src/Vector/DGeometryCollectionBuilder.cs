/*
 * Builds a mixed geometry collection from a list of child builders. Setting the spatial reference
 * or the Z flag on the collection overwrites it on every child. Transform and
 * BuildGeometryCollection walk the children in list order.
 */
using System.Collections.Generic;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DGeometryCollectionBuilder : DGeometryBuilder
	{
		public readonly List<DGeometryBuilder> Geometries;

		public DGeometryCollectionBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
		{
			Geometries = new List<DGeometryBuilder>();
		}

		public DGeometryCollectionBuilder(DGeometryCollection geometryCollection) : base(geometryCollection.SpatRef,
			geometryCollection.IsZAware)
		{
			Geometries = new List<DGeometryBuilder>(geometryCollection.Geometries.Length);
			foreach (var elem in geometryCollection.Geometries) Geometries.Add(elem.CreateBuilder());
		}

		protected override void spatRefChanged()
		{
			foreach (var elem in Geometries) elem.SpatRef = SpatRef;
		}

		protected override void zAwareChanged()
		{
			foreach (var elem in Geometries) elem.IsZAware = IsZAware;
		}

		public DGeometryCollection BuildGeometryCollection()
		{
			// An empty list gives null. Children that build to null are skipped, so a non-empty
			// list of empty children yields an empty collection rather than null.
			if (Geometries.Count == 0) return null;

			var newGeometries = new IntelligentArrayList<DGeometry>(Geometries.Count);
			foreach (var builder in Geometries)
			{
				var geo = builder.BuildGeometry();
				if (geo != null) newGeometries.Add(geo);
			}

			return DGeometryCollection.Create(newGeometries.MoveOrCopyToImmutable(), SpatRef, IsZAware);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildGeometryCollection();
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			// Assigning SpatRef here already pushes the target reference to every child, before
			// each child transforms its own coordinates.
			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			foreach (var geometry in Geometries) geometry.Transform(transform);
		}

		public override GeometryType GeoType => GeometryType.GeometryCollection;
	}
}
