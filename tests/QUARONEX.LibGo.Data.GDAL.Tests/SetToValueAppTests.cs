/*
 * Checks the SetToValue app run from parsed command-line arguments. Each test writes a 10 × 10
 * float raster of ones with unit cells from origin 0/0 and no spatial reference. It also writes
 * one square polygon from 2 to 5 through GDAL/OGR, as a GeoPackage or a shapefile. It then runs
 * the app with value 7 and reads one pixel inside and one outside the square. With "--inside" the
 * inside pixel becomes 7; without it, the outside pixel does. The static constructor must have
 * registered GDAL's drivers, the feature table provider that loads the polygons, and the app types
 * before that.
 */
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

public class SetToValueAppTests
{
    static SetToValueAppTests()
    {
        GdalTestSetup.EnsureInitialized();
        // Makes the GPKG and ESRI Shapefile drivers available to GdalGetDriverByName.
        Gdal.AllRegister();
        // The app reads the polygon file through this GDAL feature table provider.
        FeatureTableLoader.AddProvider(new GDALFeatureTableLoaderProvider(1000));
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
    }

    // The app is run by name from command-line arguments, as the console start runs it: the pixels
    // inside the polygon of a GeoPackage get the value, the others keep theirs.
    [Fact]
    public void SetToValue_ByName_SetsThePixelsInsideThePolygon()
    {
        // A fresh temporary folder per test, deleted recursively in finally even when an assertion
        // fails.
        var folder = Directory.CreateTempSubdirectory("settovalue");
        try
        {
            var input = Path.Combine(folder.FullName, "in.rale");
            var output = Path.Combine(folder.FullName, "out.rale");
            var polygons = Path.Combine(folder.FullName, "poly.gpkg");
            // Every pixel is set to 1, so any pixel the app leaves alone still reads 1.
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(10, 10, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(0, 0), new DVector2(1, 1), null), RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (int y = 0; y < 10; y++)
                    for (int x = 0; x < 10; x++)
                        p.SetDouble(x, y, 1);
            // Zero width, height and bands with an unknown data type make a vector-only dataset.
            // The layer's name field stays empty on the feature.
            using (var driver = Gdal.GdalGetDriverByName("GPKG"))
            using (var created = driver.Create(polygons, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("poly", null, OGRwkbGeometryType.wkbMultiPolygon, null);
                using (var field = new FieldDefn("name", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                // The square covers x and y from 2 to 5, which is columns 2 to 4 and, counted from
                // the top, rows 5 to 7.
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("MULTIPOLYGON (((2 2, 2 5, 5 5, 5 2, 2 2)))"));
                layer.CreateFeature(feature);
            }

            using var disposables = new Disposables();
            var writer = new StringWriter();
            // With "--inside", only pixels inside the polygon get 7.
            Assert.True(AppParser.ParseCommandLine(["--run", "SetToValue", "--input", input, "--output", output, "--polygons", polygons, "--value", "7", "--inside"],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (var result = app.RunBase(ProcessInfo.NoDialog))
            using (var p = ((RasterAppResult)result).Raster.Get()[0].GetPixels())
            {
                // the cell (3, 3) is inside: the raster's rows run from the top (y 10) down
                Assert.Equal(7, p.GetDouble(3, 6));
                // Row 1 spans y 8 to 9 and column 8 spans x 8 to 9, outside the square, so this
                // pixel keeps 1.
                Assert.Equal(1, p.GetDouble(8, 1));
            }
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // A shapefile of one ordinary polygon: GDAL's reader gives it as a single polygon, not a multipolygon, and the
    // pixels outside of it get the value.
    [Fact]
    public void SetToValue_ShapefilePolygon_SetsThePixelsOutside()
    {
        var folder = Directory.CreateTempSubdirectory("settovalue");
        try
        {
            var input = Path.Combine(folder.FullName, "in.rale");
            var output = Path.Combine(folder.FullName, "out.rale");
            var polygons = Path.Combine(folder.FullName, "poly.shp");
            // SetAllTo fills the whole band with 1 in one call.
            using (var raster = RasterCreator.CreateRaster(input, new RasterInformation(10, 10, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(0, 0), new DVector2(1, 1), null), RasterCreationOptions.Optimal))
                raster[0].SetAllTo(ProcessInfo.NoDialog, 1.0, true);
            using (var driver = Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(polygons, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                // A polygon layer in a shapefile, read back as a single polygon, is the geometry
                // kind this case covers.
                var layer = created.CreateLayer("poly", null, OGRwkbGeometryType.wkbPolygon, null);
                using (var field = new FieldDefn("name", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("POLYGON ((2 2, 2 5, 5 5, 5 2, 2 2))"));
                layer.CreateFeature(feature);
            }

            using var disposables = new Disposables();
            var writer = new StringWriter();
            // Without "--inside", the pixels outside the polygon get the value.
            Assert.True(AppParser.ParseCommandLine(["--run", "SetToValue", "--input", input, "--output", output, "--polygons", polygons, "--value", "7"],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (var result = app.RunBase(ProcessInfo.NoDialog))
            using (var p = ((RasterAppResult)result).Raster.Get()[0].GetPixels())
            {
                // Cell (3, 6) spans x 3 to 4 and y 3 to 4, inside the square, so it keeps 1, while
                // (8, 1) lies outside and gets 7.
                Assert.Equal(1, p.GetDouble(3, 6));
                Assert.Equal(7, p.GetDouble(8, 1));
            }
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
