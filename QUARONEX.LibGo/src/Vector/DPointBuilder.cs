/*
 * Mutable single point with public X, Y and Z fields, built into a DPoint. The spatial reference
 * and Z flag hooks do nothing here.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DPointBuilder : DGeometryBuilder
	{
		public double X;
		public double Y;
		public double Z;

		public DVector2 Position2D
		{
			get => new DVector2(X, Y);
			// Setting the 2D position leaves Z untouched.
			set
			{
				X = value.X;
				Y = value.Y;
			}
		}

		public DVector3 Position3D
		{
			get => new DVector3(X, Y, Z);
			set
			{
				X = value.X;
				Y = value.Y;
				Z = value.Z;
			}
		}

		public DPointBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
		{
			X = 0;
			Y = 0;
			Z = 0;
		}

		public DPointBuilder(DPoint point) : base(point.SpatRef, point.IsZAware)
		{
			X = point.X;
			Y = point.Y;
			Z = point.Z;
		}

		protected override void spatRefChanged()
		{
		}

		protected override void zAwareChanged()
		{
		}

		public DPoint BuildPoint()
		{
			// Never returns null. Z is passed even when the point is not z-aware.
			return new DPoint(X, Y, Z, SpatRef, IsZAware);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildPoint();
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			// Only X and Y are transformed; Z keeps its value.
			Position2D = transform.Transform(Position2D);
		}

		#region property override

		public override GeometryType GeoType => GeometryType.Point;

		#endregion
	}
}
