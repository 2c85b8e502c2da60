using OSGeo.GDAL;
using OSGeo.OGR;
using OSGeo.OSR;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// Raster and vector files, reprojection and GEOS through the project's own GDAL bindings and GDALSpatRef, against Debian's libgdal32.
/// </summary>
public class GeoTiffTests
{
    static GeoTiffTests()
    {
        GdalTestSetup.EnsureInitialized();
        Gdal.AllRegister();
    }

    [Fact]
    public unsafe void GeoTiffKeepsPixelsAndSpatialReference()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "small.tif");
            byte[] pixels = [1, 2, 3, 40, 50, 60];
            using var utm32 = new SpatialReference("");
            utm32.ImportFromUserInput("EPSG:32632");

            using (var driver = Gdal.GdalGetDriverByName("GTiff"))
            using (var created = driver.Create(path, 3, 2, 1, GDALDataType.GDT_Byte, null))
            {
                created.SetSpatialRef(utm32);
                created.SetGeoTransform([500000, 10, 0, 5000000, 0, -10]);
                fixed (byte* p = pixels)
                    created.GetRasterBand(1).WriteRaster(0, 0, 3, 2, (IntPtr)p, 3, 2, GDALDataType.GDT_Byte, 0, 0);
            }

            using var opened = Gdal.GdalOpenRaster(path, GDALAccess.GA_ReadOnly, null);
            var read = new byte[6];
            fixed (byte* p = read)
                opened.GetRasterBand(1).ReadRaster(0, 0, 3, 2, (IntPtr)p, 3, 2, GDALDataType.GDT_Byte, 0, 0);
            using var readSrs = opened.GetSpatialRef();

            Assert.Equal(pixels, read);
            Assert.Equal(GDALDataType.GDT_Byte, opened.GetRasterBand(1).DataType);
            Assert.Equal(1, readSrs.IsSame(utm32));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void MissingFileThrowsWithGdalMessage()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tif");

        var ex = Assert.ThrowsAny<Exception>(() => Gdal.GdalOpenRaster(path, GDALAccess.GA_ReadOnly, null));

        Assert.Contains("No such file or directory", ex.Message);
    }
    [Fact]
    public void PointReprojectsBetweenEpsgCodes()
    {
        var wgs84 = GDALSpatRef.CreateFromEpsg(4326);
        var utm32 = GDALSpatRef.CreateFromEpsg(32632);
        using var transform = GDALSpatRef.GetReprojectionTransform(wgs84, utm32);

        var utm = transform.Transform(new DVector2(9, 0));

        Assert.Equal(500000, utm.X, 3);
        Assert.Equal(0, utm.Y, 3);
    }

    [Fact]
    public unsafe void ShapefileKeepsFeaturesAndSpatialReference()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "points.shp");
            var utm32 = GDALSpatRef.CreateFromEpsg(32632);
            using (var driver = Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("points", utm32.OsrSpatialReference, OGRwkbGeometryType.wkbPoint, null);
                using (var field = new FieldDefn("name", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                feature.SetFieldString(0, "well");
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("POINT (500100 5000200)"));
                layer.CreateFeature(feature);
            }

            using var opened = Gdal.GdalOpenVector(path, GDALAccess.GA_ReadOnly, null);
            var readLayer = opened.GetLayerByIndex(0);
            using var read = readLayer.GetNextFeature(ProcessInfo.NoDialog, "test");
            var point = read.GetGeometryRef();
            var readSrs = GDALSpatRef.CreateFromOsr(readLayer.GetSpatialRef());

            Assert.Equal("well", read.GetFieldAsString(0));
            Assert.Equal("POINT (500100 5000200)", point.ExportToWkt());
            Assert.True(GDALSpatRef.IsEqual(utm32, readSrs));
            Assert.Null(readLayer.GetNextFeature(ProcessInfo.NoDialog, "test"));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public unsafe void GeosIntersectionOfOverlappingSquares()
    {
        using var a = ToGeos("POLYGON((0 0,2 0,2 2,0 2,0 0))");
        using var b = ToGeos("POLYGON((1 1,3 1,3 3,1 3,1 1))");

        using var cut = a.Intersection(b);

        Assert.True(a.Intersects(b));
        Assert.True(cut.Within(a) && cut.Within(b));
        Assert.False(cut.Equals(a));
    }

    private static unsafe GeosGeometry ToGeos(string wkt)
    {
        using var ogr = Ogr.GeometryCreateFromWkt(wkt);
        var wkb = new byte[ogr.WkbSize()];
        fixed (byte* p = wkb)
            ogr.ExportToWkb(OGRwkbByteOrder.wkbNDR, p);
        using var reader = GeosWKBReader.Create();
        return reader.Read(wkb);
    }
}
