/*
 * Holds a mutable 2D extent plus a Z range and turns them into an immutable DEnvelope on build.
 * The fields are public and written directly. Transform reprojects only the extent and leaves MinZ
 * and MaxZ as they were.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector
{
	public sealed class DEnvelopeBuilder : DGeometryBuilder
	{
		public Extent Extent;

		public double MinZ, MaxZ;

		public DEnvelopeBuilder(ISpatRef spatRef, bool zAware) : base(spatRef, zAware)
		{
			Extent = Extent.Empty;
			// A z-aware builder starts with an empty extent and an inverted Z range, with MinZ
			// above MaxZ. Without Z, both bounds are zero.
			if (zAware)
			{
				MinZ = double.MaxValue;
				MaxZ = double.MinValue;
			}
			else
			{
				MinZ = 0;
				MaxZ = 0;
			}
		}

		public DEnvelopeBuilder(DEnvelope envelope) : base(envelope.SpatRef, envelope.IsZAware)
		{
			Extent = envelope.Extent;
			MinZ = envelope.ZMin;
			MaxZ = envelope.ZMax;
		}

		protected override void spatRefChanged()
		{
		}

		protected override void zAwareChanged()
		{
		}

		public DEnvelope BuildEnvelope()
		{
			return DEnvelope.Create(Extent, MinZ, MaxZ, SpatRef, IsZAware);
		}

		public override DGeometry BuildGeometry()
		{
			return BuildEnvelope();
		}

		public override void Transform(ICoordTransform transform)
		{
			if (transform == null) return;

			if (transform.SetSpatRef) SpatRef = transform.TargetSpatRef;

			Extent = GeometryHelpers.ProjectExtent(Extent, transform, double.NaN);
		}

		#region property override

		public override GeometryType GeoType => GeometryType.Envelope;

		#endregion
	}
}
