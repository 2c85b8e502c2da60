/*
 * Turns a multipolygon into one OGR geometry using OGR set operations. Each polygon's exterior
 * ring becomes a polygon, each interior ring is subtracted from it with Difference, and the
 * finished parts are merged with Union.
 */
using QUARONEX.LibGo.Vector;
using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Data.GDAL.Vector
{
	public static class GDALGeometryOperations
	{
		/// <summary>
		/// Creates OGR Geometry from MultiPolygon
		/// </summary>
		[return: NotNullIfNotNull(nameof(myPolygon))]
		public static OSGeo.OGR.Geometry? ConstructOgrMultiPolygon(DMultiPolygon? myPolygon)
		{
			if (myPolygon == null) { return null; }
			// This stays null when Polygons is empty, and then null is returned.
			OSGeo.OGR.Geometry? ogrGeometry = null;
			foreach (DSinglePolygon singlePolygon in myPolygon.Polygons)
			{
				var geoSP = GDALGeometryConverter.GetGDALSinglePolygon(new DSinglePolygon(singlePolygon.ExRing));
				foreach (DRing inRing in singlePolygon.InRings)
				{
					var geoIR = GDALGeometryConverter.GetGDALSinglePolygon(new DSinglePolygon(inRing));
					// Each operand is disposed as soon as its successor exists, so only the
					// running result stays alive.
					var newGeoSP = geoSP.Difference(geoIR);
					geoIR.Dispose();
					geoSP.Dispose();
					geoSP = newGeoSP;
				}
				if (ogrGeometry == null)
				{
					ogrGeometry = geoSP;
				}
				else
				{
					var newGeography = ogrGeometry.Union(geoSP);
					ogrGeometry.Dispose();
					ogrGeometry = newGeography;
				}
			}
			return ogrGeometry;
		}
	}
}
