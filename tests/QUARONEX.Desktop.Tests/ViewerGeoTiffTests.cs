using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;

/// <summary>
/// GeoTIFFs added in the running CyraVel through the Add Layers command (the manager call it makes with the chosen
/// files). A single-band one is drawn with the defaults a new layer takes, not all black. And
/// one with RPC tags is placed by its RPC over a DEM layer.
/// </summary>
[Collection("Viewer")]
public class ViewerGeoTiffTests(ViewerFixture viewer)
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
            var map = ViewerTestHelpers.Draw(viewer, viewer.Viewer.RasterLayers.Single().ProjectedLevels.FullRasterInfo.Extent, 50, 50);
            foreach (var (x, height) in new[] { (12, 184), (37, 359) })
            {
                var grey = (int)Math.Round((height - 100) * 255 / 343.0);
                var drawn = map[x, 25];
                Assert.True(Math.Abs(drawn.R - grey) <= 3 && drawn.G == drawn.R && drawn.B == drawn.R && drawn.A == 255,
                    $"column {x} (height {height}): expected grey {grey}, drawn {drawn}");
            }
        });
    }

    // rpc.tif (100 x 100, RPC tags, no geotransform, values rising 2 a column from 50): sample =
    // 50 + 50·(lon − 9)/0.05 and line = 50 − 50·(lat − 45)/0.05 + 25·h/500. Over a flat 100 m DEM (EPSG:4326, the map's
    // reference system) line 0 lies at 45.055 and sample 0 at 8.95.
    [Fact]
    public unsafe void RpcGeoTiffIsPlacedOverTheDem()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        var dir = Directory.CreateTempSubdirectory("cv44").FullName;
        var rpc = Path.Combine(dir, "rpc.tif");
        var dem = Path.Combine(dir, "dem.tif");
        string coeffs(params (int Index, double Value)[] set) =>
            string.Join(" ", Enumerable.Range(0, 20).Select(i => set.Where(s => s.Index == i).Select(s => s.Value).FirstOrDefault()
                .ToString(System.Globalization.CultureInfo.InvariantCulture)));
        using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("GTiff"))
        {
            using (var created = driver.Create(rpc, 100, 100, 1, OSGeo.GDAL.GDALDataType.GDT_Byte, null))
            {
                foreach (var (key, value) in new[] {
                    ("LAT_OFF", "45"), ("LONG_OFF", "9"), ("LAT_SCALE", "0.05"), ("LONG_SCALE", "0.05"), ("LINE_OFF", "50"), ("SAMP_OFF", "50"),
                    ("LINE_SCALE", "50"), ("SAMP_SCALE", "50"), ("HEIGHT_OFF", "0"), ("HEIGHT_SCALE", "500"),
                    ("SAMP_NUM_COEFF", coeffs((1, 1))), ("LINE_NUM_COEFF", coeffs((2, -1), (3, 0.5))),
                    ("SAMP_DEN_COEFF", coeffs((0, 1))), ("LINE_DEN_COEFF", coeffs((0, 1))) })
                    created.SetMetadataItem(key, value, "RPC");
                fixed (byte* p = Enumerable.Range(0, 100 * 100).Select(i => (byte)(50 + 2 * (i % 100))).ToArray())
                    created.GetRasterBand(1).WriteRaster(0, 0, 100, 100, (IntPtr)p, 100, 100, OSGeo.GDAL.GDALDataType.GDT_Byte, 0, 0);
            }
            using (var created = driver.Create(dem, 40, 40, 1, OSGeo.GDAL.GDALDataType.GDT_Float32, null))
            {
                created.SetSpatialRef(QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(4326).OsrSpatialReference);
                created.SetGeoTransform([8.8, 0.01, 0, 45.2, 0, -0.01]);
                fixed (float* p = Enumerable.Repeat(100f, 40 * 40).ToArray())
                    created.GetRasterBand(1).WriteRaster(0, 0, 40, 40, (IntPtr)p, 40, 40, OSGeo.GDAL.GDALDataType.GDT_Float32, 0, 0);
            }
        }
        viewer.Run(() =>
        {
            viewer.Viewer.CloseWithoutAsking = true;
            try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
            finally { viewer.Viewer.CloseWithoutAsking = false; }
            viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, dem);
            viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, rpc);
            var demLayer = viewer.Viewer.RasterLayers.Single(l => l.Name == "dem");
            var rpcLayer = viewer.Viewer.RasterLayers.Single(l => l.Name == "rpc");
            Assert.True(rpcLayer.GetPropBag()![nameof(RasterLayer.UseRpc)].Browsable);
            rpcLayer.UseRpc = true;
            rpcLayer.RpcDem = new LayerGuid(demLayer);

            Assert.Equal(4326, viewer.Viewer.SpatialReference.GetEPSG());
            var extent = rpcLayer.GetMapExtent(null);
            var cell = rpcLayer.ProjectedLevels.FullRasterInfo.CellSize.X;
            Assert.InRange(extent.Max.Y, 45.055 - cell, 45.055 + cell);
            Assert.InRange(extent.Min.X, 8.95 - cell, 8.95 + cell);
            // the image over the DEM: its east-west ramp drawn across the layer's extent
            var map = ViewerTestHelpers.Draw(viewer, extent, 20, 20);
            Assert.True(map[2, 10].R < map[10, 10].R && map[10, 10].R < map[17, 10].R, $"drawn {map[2, 10]}, {map[10, 10]}, {map[17, 10]}");
        });
    }
}
