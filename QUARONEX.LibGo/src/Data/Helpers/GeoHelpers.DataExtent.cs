using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Helpers
{
	public static partial class GeoHelpers
	{
		/// <summary>
		/// Outline of the area of the first band that holds data (NoData, or 0 when the raster has
		/// none, is outside), in the raster's reference system: exact on the full raster, else
		/// approximate on a pyramid level (exact too when the raster has no pyramids).
		/// </summary>
		public static DMultiPolygon GetDataExtent(ManagedRasterLevels rasterLevels, bool exact = false)
		{
			var info = rasterLevels.FullRasterInfo;
			if (exact || !rasterLevels.HasPyramids)
				return DataMasks.ComputeOuterDataRings(rasterLevels.GetFullRaster()[0], info.HasNoDataVal ? null : 0, 1.0);
			return RasterAlgorithms.GetApproximateDataExtent(rasterLevels, info.HasNoDataVal ? info.DoubleNoDataValue : 0);
		}

		/// <summary>
		/// The data outline of <see cref="GetDataExtent"/> projected through the raster's RPC (on the
		/// DEM when given) into WGS84 lon/lat.
		/// </summary>
		public static DMultiPolygon GetRpcDataExtent(ManagedRasterLevels rasterLevels, bool exact = false, SharedUsageOffer<ManagedRasterLevels> demLevels = null, bool demIsGeoidal = false)
		{
			var info = rasterLevels.FullRasterInfo;
			var dataExtent = GetDataExtent(rasterLevels, exact);
			using var rpc = new RpcTransform(info, info.RpcParameters, demLevels, true, demIsGeoidal);
			using var toWgs84 = rpc.CreateReverse(true);
			return (DMultiPolygon)dataExtent.CreateTransformed(toWgs84);
		}

		/// <summary>
		/// The point in WGS84 lon/lat; null when it has no reference system or cannot be projected.
		/// </summary>
		public static DPoint ToWGS84(this DPoint point)
		{
			if (point?.SpatRef == null)
				return null;
			if (SpatRefHelpers.IsEqual(point.SpatRef, SpatRefHelpers.GcsWgs84))
				return point;
			if (point.SpatRef.IsEqualOrCannotTransform(SpatRefHelpers.GcsWgs84))
				return null;
			return (DPoint)point.Reproject(SpatRefHelpers.GcsWgs84);
		}
	}
}
