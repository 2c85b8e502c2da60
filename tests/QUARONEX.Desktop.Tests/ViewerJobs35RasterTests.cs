using QUARONEX.LibViewer;
using QUARONEX.LibViewer.MapCommands;

/// <summary>
/// Issue 35, item 1 in the running CyraVel: a single-band GeoTIFF added through the Add Layers command (the manager
/// call it makes with the chosen file) is drawn with the defaults a new layer takes, not all black.
/// </summary>
[Collection("Viewer")]
public class ViewerJobs35RasterTests(ViewerFixture viewer)
{
    // A 50 x 50 Int32 DEM (UTM 33N, 10 m cells) rising 7 a column from 100 to 443, drawn one map pixel a cell: the
    // new layer's colour ramp "gray" stretches the heights over its range, so column 12 (184) is a dark grey and
    // column 37 (359) a light one.
    [Fact]
    public unsafe void SingleBandGeoTiffIsDrawnInGrey()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        var tif = Path.Combine(Directory.CreateTempSubdirectory("cv35").FullName, "dem.tif");
        var heights = new int[50 * 50];
        for (int i = 0; i < heights.Length; i++)
            heights[i] = 100 + 7 * (i % 50);
        using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("GTiff"))
        using (var created = driver.Create(tif, 50, 50, 1, OSGeo.GDAL.GDALDataType.GDT_Int32, null))
        {
            created.SetSpatialRef(QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(32633).OsrSpatialReference);
            created.SetGeoTransform([500000, 10, 0, 5000000, 0, -10]);
            fixed (int* p = heights)
                created.GetRasterBand(1).WriteRaster(0, 0, 50, 50, (IntPtr)p, 50, 50, OSGeo.GDAL.GDALDataType.GDT_Int32, 0, 0);
        }
        viewer.Run(() =>
        {
            viewer.Viewer.CloseWithoutAsking = true;
            try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
            finally { viewer.Viewer.CloseWithoutAsking = false; }
            viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, tif);
            var map = Jobs25.Draw(viewer, viewer.Viewer.RasterLayers.Single().ProjectedLevels.FullRasterInfo.Extent, 50, 50);
            foreach (var (x, height) in new[] { (12, 184), (37, 359) })
            {
                var grey = (int)Math.Round((height - 100) * 255 / 343.0);
                var drawn = map[x, 25];
                Assert.True(Math.Abs(drawn.R - grey) <= 3 && drawn.G == drawn.R && drawn.B == drawn.R && drawn.A == 255,
                    $"column {x} (height {height}): expected grey {grey}, drawn {drawn}");
            }
        });
    }
}
