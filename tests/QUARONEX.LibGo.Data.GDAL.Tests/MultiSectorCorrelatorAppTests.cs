/*
 * Runs the multi-sector correlator by name for one job of a project, over GeoPackage tables that
 * two jobs share. `writeRaster` builds the 100 × 100 input and shifted reference from the
 * co-registration tests' `texture`. `writeLayer` writes the jobs, sectors and extents tables in
 * EPSG:32633. `valuables.gpkg` is created empty with the point schema plus job and project
 * columns. After the run, the test reads back the points the app added and the job counts it
 * updated.
 */
using System.Data;
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Processing.Correlator;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

public class MultiSectorCorrelatorAppTests
{
    /// <summary>
    /// Besides the LibGo apps, this loads the correlator assembly by name, which is needed for
    /// "MultiSectorCorrelator" to resolve on the command line.
    /// </summary>
    static MultiSectorCorrelatorAppTests()
    {
        GdalTestSetup.EnsureInitialized();
        Gdal.AllRegister();
        FeatureTableLoader.AddProvider(new GDALFeatureTableLoaderProvider(1000));
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
        AppParser.TryAddDefaultTypesFromAssembly("QUARONEX.LibGo.Processing.Correlator");
    }

    /// <summary>
    /// 100 cells of 10 m cover 500000–501000 east and 5000000–5001000 north, which the two job
    /// polygons split at 500500.
    /// </summary>
    static void writeRaster(string file, ISpatRef spatRef, int dx, int dy)
    {
        using var raster = RasterCreator.CreateRaster(file, new RasterInformation(100, 100, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(10, 10), spatRef), RasterCreationOptions.Optimal);
        using var p = raster[0].GetPixels();
        for (int y = 0; y < 100; y++)
            for (int x = 0; x < 100; x++)
                p.SetDouble(x, y, CoRegAppTests.texture(x - dx, y - dy));
    }

    // A GeoPackage layer in EPSG:32633 (a feature: its WKT, then its field values in the fields' order).
    static void writeLayer(string file, OGRwkbGeometryType type, (string Name, OGRFieldType Type)[] fields, params object[][] features)
    {
        using var driver = Gdal.GdalGetDriverByName("GPKG");
        using var created = driver.Create(file, 0, 0, 0, GDALDataType.GDT_Unknown, null);
        using var sr = new OSGeo.OSR.SpatialReference(null);
        sr.ImportFromUserInput("EPSG:32633");
        // The layer is named after the file, for example "jobs" for `jobs.gpkg`.
        var layer = created.CreateLayer(Path.GetFileNameWithoutExtension(file), sr, type, null);
        foreach (var (name, fieldType) in fields)
            using (var field = new FieldDefn(name, fieldType))
                layer.CreateField(field, 1);
        foreach (var values in features)
        {
            using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt((string)values[0]));
            // Index 0 holds the WKT, so value i goes to field i − 1. Ints are written as integers
            // and everything else is cast to string, so any other type would throw.
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] is int number)
                    feature.SetFieldInteger(i - 1, number);
                else
                    feature.SetFieldString(i - 1, (string)values[i]);
            }
            layer.CreateFeature(feature);
        }
    }

    // Two jobs share the tables: sector 0 is job 1's, sector 1 job 2's. The run for job 2 reads through the tables'
    // filters (the job's row, its sectors, the project's valuables of those sectors): only sector 1 is correlated, its
    // points carry job 2 and the shift of the reference (3 cells east, 2 south), and job 2's row gets their number.
    [Fact]
    public void MultiSectorCorrelator_ForJob2_CorrelatesOnlyItsSectorAndCountsOnItsRow()
    {
        var folder = Directory.CreateTempSubdirectory("multisector");
        try
        {
            var spatRef = SpatRefHelpers.CreateFromEpsg(32633);
            string path(string name) => Path.Combine(folder.FullName, name);
            writeRaster(path("input.tif"), spatRef, 0, 0);
            writeRaster(path("reference.tif"), spatRef, 3, 2);
            // Both jobs belong to project P1, each covers one half of the raster, and both start
            // with `valcount` 0.
            writeLayer(path("jobs.gpkg"), OGRwkbGeometryType.wkbMultiPolygon, [("id", OGRFieldType.OFTInteger), ("projectid", OGRFieldType.OFTString), ("valcount", OGRFieldType.OFTInteger)],
                ["MULTIPOLYGON (((500000 5000000, 500000 5001000, 500500 5001000, 500500 5000000, 500000 5000000)))", 1, "P1", 0],
                ["MULTIPOLYGON (((500500 5000000, 500500 5001000, 501000 5001000, 501000 5000000, 500500 5000000)))", 2, "P1", 0]);
            (string, OGRFieldType)[] sectorFields = [("SectorIx", OGRFieldType.OFTInteger), ("OverlapIx", OGRFieldType.OFTInteger), ("master", OGRFieldType.OFTString),
                ("m_path", OGRFieldType.OFTString), ("m_band", OGRFieldType.OFTInteger), ("slave", OGRFieldType.OFTString), ("s_path", OGRFieldType.OFTString),
                ("s_band", OGRFieldType.OFTInteger), ("m_uniqueN", OGRFieldType.OFTString), ("s_uniqueN", OGRFieldType.OFTString), ("m_status", OGRFieldType.OFTInteger),
                ("s_status", OGRFieldType.OFTInteger), ("jobid", OGRFieldType.OFTInteger)];
            // A 300 m × 800 m rectangle from `minX`: sector 0 (500100–500400) lies in job 1's half
            // and sector 1 (500600–500900) in job 2's. The values follow the field order of
            // `sectorFields`, with `jobid` = ix + 1.
            object[] sector(int ix, int minX) => [$"MULTIPOLYGON ((({minX} 5000100, {minX} 5000900, {minX + 300} 5000900, {minX + 300} 5000100, {minX} 5000100)))",
                ix, 0, "input.tif", path("input.tif"), 1, "reference.tif", path("reference.tif"), 1, "input", "reference", 0, 2, ix + 1];
            writeLayer(path("sectors.gpkg"), OGRwkbGeometryType.wkbMultiPolygon, sectorFields, sector(0, 500100), sector(1, 500600));
            // The extents layer gets its field but no features.
            writeLayer(path("extents.gpkg"), OGRwkbGeometryType.wkbMultiPolygon, [("projectid", OGRFieldType.OFTString)]);
            // The app tags its points with the extra `jobid` and `projectid` columns.
            using (var valuables = PointCreator4.CreateEmptyPointShape(path("valuables.gpkg"), spatRef))
                valuables.AddColumns(new DataColumn("jobid", typeof(int)), new DataColumn("projectid", typeof(string)));
            new CorrelatorProject
            {
                masterFolder = folder.FullName, slaveFolder = folder.FullName, outputFolder = folder.FullName, pairNameSchema = "", destRes = 10,
                numSectors = 2, maxValPerSector = 5, multiCore = false, completeLog = false, lineScale1 = 0, lineScale2 = 0,
            }.ExportToXml(path("correl.xml"));

            using var disposables = new Disposables();
            var writer = new StringWriter();
            Assert.True(AppParser.ParseCommandLine(["--run", "MultiSectorCorrelator", "--jobId", "2", "--projectId", "P1", "--jobsTable", path("jobs.gpkg"),
                "--valuablesTable", path("valuables.gpkg"), "--extentsTable", path("extents.gpkg"), "--sectorsTable", path("sectors.gpkg"),
                "--correlConfig", path("correl.xml"), "--workingdir", path("work")], true, writer, disposables, out var app), writer.ToString());
            // The result is only disposed. The assertions read the tables the run changed.
            using (app)
            using (app.RunBase(ProcessInfo.NoDialog))
            {
            }

            using var points = FeatureTableLoader.CreateLoader(path("valuables.gpkg")).OpenExisting(ProcessInfo.NoDialog);
            var rows = points.Rows.Cast<FeatureRow>().ToList();
            Assert.NotEmpty(rows);
            Assert.All(rows, r =>
            {
                Assert.Equal(1, r["SectorIx"]);
                Assert.Equal(2, r["jobid"]);
                // The reference shift expected as map offsets: 30 m east, and 20 m south as -20
                // north. The tolerance is one 10 m cell.
                Assert.Equal(30, (double)r["s_mapX"] - (double)r["m_mapX"], 10.0);
                Assert.Equal(-20, (double)r["s_mapY"] - (double)r["m_mapY"], 10.0);
            });
            using var jobs = FeatureTableLoader.CreateLoader(path("jobs.gpkg")).OpenExisting(ProcessInfo.NoDialog);
            var valcounts = jobs.Rows.Cast<FeatureRow>().ToDictionary(r => (int)r["id"], r => (int)r["valcount"]);
            // Job 1's row keeps 0, and job 2's row holds the total number of points, all of which
            // belong to it.
            Assert.Equal(new Dictionary<int, int> { [1] = 0, [2] = rows.Count }, valcounts);
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
