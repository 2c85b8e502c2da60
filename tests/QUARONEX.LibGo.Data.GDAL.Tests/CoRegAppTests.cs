/*
 * Tests the co-registration app on small synthetic data: each CoReg test writes an input raster, a
 * reference raster moved by whole cells, a flat DEM, a GeoPackage naming the reference and a
 * correlator project XML, then runs CoRegApp, either built in code or parsed from a command line.
 * The checks cover the reported RMSE, the count and place of the kept points, the ellipsoidal
 * heights taken from the EGM96 grid, and a GCP table holding another job's row. The static
 * constructor registers GDAL, the GDAL feature loader and the app types once, before any test. The
 * last test calls the correlation peak reduction kernel directly, thread by thread.
 */
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Processing.Correlator;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

public class CoRegAppTests
{
    /// <summary>
    /// Runs once before the first test; the command line test can resolve "--run CoReg" only after
    /// AddDefaultTypesFromAssembly has registered the apps of CoRegApp's assembly.
    /// </summary>
    static CoRegAppTests()
    {
        GdalTestSetup.EnsureInitialized();
        Gdal.AllRegister();
        FeatureTableLoader.AddProvider(new GDALFeatureTableLoaderProvider(1000));
        AppParser.AddDefaultTypesFromAssembly(typeof(CoRegApp).Assembly);
    }

    /// <summary>
    /// Sum of three sinusoids with different periods around 100; the amplitudes add up to 90, so
    /// values stay within 10 to 190.
    /// </summary>
    internal static double texture(double x, double y) =>
        100 + 40 * Math.Sin(x * 0.31) * Math.Cos(y * 0.23) + 30 * Math.Sin((x + 2 * y) * 0.17) + 20 * Math.Cos((3 * x - y) * 0.11);

    /// <summary>
    /// The raster is 120 x 120 float cells of 10 m from origin (500000, 5000000), so it spans 1200
    /// m, the extent of the references polygon. Cell (x, y) gets value(x - dx, y - dy): with dx =
    /// 3, cell 13 of a row holds what cell 10 holds in the unshifted raster.
    /// </summary>
    static void writeRaster(string file, ISpatRef spatRef, int dx, int dy, Func<double, double, double> value = null)
    {
        using var raster = RasterCreator.CreateRaster(file, new RasterInformation(120, 120, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(10, 10), spatRef), RasterCreationOptions.Optimal);
        using var p = raster[0].GetPixels();
        for (int y = 0; y < 120; y++)
            for (int x = 0; x < 120; x++)
                p.SetDouble(x, y, (value ?? texture)(x - dx, y - dy));
    }

    /// <summary>
    /// Writes one multipolygon feature in EPSG:32632 covering 500000 to 501200 on both axes, the
    /// whole raster, with its "file" field naming the reference raster.
    /// </summary>
    static void writeReferences(string references, string reference)
    {
        using (var driver = Gdal.GdalGetDriverByName("GPKG"))
        using (var created = driver.Create(references, 0, 0, 0, GDALDataType.GDT_Unknown, null))
        using (var sr = new OSGeo.OSR.SpatialReference(null))
        {
            sr.ImportFromUserInput("EPSG:32632");
            var layer = created.CreateLayer("references", sr, OGRwkbGeometryType.wkbMultiPolygon, null);
            using (var field = new FieldDefn("file", OGRFieldType.OFTString))
                layer.CreateField(field, 1);
            using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            feature.SetFieldString(0, reference);
            feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("MULTIPOLYGON (((500000 5000000, 500000 5001200, 501200 5001200, 501200 5000000, 500000 5000000)))"));
            layer.CreateFeature(feature);
        }
    }

    // The reference is the input moved by 3 cells east and 2 cells south (10 m cells): the reference
    // correlation finds that shift at every point, and CoRegApp reports it as its RMSE. No RPC refinement config is
    // given (the option is not required): the ground control points take its default errors. The DEM is marked geoidal:
    // each point's ellipH is the DEM height plus the undulation there, between the four cells of PROJ's EGM96 grid around it.
    [Fact]
    public unsafe void CoReg_ReportsTheShiftOfTheReference()
    {
        var folder = Directory.CreateTempSubdirectory("coreg");
        try
        {
            var spatRef = SpatRefHelpers.CreateFromEpsg(32632);
            var input = Path.Combine(folder.FullName, "input.tif");
            var reference = Path.Combine(folder.FullName, "reference.tif");
            var dem = Path.Combine(folder.FullName, "dem.tif");
            var references = Path.Combine(folder.FullName, "references.gpkg");
            var demHeight = 100.0;
            writeRaster(input, spatRef, 0, 0);
            // Same texture moved 3 cells in x and 2 in y, which is the shift the correlation
            // should find at every point.
            writeRaster(reference, spatRef, 3, 2);
            // 12 cells of 100 m cover the same 1200 m as the 10 m rasters; every cell holds
            // demHeight.
            using (var raster = RasterCreator.CreateRaster(dem, new RasterInformation(12, 12, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(100, 100), spatRef), RasterCreationOptions.Optimal))
                raster[0].SetAllTo(ProcessInfo.NoDialog, demHeight, true);
            writeReferences(references, reference);
            var correlConfig = Path.Combine(folder.FullName, "correl.xml");
            // Four sectors of at most five points each cap the correlation at 20 points; single
            // core.
            new CorrelatorProject
            {
                masterFolder = folder.FullName, slaveFolder = folder.FullName, outputFolder = folder.FullName, pairNameSchema = "", destRes = 10,
                numSectors = 4, maxValPerSector = 5, multiCore = false, completeLog = false, lineScale1 = 0, lineScale2 = 0,
                correlSettings = { },
            }.ExportToXml(correlConfig);

            // The RMSE threshold of 1000 m lies far above the expected shift of about 36 m, and
            // MinGcp 4 matches the ValidCount assertion below.
            using var app = new CoRegApp
            {
                InputRaster = new EventualRaster(input),
                WorkingDir = Path.Combine(folder.FullName, "work"),
                ReferenceTable = new EventualTable(references),
                DEM = new EventualRasterLevels(dem),
                DEMIsGeoidal = true,
                CoRegConfig = new EventualXml<CoRegConfig>(null, new CoRegConfig { RefRMSEThresh = 1000, ReprojToRefBelowThresh = false, MinGcp = 4 }),
                RefCorrelConfig = correlConfig,
                CheckCorrelConfig = correlConfig,
            };
            using var result = (CoRegAppResult)app.RunBase(ProcessInfo.NoDialog);
            Assert.True(result.ValidCount >= 4);
            // The shift is 3 cells x 10 m = 30 m and 2 cells x 10 m = 20 m, so the RMSE is
            // sqrt(1300), about 36.06 m, checked to within 0.5 m.
            Assert.Equal(Math.Sqrt(30 * 30 + 20 * 20), result.RMSER, 0.5);

            // The geotransform of PROJ's EGM96 grid gives the origin (gt[0], gt[3]) and cell size
            // (gt[1], gt[5]) used to find the four cells around each point.
            using var geoid = Gdal.GdalOpenRaster(Path.Combine(SpatRefHelpers.GetProjDataFolderPath(), "egm96_15.gtx"), GDALAccess.GA_ReadOnly);
            var gt = new double[6];
            geoid.GetGeoTransform(gt);
            using var toWgs84 = SpatRefHelpers.GetReprojectionTransform(spatRef, SpatRefHelpers.GcsWgs84);
            using var points = Directory.GetFiles(folder.FullName, "valuables.gpkg", SearchOption.AllDirectories).Single().OpenFeatureTableLoader().OpenExisting(ProcessInfo.NoDialog);
            foreach (FeatureRow row in points.Rows)
            {
                var lonLat = toWgs84.Transform(((DPoint)row.Geometry).Vec2);
                var cells = new float[4];
                fixed (float* p = cells)
                    geoid.GetRasterBand(1).ReadRaster((int)Math.Floor((lonLat.X - gt[0]) / gt[1] - 0.5), (int)Math.Floor((lonLat.Y - gt[3]) / gt[5] - 0.5), 2, 2, (IntPtr)p, 2, 2, GDALDataType.GDT_Float32, 0, 0);
                // Any interpolation between the four cells stays within their minimum and maximum,
                // so ellipH minus the DEM height must lie in that range.
                Assert.InRange((double)row["ellipH"] - demHeight, cells.Min(), cells.Max());
            }
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // One sector whose ranking decides the points kept: the west half of the input is bright with a weak texture, the
    // east half dark with a strong one, and both correlate. The points are ranked by the spread of the values under
    // their window, so the three kept come from the east half. CoReg runs by name as the AppRunner runs it.
    [Fact]
    public void CoReg_KeepsThePointsOfTheLargestSpread()
    {
        var folder = Directory.CreateTempSubdirectory("coreg");
        try
        {
            var spatRef = SpatRefHelpers.CreateFromEpsg(32632);
            string file(string name) => Path.Combine(folder.FullName, name);
            // The west half (x < 60) scales the texture by 0.1 around 170, giving 161 to 179; the
            // east half scales it by 2 around 100, giving -80 to 280, twenty times the spread.
            Func<double, double, double> halves = (x, y) => x < 60 ? 170 + 0.1 * (texture(x, y) - 100) : 100 + 2 * (texture(x, y) - 100);
            writeRaster(file("input.tif"), spatRef, 0, 0, halves);
            writeRaster(file("reference.tif"), spatRef, 3, 2, halves);
            using (var raster = RasterCreator.CreateRaster(file("dem.tif"), new RasterInformation(12, 12, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(100, 100), spatRef), RasterCreationOptions.Optimal))
                raster[0].SetAllTo(ProcessInfo.NoDialog, 100, true);
            writeReferences(file("references.gpkg"), file("reference.tif"));
            // One sector with at most three points, so ranking decides which three of all
            // candidates survive.
            new CorrelatorProject
            {
                masterFolder = folder.FullName, slaveFolder = folder.FullName, outputFolder = folder.FullName, pairNameSchema = "", destRes = 10,
                numSectors = 1, maxValPerSector = 3, multiCore = false, completeLog = false, lineScale1 = 0, lineScale2 = 0,
            }.ExportToXml(file("correl.xml"));
            // MinGcp 3 lets the three kept points be enough.
            XmlHelper.SaveAsXML(new CoRegConfig { RefRMSEThresh = 1000, ReprojToRefBelowThresh = false, MinGcp = 3 }, file("coreg.xml"));

            // Collects what the parser opens for the app, released when the test ends.
            using var disposables = new Disposables();
            var writer = new StringWriter();
            // Parser messages go to writer and become the assertion message if parsing fails.
            Assert.True(AppParser.ParseCommandLine(["--run", "CoReg", "--input", file("input.tif"), "--workingdir", file("work"), "--referenceTable", file("references.gpkg"),
                "--dem", file("dem.tif"), "--coRegConfig", file("coreg.xml"), "--refCorrelConfig", file("correl.xml"), "--checkCorrelConfig", file("correl.xml")],
                true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (var result = app.RunBase(ProcessInfo.NoDialog))
                Assert.Equal(3, ((CoRegAppResult)result).ValidCount);
            using var points = Directory.GetFiles(folder.FullName, "valuables.gpkg", SearchOption.AllDirectories).Single().OpenFeatureTableLoader().OpenExisting(ProcessInfo.NoDialog);
            // the input's column 60 starts at x 500600
            Assert.All(points.Rows.Cast<FeatureRow>(), row => Assert.InRange((double)row["m_mapX"], 500600, 501200));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // A GCP table holding a point of another job, and no job id given: CoReg writes no points without a job id and
    // leaves the rows of the other jobs in the table.
    [Fact]
    public void CoReg_WithoutJobId_KeepsTheGcpsOfOtherJobs()
    {
        var folder = Directory.CreateTempSubdirectory("coreg");
        try
        {
            var spatRef = SpatRefHelpers.CreateFromEpsg(32632);
            string file(string name) => Path.Combine(folder.FullName, name);
            writeRaster(file("input.tif"), spatRef, 0, 0);
            writeRaster(file("reference.tif"), spatRef, 3, 2);
            using (var raster = RasterCreator.CreateRaster(file("dem.tif"), new RasterInformation(12, 12, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(500000, 5000000), new DVector2(100, 100), spatRef), RasterCreationOptions.Optimal))
                raster[0].SetAllTo(ProcessInfo.NoDialog, 100, true);
            writeReferences(file("references.gpkg"), file("reference.tif"));
            new CorrelatorProject
            {
                masterFolder = folder.FullName, slaveFolder = folder.FullName, outputFolder = folder.FullName, pairNameSchema = "", destRes = 10,
                numSectors = 4, maxValPerSector = 5, multiCore = false, completeLog = false, lineScale1 = 0, lineScale2 = 0,
            }.ExportToXml(file("correl.xml"));
            // A GCP table with a single point of job "other", inside the raster extent and with no
            // spatial reference.
            using (var driver = Gdal.GdalGetDriverByName("GPKG"))
            using (var created = driver.Create(file("gcps.gpkg"), 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("gcps", null, OGRwkbGeometryType.wkbPoint, null);
                using (var field = new FieldDefn("jobid", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                feature.SetFieldString(0, "other");
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("POINT (500100 5000100)"));
                layer.CreateFeature(feature);
            }

            // No JobId is set, so the run must neither write points nor delete the other job's
            // row; its result is disposed unread.
            using (var app = new CoRegApp
            {
                InputRaster = new EventualRaster(file("input.tif")), WorkingDir = file("work"), ReferenceTable = new EventualTable(file("references.gpkg")),
                GcpTable = new EventualTable(file("gcps.gpkg")), DEM = new EventualRasterLevels(file("dem.tif")),
                CoRegConfig = new EventualXml<CoRegConfig>(null, new CoRegConfig { RefRMSEThresh = 1000, ReprojToRefBelowThresh = false, MinGcp = 4 }),
                RefCorrelConfig = file("correl.xml"), CheckCorrelConfig = file("correl.xml"),
            })
            using (app.RunBase(ProcessInfo.NoDialog)) { }
            using var gcps = file("gcps.gpkg").OpenFeatureTableLoader().OpenExisting(ProcessInfo.NoDialog);
            // Exactly one row is left, and it is still the one of job "other".
            Assert.Equal("other", Assert.Single(gcps.Rows.Cast<FeatureRow>())["jobid"]);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // The work-group search for the best correlation, by a group of 2 x 2 threads over a 5 x 5 map (on the processor
    // the barrier waits for nothing, so the threads run one after the other, the last first): the peak of 0.9 at (3, 3),
    // in the last thread's tile, is found and fitted between its 0.5 neighbours.
    [Fact]
    public unsafe void DetermineBestReduce_WorkGroup_FindsThePeak()
    {
        // The 5 x 5 map is stored row by row: index 18 is row 3, column 3, and indices 13, 17, 19
        // and 23 are its four neighbours, all 0.5. With equal values on both sides, the assertions
        // expect the fitted position to stay exactly at 3.
        float[] map = new float[25];
        Array.Fill(map, 0.1f);
        map[18] = 0.9f;
        map[13] = map[17] = map[19] = map[23] = 0.5f;
        var result = new BestResult();
        // Scratch shared by the work group, one CorrPos per thread of the 2 x 2 group.
        var tmp = new DetermineBestReduceKernel.CorrPos[4];
        fixed (float* output = map)
        fixed (DetermineBestReduceKernel.CorrPos* tmpData = tmp)
            for (int i = 3; i >= 0; i--)
                DetermineBestReduceKernel.determineBestReduce(new Index2(i % 2, i / 2), new Index2(2, 2), output, 5, 5, &result, 3, 3, tmpData);
        Assert.Equal(0.9f, result.BestK);
        Assert.Equal(3f, result.BestShiftX);
        Assert.Equal(3f, result.BestShiftY);
    }
}
