/*
 * Turns one raster property, chosen by RasterInfoFunction, into a metadata search value read from
 * the RasterLevels inherited from the base entry. GetRawValue wraps the result of
 * getSingleRawValue in a one-item sequence. Most cases read FullRasterInfo directly, and the
 * extent cases go through GeoHelpers. The RPC cases use the raster's RPC parameters and the
 * configuration's DEM when these exist. Results differ in type by case: some are formatted
 * strings, others polygons or raw property values.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Silk.NET.Maths;
using System;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	/// <summary>
	/// The XML serializer writes this type under the name RasterInfo, not the class name.
	/// </summary>
	[XmlType(TypeName = "RasterInfo")]
	[Serializable]
	public class RasterInfoMetadataSearchEntry : MetadataSearchEntry
	{
		/// <summary>
		/// Picks the branch taken in getSingleRawValue and, as a public read-write property, goes
		/// through XML serialization with the entry.
		/// </summary>
		public RasterInfoFunction RasterInfoFunction { get; set; }

		/// <summary>
		/// Left out of XML serialization, so it is not restored when an entry is deserialized.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public SharedUsage<ManagedRasterLevels> DemLevels { get; set; }

		protected override IEnumerable<object> GetRawValue()
		{
			// Always yields exactly one value, even for an unknown function, where it is an empty
			// string.
			yield return getSingleRawValue();
		}

		private object getSingleRawValue()
		{
			switch (RasterInfoFunction)
			{

				case RasterInfoFunction.EPSG:
					return this.RasterLevels.FullRasterInfo.SpatRef.GetEPSG();
				case RasterInfoFunction.Projection:
					return this.RasterLevels.FullRasterInfo.SpatRef.GetSpatRefWkt();
				case RasterInfoFunction.ProjectionName:
					return this.RasterLevels.FullRasterInfo.SpatRef.Name;
				case RasterInfoFunction.PixelType:
					return QUARONEX.LibGo.Raster.RasterPixelTypeExtensions.ToInvariantString(this.RasterLevels.FullRasterInfo.PixelType);
				
				// The spatial reference goes to the WKT converter with the polygon, whereas
				// SimpleExtent returns the polygon itself.
				case RasterInfoFunction.ExtentWKT:
					return GeometryConverter.WktConverter.ToSource(this.RasterLevels.FullRasterInfo.GetExtentPolygon(), this.RasterLevels.FullRasterInfo.SpatRef);
				case RasterInfoFunction.SimpleExtent:
					return this.RasterLevels.FullRasterInfo.GetExtentPolygon();

				case RasterInfoFunction.DataExtent:
					return GeoHelpers.GetDataExtent(this.RasterLevels);
				// Calls the same helper as DataExtent, with true selecting its exact variant.
				case RasterInfoFunction.ExactDataExtent:
					return GeoHelpers.GetDataExtent(this.RasterLevels, true);

				case RasterInfoFunction.RpcDataExtent:
					// Rasters without RPC parameters fall back to the plain data extent, so the
					// RPC functions still return an extent for them.
					if (this.RasterLevels.FullRasterInfo.RpcParameters == null)
						return GeoHelpers.GetDataExtent(this.RasterLevels);
					// The DEM is opened from the configuration only on this path, i.e. only when
					// RPC parameters exist.
					return GeoHelpers.GetRpcDataExtent(this.RasterLevels, demLevels: this.Configuration.DemLevels?.OfferShare(), demIsGeoidal: this.Configuration.DemIsGeoidal);
				// Keeps the exact flag on both the fallback and the RPC path, so the result stays
				// exact either way.
				case RasterInfoFunction.ExactRpcDataExtent:
					if (this.RasterLevels.FullRasterInfo.RpcParameters == null)
						return GeoHelpers.GetDataExtent(this.RasterLevels, true);
					return GeoHelpers.GetRpcDataExtent(this.RasterLevels, true, this.Configuration.DemLevels?.OfferShare(), this.Configuration.DemIsGeoidal);
				// Needs only the full raster info and no DEM, and without RPC parameters falls
				// back to the same polygon as SimpleExtent.
				case RasterInfoFunction.RpcExtent:
					if (this.RasterLevels.FullRasterInfo.RpcParameters == null)
						return this.RasterLevels.FullRasterInfo.GetExtentPolygon();
					return GeoHelpers.GetRpcExtent(this.RasterLevels.FullRasterInfo);

				// Height, Width and BandCount come back as raw values, unlike CellSize, which is
				// returned as a string.
				case RasterInfoFunction.Height:
					return this.RasterLevels.FullRasterInfo.Height;
				case RasterInfoFunction.Width:
					return this.RasterLevels.FullRasterInfo.Width;
				case RasterInfoFunction.BandCount:
					return this.RasterLevels.FullRasterInfo.BandCount;
				case RasterInfoFunction.CellSize:
					// Invariant culture keeps the decimal point independent of the machine's
					// locale.
					return this.RasterLevels.FullRasterInfo.MinCellSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
				default:
					return string.Empty;
			}
		}
	}
}
