#nullable enable
namespace QUARONEX.LibGo.Data.Feature.SpecialColumns {
	/// <summary>
	/// Column roles whose values are derived from a row's geometry or timestamps; each doc line
	/// gives the value type.
	/// </summary>
	public enum SpecialColumn {

		/// string Name
		Name,

		/// double? Point_X, Point_Y, Point_Z
		Point_X, Point_Y, Point_Z,

		/// double? ULX, ULY
		ULX, ULY,

		/// double? URX, URY
		URX, URY,

		/// double? LRX, LRY
		LRX, LRY,

		/// double? LLX, LLY
		LLX, LLY,

		/// double? Polyline_Length
		Polyline_Length,

		/// int? Polyline_PartCount
		Polyline_PartCount,

		/// double? Polygon_Perimeter
		Polygon_Perimeter,

		/// double? Polygon_Area
		Polygon_Area,

		/// int? Polygon_OuterRingCount
		Polygon_OuterRingCount,

		/// int? Polygon_InnerRingCount
		Polygon_InnerRingCount,

		/// int? MultiPoint_PointCount
		MultiPoint_PointCount,
		/// <summary>
		/// Counts the vertices of any geometry type.
		/// </summary>
		Geometry_VertexCount,

		/// byte[]? Geometry_WKB
		Geometry_WKB,
		/// byte[]? Geometry_EWKB
		Geometry_EWKB,
		/// byte[]? Geometry_GPKG
		Geometry_GPKG,
		/// string? Geometry_HEXEWKB)
		Geometry_HEXEWKB,
		/// string? Geometry_WKT
		Geometry_WKT,
		/// string? Geometry_GML
		Geometry_GML,
		/// string? Geometry_TextCoordinateList
		Geometry_TextCoordinateList,
		/// byte[]? Geometry_SHAPE
		Geometry_SHAPE,
		/// string? Geometry_Json
		Geometry_Json,
		/// string? Geometry_JsonStr
		Geometry_JsonStr,
		/// string? Geometry_TextCoordinateListInJsonArray
		Geometry_TextCoordinateListInJsonArray,
		/// string? Geometry_Postgis
		Geometry_Postgis,
		/// string? Geometry_SqlGeometry
		Geometry_SqlGeometry,
		/// string? Geometry_SqlGeography
		Geometry_SqlGeography,

		/// double? Metric_AreaM2, Metric_AreaHa, Metric_AreaKm2
		Metric_AreaM2, Metric_AreaHa, Metric_AreaKm2,
		/// double? Metric_LengthM, Metric_LengthKm
		Metric_LengthM, Metric_LengthKm,

		/// DateTime? DateTime_Create, DateTime_Update
		DateTime_Create,
		DateTime_Update
	}

	/// <summary>
	/// Chooses which default set of special column names applies.
	/// </summary>
	public enum SpecialColumnNamesDefaultsType {
		Undefined,
		Databases,
		GeoDatabases,
		/// <summary>
		/// Scene catalogues: only the columns a search provider names are special, like Undefined.
		/// </summary>
		SceneSearch,
		/// <summary>
		/// No special columns: a table of this type gets no geometry columns added.
		/// </summary>
		None,
		/// <summary>
		/// Esri tables, which name line length and polygon perimeter SHAPE_LENGTH like GeoDatabases.
		/// </summary>
		Esri,
		Simple,
		Shapefile,
		GeoPackage,
		FeatureTable
	}

}
