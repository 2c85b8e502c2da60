/*
 * Base for mutable geometry builders: it stores the spatial reference and the Z flag. Each setter
 * calls a hook so subclasses can react, for example composites that push the new value down to
 * their children.
 */
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Vector
{
	public abstract class DGeometryBuilder
	{
		private ISpatRef spatRef;
		private bool     isZAware;

		public abstract GeometryType GeoType { get; }

		protected DGeometryBuilder(ISpatRef spatRef, bool zAware)
		{
			this.spatRef = spatRef;
			isZAware     = zAware;
		}

		public ISpatRef SpatRef
		{
			get => spatRef;
			// The hook runs on every assignment, even when the value is unchanged.
			set
			{
				spatRef = value;
				spatRefChanged();
			}
		}

		protected abstract void spatRefChanged();

		public bool IsZAware
		{
			get => isZAware;
			set
			{
				isZAware = value;
				zAwareChanged();
			}
		}

		protected abstract void zAwareChanged();

		public abstract DGeometry BuildGeometry();

		public abstract void Transform(ICoordTransform transform);
	}
}
