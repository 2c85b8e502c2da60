/*
 * Runs ReprojectRaster by name to EPSG:4326 on GeoTIFFs that carry GCPs or RPC metadata but no
 * geotransform. It checks that the output extent lies within one output cell of where the GCPs, or
 * the RPC over a DEM, put the image. The reproject helper builds the command line these tests
 * share and returns the result's RasterInformation before the app is disposed. The static
 * constructor starts GDAL and registers the app types once for the class. A further test reads
 * corner coordinates from an RPT sidecar.
 */
using OSGeo.GDAL;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// ReprojectRaster, run by name as the console start runs it, places GeoTIFFs that GDAL georeferences by
/// their GCPs or RPC (no geotransform) where these put them, not in pixel space.
/// </summary>
public class ReprojectRasterGeoRefTests
{
    static ReprojectRasterGeoRefTests()
    {
        GdalTestSetup.EnsureInitialized();
        AppParser.AddDefaultTypesFromAssembly(typeof(LibGoApp).Assembly);
    }

    /// <summary>
    /// Extra options are placed after --targetSpatRef inside the {config … } group, and the output
    /// goes beside the input, so gcp.tif gives gcp.out.tif. The RasterInformation is built while
    /// the result is still open.
    /// </summary>
    static RasterInformation reproject(string input, params string[] config)
    {
        using var disposables = new Disposables();
        var writer = new StringWriter();
        Assert.True(AppParser.ParseCommandLine(["--run", "ReprojectRaster", "--input", input, "--output", Path.ChangeExtension(input, ".out.tif"),
            "{config", "--targetSpatRef", "EPSG:4326", .. config, "}"], true, writer, disposables, out var app), writer.ToString());
        using (app)
        using (var result = app.RunBase(ProcessInfo.NoDialog))
            return new RasterInformation(((RasterAppResult)result).Raster.Get());
    }

    // gcp.tif: 100 x 100 cells, four corner GCPs in EPSG:4326 (gdal_translate -gcp, here a VRT of them copied to GeoTIFF).
    [Fact]
    public void UseGcps_PlacesTheRasterAtItsGcps()
    {
        var folder = Directory.CreateTempSubdirectory("gcp");
        try
        {
            var input = Path.Combine(folder.FullName, "gcp.tif");
            // GDAL opens this VRT XML given directly as the dataset name. Pixel and Line values of
            // 0 and 100 are the outer corners of the 100 x 100 grid, so the image spans 9.0 to 9.1
            // east and 45.0 to 45.1 north.
            var vrt = "<VRTDataset rasterXSize='100' rasterYSize='100'><GCPList Projection='EPSG:4326'>"
                + "<GCP Id='1' Pixel='0' Line='0' X='9.0' Y='45.1'/><GCP Id='2' Pixel='100' Line='0' X='9.1' Y='45.1'/>"
                + "<GCP Id='3' Pixel='0' Line='100' X='9.0' Y='45.0'/><GCP Id='4' Pixel='100' Line='100' X='9.1' Y='45.0'/>"
                + "</GCPList><VRTRasterBand dataType='Byte' band='1'/></VRTDataset>";
            // Copying to GTiff stores the GCPs in the file. The copy is disposed at once, so the
            // file is complete before reprojecting.
            using (var source = Gdal.GdalOpenRaster(vrt, GDALAccess.GA_ReadOnly))
            using (var driver = Gdal.GdalGetDriverByName("GTiff"))
                driver.CreateCopy(input, source, 0, null, null, IntPtr.Zero).Dispose();

            var output = reproject(input, "--usegcps");

            // Each edge may be off by up to one output cell; the X cell size serves as the
            // tolerance on both axes.
            var cell = output.CellSize.X;
            Assert.InRange(output.Extent.Min.X, 9.0 - cell, 9.0 + cell);
            Assert.InRange(output.Extent.Max.X, 9.1 - cell, 9.1 + cell);
            Assert.InRange(output.Extent.Min.Y, 45.0 - cell, 45.0 + cell);
            Assert.InRange(output.Extent.Max.Y, 45.1 - cell, 45.1 + cell);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // rpc.tif: sample = 50 + 50·(lon − 9)/0.05, line = 50 − 50·(lat − 45)/0.05 + 25·h/500; over the flat 100 m DEM line 0
    // lies at 45 + 0.05·(1 + 0.5·100/500) = 45.055 (gdalwarp -rpc -to RPC_DEM: 45.0555).
    [Fact]
    public void UseRpc_PlacesTheRasterOverTheDem()
    {
        var folder = Directory.CreateTempSubdirectory("rpc");
        try
        {
            var input = Path.Combine(folder.FullName, "rpc.tif");
            var dem = Path.Combine(folder.FullName, "dem.tif");
            // Builds the 20 coefficients of one RPC polynomial as space-separated,
            // invariant-culture text, all 0 except the given indices. In RPC term order, index 0
            // is the constant, 1 longitude, 2 latitude and 3 height. So SAMP_NUM (1, 1) and
            // LINE_NUM (2, -1), (3, 0.5), with denominators of 1, give the formula above in
            // normalised units.
            string coeffs(params (int Index, double Value)[] set) =>
                string.Join(" ", Enumerable.Range(0, 20).Select(i => set.Where(s => s.Index == i).Select(s => s.Value).FirstOrDefault()
                    .ToString(System.Globalization.CultureInfo.InvariantCulture)));
            // The items go into GDAL's RPC metadata domain of the new GeoTIFF, which gets no
            // geotransform.
            using (var driver = Gdal.GdalGetDriverByName("GTiff"))
            using (var created = driver.Create(input, 100, 100, 1, GDALDataType.GDT_Byte, null))
                foreach (var (key, value) in new[] {
                    ("LAT_OFF", "45"), ("LONG_OFF", "9"), ("LAT_SCALE", "0.05"), ("LONG_SCALE", "0.05"), ("LINE_OFF", "50"), ("SAMP_OFF", "50"),
                    ("LINE_SCALE", "50"), ("SAMP_SCALE", "50"), ("HEIGHT_OFF", "0"), ("HEIGHT_SCALE", "500"),
                    ("SAMP_NUM_COEFF", coeffs((1, 1))), ("LINE_NUM_COEFF", coeffs((2, -1), (3, 0.5))),
                    ("SAMP_DEN_COEFF", coeffs((0, 1))), ("LINE_DEN_COEFF", coeffs((0, 1))) })
                    created.SetMetadataItem(key, value, "RPC");
            // The DEM has 40 x 40 cells of 0.01° from (8.8, 44.8), covering 8.8 to 9.2 east and
            // 44.8 to 45.2 north around the image. Every cell is set to 100 m.
            using (var raster = RasterCreator.CreateRaster(dem, new RasterInformation(40, 40, RasterPixelType.PT_FLOAT, -9999, 1, new DVector2(8.8, 44.8),
                new DVector2(0.01, 0.01), GDALSpatRef.CreateFromEpsg(4326)), RasterCreationOptions.Optimal))
                raster[0].SetAllTo(ProcessInfo.NoDialog, 100, true);

            var output = reproject(input, "--userpc", "--rpcdem", dem);

            Assert.InRange(output.Extent.Max.Y, 45.055 - output.CellSize.Y, 45.055 + output.CellSize.Y);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // An image's RPT sidecar gives its corners for the 1A transform and extent, in the order UL, UR, LR, LL of the IMD
    // sidecar and of the raster corners they are paired with.
    [Fact]
    public void RptSidecar_CornersReadInOrderULURLRLL()
    {
        // Only the RPT sidecar is written: tif[..^3] keeps the name up to and including the dot,
        // so a.tif gives a.RPT.
        var tif = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tif");
        File.WriteAllLines(tif[..^3] + "RPT", ["Top left corner Lat/Long: 48.2 11.1", "Top right corner Lat/Long: 48.2 11.4",
            "Bottom right corner Lat/Long: 48.0 11.4", "Bottom left corner Lat/Long: 48.0 11.1"]);

        Assert.True(QUARONEX.LibGo.Data.Raster.MetaData.A1Helpers.readRPTfile(tif, out var c, null));
        // Each line gives latitude then longitude. The corners come back as X = longitude and Y =
        // latitude, in the file's order UL, UR, LR, LL.
        Assert.Equal([(11.1, 48.2), (11.4, 48.2), (11.4, 48.0), (11.1, 48.0)], c.Select(v => (v.X, v.Y)));
    }
}
