using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.MapTools;

/// <summary>
/// In the running CyraVel: the 3D viewer opened by its Start 3D Viewer command over a GeoTIFF DEM that the test makes, with a raster and a polygon layer draped on the
/// terrain, a 3D point drawn with ModuleView3D's 3D point tool (the graphics point symbology's 3D point symbol) and a
/// label added with its 3D Label tool.
/// </summary>
[Collection("Viewer")]
public sealed class Viewer3DTerrainTests(ViewerFixture viewer)
{
    /// <summary>
    /// A 40 x 40 GeoTIFF DEM (UTM 32, 10 m cells from (500000, 5000400)) rising as a plane, 100 + 2 per column + 1 per
    /// row, used as the DEM; an RGB GeoTIFF and a GeoJSON polygon over it draped (texture-checked). The 3D point tool
    /// clicked at the DEM's centre adds a point layer drawn in 3D. Start 3D Viewer opens the 3D panel; the 3D Label
    /// tool clicked at cell (20, 10) adds no layer when its prompt is cancelled, and a text layer with the text typed.
    /// After its frames have loaded the terrain tiles, the session's ground height at the centre of cell (10, 20) is
    /// that cell's 140; the 3D view's pick straight down at cell (20, 10) hits the label, which stands at the eye height
    /// above the ground there; the DEM surface carries the map texture of the draped layers; the frame read back from
    /// the render target shows the ground, where the view projects it, in the raster's red outside the polygon and in
    /// the polygon's blue fill inside it.
    /// </summary>
    [Fact]
    public unsafe void Start3DViewerShowsTheDemWithDrapedLayersA3DPointAndA3DLabel()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        var folder = Directory.CreateTempSubdirectory("cv34t").FullName;
        string dem = WriteTiff(Path.Combine(folder, "dem.tif"), 1, OSGeo.GDAL.GDALDataType.GDT_Float32, (b, x, y) => 100 + 2 * x + y);
        string image = WriteTiff(Path.Combine(folder, "image.tif"), 3, OSGeo.GDAL.GDALDataType.GDT_Byte, (b, x, y) => b == 0 ? 200 : 40);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            m.OtherSettings.PromptGraphicsLayerName = false;
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, dem, image);
            var demLayer = m.AllLayers.OfType<RasterLayer>().Single(l => l.DataSource.EndsWith("dem.tif"));
            var imageLayer = m.AllLayers.OfType<RasterLayer>().Single(l => l != demLayer);
            demLayer.UseAsDem = true; // as the settings' DEM tab classifies it
            var polygons = ViewerTestHelpers.AddPolygons(viewer, Path.Combine(folder, "area.geojson"), ("area", 1, 500100, 5000100, 500300, 5000300));
            polygons.Symbology.FillBrush = FillBrush.CreateSolid("blue", null, Color.Blue); // not the layer's random colour
            polygons.ReCreateSubLayers();
            var map = viewer.Viewer.MapControls.OfType<MapControl>().First();
            m.SetMapExtent(new Extent(500000, 5000000, 500400, 5000400), map);

            // ModuleView3D's 3D point tool, clicked in the map at the DEM's centre
            var pointTool = m.ArrangeableCommands.Values.OfType<CreatePoint3DTool>().First();
            pointTool.OnClick(null, EventArgs.Empty);
            map.MapInfo.MapToPixel(new DVector2(500200, 5000200), out int px, out int py);
            pointTool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
            pointTool.OnMouseUp(map, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
            var point = m.AllLayers.OfType<PointLayer>().Single();

            // Start 3D Viewer on Wine's own Direct3D 11 (Viewer3DMultiUserTests.Open3DViewer): Wine 8 makes DXVK no
            // Vulkan surface for the 3D view, a child window, so the class runs without DXVK (tests/desktop-tests.sh)
            var session = Viewer3DMultiUserTests.Open3DViewer(viewer);
            Assert.True(session.DockableView3DForm.Visible);
            // the raster and the polygons draped on the terrain, as their texture check boxes in the 3D layer tree do
            session.Viewer.SetCheckedTexture(imageLayer, true);
            session.Viewer.SetCheckedTexture(polygons, true);
            Assert.True(point.IsRendered(session.LayerNodeStates), "the 3D point is not drawn in the 3D viewer");
            // ModuleView3D's 3D Label tool clicked at cell (20, 10) (ground 150): its prompt cancelled adds no layer,
            // "Peak" typed into it adds the label
            var labelTool = m.ArrangeableCommands.Values.OfType<CreateLabel3DTool>().First();
            foreach (string? text in new[] { null, "Peak" })
            {
                Ui.WhenShown<QUARONEX.LibGo.WinForms.Forms.GetStringForm>(form =>
                {
                    Ui.Find<TextBox>(form, "textBoxString").Text = text ?? "";
                    Ui.Find<Button>(form, text == null ? "btnCancel" : "btnOK").PerformClick();
                });
                ViewerGraphicsTests.Sketch(labelTool, map, (500205, 5000295));
                Ui.Rethrow();
                Assert.Equal(text == null ? 0 : 1, m.AllLayers.OfType<TextLayer>().Count());
            }

            // frames until the terrain tiles are loaded (the content loader works on its own thread)
            var view = session.Views[3];
            double height = double.NaN;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!session.TryGetApproxHeightGround(view, new DVector2(500105, 5000195), out height))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "no terrain under the DEM's cell within 60 s of frames");
                session.Viewer.RequestRender();
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Equal(140, height, 0.5);
            // the label in the 3D scene: the 3D view's pick straight down at its cell hits it, at the eye height above
            // the ground the view has there
            var hit = session.UserInput.getObjectAt(IntersectMode.Approx, new QUARONEX.LibViewer.View3D.Helpers.DRay(
                new DVector3(500205, 5000295, 1000), new DVector3(0, 0, -2000)), out _);
            var label = Assert.IsType<TextLayer>(hit);
            Assert.Equal("Peak", label.Name);
            Assert.True(session.TryGetApproxHeightGround(view, new DVector2(500205, 5000295), out double labelGround));
            Assert.Equal(new DVector2(500205, 5000295), label.Point3D.getVec2());
            Assert.Equal(labelGround + m.ViewingSettings.EyeHeight, label.Point3D.Z, 0.5);
            Assert.NotNull(session.DemMosaic.DemSurface.GetRenderedTextureDrawable());
            for (int i = 0; i < 10; i++)
            {
                session.Viewer.RequestRender();
                Application.DoEvents();
                Thread.Sleep(50);
            }

            // the last frame, where the view projects the ground: the draped raster's red (200, 40, 40) outside the
            // polygon, the polygon's blue inside it
            using var context = session.Content.TryGetImmediateContext();
            Assert.NotNull(context);
            using var frame = session.RenderOutput.SaveRenderTargetToBitmap(context.Context);
            string shot = Environment.GetEnvironmentVariable("QUARONEX_TEST_3D_SCREENSHOT") ?? Path.Combine(folder, "3d.png");
            frame.Save(shot);
            Color At(double x, double y)
            {
                Assert.True(session.TryGetApproxHeightGround(view, new DVector2(x, y), out double ground));
                var at = view.Project(session.Transform.getLocalFromWorld(view.vOrigin, new DVector3(x, y, ground)));
                return frame.GetPixel((int)at.X, (int)at.Y);
            }
            int Diff(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B);
            Color raster = At(500050, 5000350), inside = At(500250, 5000150);
            Assert.True(Diff(raster, Color.FromArgb(200, 40, 40)) < 60, $"the terrain outside the polygon is {raster} ({shot})");
            Assert.True(Diff(inside, Color.Blue) < 60, $"the terrain inside the polygon is {inside} ({shot})");
        });
    }

    /// <summary>A 40 x 40 GeoTIFF in UTM 32 (EPSG:32632), 10 m cells from (500000, 5000400); value(band, x, y).</summary>
    private static unsafe string WriteTiff(string path, int bands, OSGeo.GDAL.GDALDataType type, Func<int, int, int, double> value)
    {
        using var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("GTiff");
        using var created = driver.Create(path, 40, 40, bands, type, null);
        created.SetSpatialRef(QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference);
        created.SetGeoTransform([500000, 10, 0, 5000400, 0, -10]);
        var values = new double[40 * 40];
        for (int b = 0; b < bands; b++)
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = value(b, i % 40, i / 40);
            fixed (double* p = values)
                created.GetRasterBand(b + 1).WriteRaster(0, 0, 40, 40, (IntPtr)p, 40, 40, OSGeo.GDAL.GDALDataType.GDT_Float64, 0, 0);
        }
        return path;
    }
}
