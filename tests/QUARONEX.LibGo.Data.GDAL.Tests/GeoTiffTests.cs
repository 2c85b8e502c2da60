/*
 * Each test writes a raster, vector file or geometry through one route and reads it back through
 * another, checking sizes, pixel values, georeferencing and spatial references. One route is raw
 * GDAL driver calls. The other is the project's RasterCreator, GDALSpatRef, or a named app run
 * through AppParser. Tests that write files make their own temporary folder and delete it in
 * finally, so tests running side by side never share paths. The static constructor runs the shared
 * GDAL start before any test of the class. ToGeos turns WKT into a GEOS geometry through WKB for
 * the GEOS test.
 */
using OSGeo.GDAL;
using OSGeo.OGR;
using OSGeo.OSR;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.MetaData;
using QUARONEX.LibGo.Raster;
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
        // EnsureInitialized has an empty body; calling it makes the runtime run GdalTestSetup's
        // static constructor once, and that constructor is where GDAL is actually started.
        GdalTestSetup.EnsureInitialized();
    }

    [Fact]
    public unsafe void GeoTiffOpensThroughRasterCreator()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "small.tif");
            // The values are band-major: the first six are band 1 and the last six band 2, each as
            // two rows of three. So band 1 row 1 is 40, 50, 60, band 2 row 1 is 10, 11, 12, and -9
            // is the value marked as no data below.
            short[] pixels = [1, 2, -9, 40, 50, 60, 7, 8, 9, 10, 11, 12];
            using var utm32 = new SpatialReference("");
            utm32.ImportFromUserInput("EPSG:32632");
            // The created dataset is disposed at the end of this block, before RasterCreator opens
            // the same file.
            using (var driver = Gdal.GdalGetDriverByName("GTiff"))
            using (var created = driver.Create(path, 3, 2, 2, GDALDataType.GDT_Int16, null))
            {
                created.SetSpatialRef(utm32);
                // This is a north-up geotransform: top-left corner (500000, 5000000), 10 m cells
                // and a negative row step. So the 3 x 2 raster spans x 500000 to 500030 and y
                // 4999980 to 5000000, as asserted below.
                created.SetGeoTransform([500000, 10, 0, 5000000, 0, -10]);
                fixed (short* p = pixels)
                    for (var b = 1; b <= 2; b++)
                    {
                        created.GetRasterBand(b).SetNoDataValue(-9);
                        // The pointer advances by (b - 1) · 6 shorts to reach this band's six
                        // values; spacings of 0 let GDAL take packed pixel and line spacing for
                        // the 3 x 2 Int16 buffer.
                        created.GetRasterBand(b).WriteRaster(0, 0, 3, 2, (IntPtr)(p + (b - 1) * 6), 3, 2, GDALDataType.GDT_Int16, 0, 0);
                    }
            }

            using var raster = RasterCreator.OpenRasterFromFile(path, false);

            Assert.Equal((3, 2, 2, RasterPixelType.PT_SHORT, -9.0), (raster.Width, raster.Height, raster.BandCount, raster.PixelType, raster.NullableNoDataValue));
            // Extent takes min X, min Y, max X, max Y, matching the span the geotransform above
            // gives.
            Assert.Equal(new Extent(500000, 4999980, 500030, 5000000), raster.Extent);
            Assert.Equal(32632, raster.SpatRef.GetEPSG());
            // raster[0] is GDAL's band 1, because the project's bands are counted from 0 where
            // GetRasterBand counts from 1. GetDouble takes column then row, so band 1's (0, 1) is
            // 40 and band 2's (2, 1) is 12.
            using (var band0 = raster[0].GetPixels())
            using (var band1 = raster[1].GetPixels())
            {
                Assert.Equal(40, band0.GetDouble(0, 1));
                Assert.Equal(12, band1.GetDouble(2, 1));
            }
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public unsafe void GeoTiffWrittenThroughRasterCreator()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "written.tif");
            // The origin (500000, 4998000) is the lower-left corner: 200 rows of 10 m put the top
            // edge at 4998000 + 200 · 10 = 5000000, the value the written geotransform must show.
            var info = new RasterInformation(300, 200, RasterPixelType.PT_FLOAT, -1, 1, new DVector2(500000, 4998000), new DVector2(10, 10),
                GDALSpatRef.CreateFromEpsg(32632));
            // Each pixel stores x + 1000 · y, so a value read back names its own position. The
            // raster is disposed at the end of the statement, before GDAL reopens the file.
            using (var raster = RasterCreator.CreateRaster(path, info, RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (var y = 0; y < 200; y++)
                    for (var x = 0; x < 300; x++)
                        p.SetDouble(x, y, x + 1000 * y);

            using var opened = Gdal.GdalOpenRaster(path, GDALAccess.GA_ReadOnly);
            var read = new float[2];
            fixed (float* p = read)
                opened.GetRasterBand(1).ReadRaster(299, 198, 1, 2, (IntPtr)p, 1, 2, GDALDataType.GDT_Float32, 0, 0);
            var geoTransform = new double[6];
            opened.GetGeoTransform(geoTransform);

            Assert.Equal([198299f, 199299f], read);
            Assert.Equal([500000, 10, 0, 5000000, 0, -10], geoTransform);
            // The spatial reference GDAL reads from the file is wrapped back into GDALSpatRef to
            // compare EPSG codes.
            Assert.Equal(32632, GDALSpatRef.CreateFromOsr(opened.GetSpatialRef()).GetEPSG());
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void MissingFileThrowsWithGdalMessage()
    {
        // A fresh GUID name in the temp folder ensures no file of that name exists.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tif");

        var ex = Assert.ThrowsAny<Exception>(() => Gdal.GdalOpenRaster(path, GDALAccess.GA_ReadOnly, null));

        // The exception's message must carry the text of GDAL's error for the missing file.
        Assert.Contains("No such file or directory", ex.Message);
    }
    [Fact]
    public void PointReprojectsBetweenEpsgCodes()
    {
        var wgs84 = GDALSpatRef.CreateFromEpsg(4326);
        var utm32 = GDALSpatRef.CreateFromEpsg(32632);
        using var transform = GDALSpatRef.GetReprojectionTransform(wgs84, utm32);

        // X is longitude and Y latitude here. 9°E on the equator lies on zone 32's central
        // meridian, so it maps to the false easting 500000 and northing 0, checked to three
        // decimals.
        var utm = transform.Transform(new DVector2(9, 0));

        Assert.Equal(500000, utm.X, 3);
        Assert.Equal(0, utm.Y, 3);
    }

    // ReprojectRaster run by name as the console start runs it: nearest neighbour from UTM to geographic coordinates
    // gives only the source values, none blended across the edge between the halves.
    [Fact]
    public void ReprojectRaster_NearestNeighbor_GivesOnlySourceValues()
    {
        // Registers the app types of LibGoApp's assembly so the parser can find ReprojectRaster by
        // its name.
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var input = Path.Combine(folder.FullName, "halves.tif");
            var output = Path.Combine(folder.FullName, "wgs84.tif");
            // These are 20 x 20 cells of 10 m in UTM zone 33, with one band of shorts. The loop
            // below puts 1 in columns 0 to 9 and 7 in columns 10 to 19, so any blend across the
            // edge would give a value between them, such as 4.
            var info = new RasterInformation(20, 20, RasterPixelType.PT_SHORT, -9999, 1, new DVector2(500000, 4999800), new DVector2(10, 10),
                GDALSpatRef.CreateFromEpsg(32633));
            using (var raster = RasterCreator.CreateRaster(input, info, RasterCreationOptions.Optimal))
            using (var p = raster[0].GetPixels())
                for (var y = 0; y < 20; y++)
                    for (var x = 0; x < 20; x++)
                        p.SetDouble(x, y, x < 10 ? 1 : 7);

            using var disposables = new Disposables();
            var writer = new StringWriter();
            // The target system and the resampling are given inside the {config … } group. The
            // parser's messages collect in writer and become the failure message if parsing fails.
            Assert.True(AppParser.ParseCommandLine(["--run", "ReprojectRaster", "--input", input, "--output", output,
                "{config", "--targetSpatRef", "EPSG:4326", "--resamplingType", "NearestNeighbor", "}"], true, writer, disposables, out var app), writer.ToString());
            using (app)
            using (var result = app.RunBase(ProcessInfo.NoDialog))
            {
                var reprojected = ((RasterAppResult)result).Raster.Get();
                // Collects the distinct values of every cell other than the no-data value.
                var values = new HashSet<double>();
                using (var p = reprojected[0].GetPixels())
                    for (var y = 0; y < reprojected.Height; y++)
                        for (var x = 0; x < reprojected.Width; x++)
                            if (p.GetDouble(x, y) != reprojected.NullableNoDataValue)
                                values.Add(p.GetDouble(x, y));
                // Exactly 1 and 7 must be present, since nearest neighbour may only copy source
                // values.
                Assert.Equal([1.0, 7.0], values.Order());
            }
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public unsafe void ShapefileKeepsFeaturesAndSpatialReference()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "points.shp");
            var utm32 = GDALSpatRef.CreateFromEpsg(32632);
            // The shapefile is made through a GDAL driver as a vector dataset: width, height and
            // band count are 0 and the type is GDT_Unknown, since it holds no raster.
            using (var driver = Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                // The layer gets the UTM 32 reference through GDALSpatRef's OSR object, which is
                // later read back from the file and compared.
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
            // The reference read back is compared as a whole with the one used for writing.
            Assert.True(GDALSpatRef.IsEqual(utm32, readSrs));
            // A second read returns null, so the file holds exactly the one feature written.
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
        // The squares [0,2]² and [1,3]² overlap in the unit square [1,2]². That square lies within
        // both and differs from a.
        using var a = ToGeos("POLYGON((0 0,2 0,2 2,0 2,0 0))");
        using var b = ToGeos("POLYGON((1 1,3 1,3 3,1 3,1 1))");

        using var cut = a.Intersection(b);

        Assert.True(a.Intersects(b));
        Assert.True(cut.Within(a) && cut.Within(b));
        Assert.False(cut.Equals(a));
    }

    // A raster without a known metadata file beside it gives null, whatever its name.
    [Theory]
    [InlineData("imagery.tif")]
    [InlineData("orthoscene.tif")]
    [InlineData("a_b_c.tif")]
    public void SceneMetaData_NoMetadataFileGivesNull(string name)
    {
        var folder = Directory.CreateTempSubdirectory("meta");
        try
        {
            // The folder is empty and the file itself is never made, so there is no metadata file
            // beside it, whatever the name.
            Assert.Null(MetaDataOld.getMetaData(Path.Combine(folder.FullName, name)));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void SceneMetaData_PleiadesDimFileNamesItsImagePattern()
    {
        var folder = Directory.CreateTempSubdirectory("meta");
        try
        {
            // This is a minimal DIMAP file named like the image with DIM_ in place of IMG_. Its
            // DATA_FILE_PATH names one tile, IMG_PHR1A_P_001_R1C1.JP2.
            File.WriteAllText(Path.Combine(folder.FullName, "DIM_PHR1A_P_001.xml"), "<Dimap_Document><Dataset_Sources><Source_Identification>" +
                "<SOURCE_ID>S</SOURCE_ID><Strip_Source><INSTRUMENT>PHR</INSTRUMENT><INSTRUMENT_INDEX>1A</INSTRUMENT_INDEX>" +
                "<IMAGING_DATE>2020-01-02</IMAGING_DATE><IMAGING_TIME>10:00:00</IMAGING_TIME></Strip_Source></Source_Identification></Dataset_Sources>" +
                "<Processing_Information><Product_Settings><PROCESSING_LEVEL>SENSOR</PROCESSING_LEVEL></Product_Settings></Processing_Information>" +
                "<Product_Information><Delivery_Identification><Order_Identification><COMMERCIAL_REFERENCE>R</COMMERCIAL_REFERENCE>" +
                "<COMMERCIAL_ITEM>I</COMMERCIAL_ITEM></Order_Identification></Delivery_Identification></Product_Information>" +
                "<Raster_Data><Raster_Dimensions><NCOLS>10</NCOLS><NROWS>20</NROWS></Raster_Dimensions><Data_Access><Data_Files><Data_File>" +
                "<DATA_FILE_PATH href=\"IMG_PHR1A_P_001_R1C1.JP2\"/></Data_File></Data_Files></Data_Access></Raster_Data></Dimap_Document>");

            // The tif path itself does not exist; only the DIM file beside it does.
            var meta = MetaDataOld.getMetaData(Path.Combine(folder.FullName, "IMG_PHR1A_P_001.tif"));

            // The tile's _R1C1 suffix becomes a wildcard, in the same folder:
            // IMG_PHR1A_P_001_R1C1.JP2 → IMG_PHR1A_P_001*.JP2.
            Assert.Equal(Path.Combine(folder.FullName, "IMG_PHR1A_P_001*.JP2"), meta!.filepath);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    [Fact]
    public void SceneMetaData_LandsatTmFileGivesItsListedBands()
    {
        var folder = Directory.CreateTempSubdirectory("meta");
        try
        {
            var file = Path.Combine(folder.FullName, "L5_MTL.txt");
            // The file holds one band line and the spacecraft line. The result holds exactly one
            // band, whose sensor is the SPACECRAFT_ID value.
            File.WriteAllLines(file, ["BAND1_FILE_NAME = \"L5_B10.TIF\"", "SPACECRAFT_ID = \"Landsat5\""]);

            var band = Assert.Single(MetaDataOld.readMETADATALandsatMETFile(file));

            Assert.Equal(("Landsat5", "L5"), (band.sensor, band.sourceid));
        }
        finally
        {
            folder.Delete(true);
        }
    }

    /// <summary>
    /// OGR parses the WKT and writes it as little-endian WKB into a buffer sized by WkbSize, which
    /// GEOS then reads. The OGR geometry is disposed on return, while the GEOS geometry passes to
    /// the caller, which disposes it.
    /// </summary>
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
