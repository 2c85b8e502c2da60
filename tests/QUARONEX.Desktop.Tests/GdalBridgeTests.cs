/*
 * Writes a 3 x 2 Int16 GeoTIFF and a one-point shapefile into a temporary folder with the raw GDAL
 * and OGR bindings, reads both back through the program's own raster and feature loaders, and
 * checks the extent of a buffer around a point. GDAL is initialised first, because the driver
 * lookups that follow need registered drivers. Each written dataset is closed before its loader
 * opens the file. The finally block removes the folder whether or not an assert fails.
 */
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

/// <summary>
/// GDAL and GEOS under Wine through the bridge of stubs/gdal-wine: the start's GDALInitializer.InitializeDefault, a
/// GeoTIFF and a shapefile written here and opened through the registered raster and feature loaders, a GEOS buffer.
/// </summary>
public class GdalBridgeTests
{
    [Fact]
    public unsafe void GeoTiffShapefileAndBufferThroughTheBridge()
    {
        Assert.True(GDALInitializer.InitializeDefault());
        var folder = Directory.CreateTempSubdirectory("bridge");
        try
        {
            var tif = Path.Combine(folder.FullName, "dem.tif");
            // Row-major: row 0 is 1, 2, 3 and row 1 is 40, 50, 60, so pixel (1, 1) holds the 50
            // that the read-back expects.
            short[] pixels = [1, 2, 3, 40, 50, 60];
            using (var driver = Gdal.GdalGetDriverByName("GTiff"))
            using (var created = driver.Create(tif, 3, 2, 1, GDALDataType.GDT_Int16, null))
            {
                created.SetSpatialRef(GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference);
                // Origin (500000, 5000000) in EPSG:32632 metres with 10 m pixels; the negative y
                // step makes rows run south.
                created.SetGeoTransform([500000, 10, 0, 5000000, 0, -10]);
                // fixed pins the array for the native write; pixel and line spacing 0 tell GDAL
                // the buffer is packed, 2 bytes a value and 3 values a row.
                fixed (short* p = pixels)
                    created.GetRasterBand(1).WriteRaster(0, 0, 3, 2, (IntPtr)p, 3, 2, GDALDataType.GDT_Int16, 0, 0);
            }
            // The writing dataset was disposed at the end of the using block above, which closes
            // and flushes the file before this loader opens it.
            using (var raster = RasterCreator.OpenRasterFromFile(tif, false))
            using (var band = raster[0].GetPixels())
            {
                Assert.Equal((3, 2, 32632), (raster.Width, raster.Height, raster.SpatRef.GetEPSG()));
                Assert.Equal(50, band.GetDouble(1, 1));
            }

            var shp = Path.Combine(folder.FullName, "wells.shp");
            using (var driver = Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(shp, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("wells", GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference, OGRwkbGeometryType.wkbPoint, null);
                using (var field = new FieldDefn("name", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                // Index 0 is the name field, the only field the layer has.
                feature.SetFieldString(0, "well");
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("POINT (500100 5000200)"));
                layer.CreateFeature(feature);
            }
            // The shapefile dataset is closed by now, so the feature is on disk when the program's
            // loader opens the layer named wells.
            using (var table = FeatureTableLoader.CreateLoader(shp, "wells").OpenExisting(ProcessInfo.NoDialog))
            {
                var row = Assert.Single(table.Rows.Cast<FeatureRow>());
                Assert.Equal("well", row["name"]);
                Assert.Equal(new DVector2(500100, 5000200), ((DPoint)row.Geometry).Vec2);
            }

            // A 10 m buffer around (100, 200) reaches 90..110 in x and 190..210 in y, a 20 x 20
            // extent; rounding to 6 places absorbs floating error in the buffered polygon's
            // vertices.
            var buffered = new DPoint(100, 200).ComputeBuffered(10);
            Assert.Equal((90.0, 190.0, 20.0, 20.0), (Math.Round(buffered.Extent.xmin, 6), Math.Round(buffered.Extent.ymin, 6),
                Math.Round(buffered.Extent.Width, 6), Math.Round(buffered.Extent.Height, 6)));
        }
        finally
        {
            // Recursive delete removes both datasets and their side files.
            folder.Delete(true);
        }
    }
}
