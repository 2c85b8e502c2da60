namespace OSGeo.GDAL
{
	/// <summary>
	/// Flags of GEOSVoronoiDiagram_r (geos_c.h). PRESERVE_ORDER needs GEOS 3.12 or later.
	/// </summary>
	public enum GEOSVoronoiFlags
	{
		GEOS_VORONOI_ONLY_EDGES = 1,
		GEOS_VORONOI_PRESERVE_ORDER = 2
	}
}
