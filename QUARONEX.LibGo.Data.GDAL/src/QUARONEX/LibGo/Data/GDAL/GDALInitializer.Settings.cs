using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.GDAL;

// Settings of GDALInitializer that the OSGeo bindings (Ogr.cs), GDALSpatRef, the geometry converters and OgrDataSource read; kept apart from GDALInitializer.cs, which
// registers the raster and feature providers, so the bindings build while those wait on 003.
public static partial class GDALInitializer
{
    public static int MaxConsecutiveErrors = 10;
    public static bool LibGoTryFixTOWGS84 = false;
    public static OrganizePolygonMode OrganizePolygonModeShapeBin = OrganizePolygonMode.Skip;
    public static OrganizePolygonMode OrganizePolygonModeGml = OrganizePolygonMode.Skip;
    public static int VectorMBTilesMaxZoom = 11;
}
