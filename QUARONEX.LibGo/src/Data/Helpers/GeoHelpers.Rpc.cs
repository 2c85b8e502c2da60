using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Helpers
{
	public static partial class GeoHelpers
	{
		/// <summary>
		/// Footprint of an RPC raster in WGS84 lon/lat: the corners of its pixel extent projected
		/// through its RPC at the offset height.
		/// </summary>
		public static DMultiPolygon GetRpcExtent(this RasterInformation rasterInfo)
		{
			using var transform = new RpcTransform(rasterInfo, rasterInfo.RpcParameters);
			var corners = transform.GetCorners();
			return new DMultiPolygon([corners[0], corners[1], corners[2], corners[3], corners[0]], SpatRefHelpers.GcsWgs84);
		}
	}
}
