using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Helpers
{
	public static partial class GeoHelpers
	{
		/// <summary>
		/// Reprojects a geometry to another spatial reference, keeping its type; null stays null.
		/// </summary>
		public static T To<T>(this T geometry, ISpatRef spatRef) where T : DGeometry
		{
			if (geometry == null)
				return null;
			return (T)geometry.Reproject(spatRef);
		}
	}
}
