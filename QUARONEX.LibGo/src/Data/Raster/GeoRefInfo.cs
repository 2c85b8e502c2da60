/*
 * Holds a raster's georeferencing as an affine geotransform in the six-value GDAL order plus an
 * EPSG code. It can be built from ground control points by an approximate fit, from raster
 * information, or read back from a JSON file. GetRasterSkew turns the six values into corner,
 * column step and row step vectors.
 */
using Newtonsoft.Json;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public class GeoRefInfo
{
	public static GeoRefInfo Create(DVector2[] sourceGCPs, DVector2[] targetGCPs, ISpatRef? spatRef)
	{
		var retVal = new GeoRefInfo()
		{
			GeoTransform = SpatRefHelpers.GetApproxGeoTransform(GetRasterGcps(sourceGCPs, targetGCPs, spatRef)),
		};
		// EPSG keeps its default of 0 when no spatial reference is given.
		if (spatRef != null)
			retVal.EPSG = spatRef.GetEPSG();
		return retVal;
	}

	public static GeoRefInfo Create(RasterInformation info)
	{
		var geoTransform = new double[6];
		// A skew gives rotated steps directly; index 2 is the X change per row and index 4 the Y
		// change per column.
		if (info.Skew != null)
		{
			geoTransform[0] = info.Skew.Corner.X;
			geoTransform[1] = info.Skew.ColumnStep.X;
			geoTransform[2] = info.Skew.RowStep.X;
			geoTransform[3] = info.Skew.Corner.Y;
			geoTransform[4] = info.Skew.ColumnStep.Y;
			geoTransform[5] = info.Skew.RowStep.Y;
		}
		else
		{
			geoTransform[0] = info.Origin.X;
			geoTransform[1] = info.CellSize.X;
			geoTransform[2] = 0;
			// Without skew the corner is top-left, so Y starts at the extent's top and the row
			// step is negative; a 10-unit cell gives -10 at index 5.
			geoTransform[3] = info.Extent.Max.Y;
			geoTransform[4] = 0;
			geoTransform[5] = -info.CellSize.Y;
		}

		var retVal = new GeoRefInfo
		{
			GeoTransform = geoTransform
		};
		if (info.SpatRef != null)
			retVal.EPSG = info.SpatRef.GetEPSG();
		return retVal;
	}

	public double[] GeoTransform { get; set; } = null!;
	public int EPSG { get; set; }

	public RasterSkew GetRasterSkew()
	{
		return new RasterSkew(new DVector2(GeoTransform[0], GeoTransform[3]), new DVector2(GeoTransform[1], GeoTransform[4]), new DVector2(GeoTransform[2],GeoTransform[5]));
	}
	public static RasterGCPs GetRasterGcps(DVector2[]? sourceGCPs, DVector2[]? targetGCPs, ISpatRef? spatRef)
	{
		// Returns null when there are no source points, despite the non-nullable return type.
		if (sourceGCPs == null || sourceGCPs.Length == 0)
		{
			return null!;
		}
		var retVal = new RasterGCP[sourceGCPs.Length];
		for (var i = 0; i < retVal.Length; i++) {
			// Point ids are the indices as text ("0", "1", and so on), and targetGCPs must have at
			// least as many entries as sourceGCPs.
			retVal[i] = new RasterGCP(i.ToString() ,sourceGCPs[i], new DVector3(targetGCPs![i]), "");
		}
		return new RasterGCPs(retVal, spatRef);
	}

	public static GeoRefInfo CreateFromFile(string file)
	{
		return JsonConvert.DeserializeObject<GeoRefInfo>(System.IO.File.ReadAllText(file))!;
	}
}
