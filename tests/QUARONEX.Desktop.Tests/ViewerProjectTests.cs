using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;

/// <summary>
/// In the running CyraVel: projects, adding data, navigation. The file dialogs' OK
/// paths are the manager calls each command makes with the chosen file name.
/// </summary>
[Collection("Viewer")]
public class ViewerProjectTests(ViewerFixture viewer)
{
    private static string WritePoints(string folder)
    {
        var path = Path.Combine(folder, "pts.geojson");
        File.WriteAllText(path, """
            {"type":"FeatureCollection","features":[
            {"type":"Feature","properties":{"name":"A"},"geometry":{"type":"Point","coordinates":[10.0,50.0]}},
            {"type":"Feature","properties":{"name":"B"},"geometry":{"type":"Point","coordinates":[12.0,52.0]}}]}
            """);
        return path;
    }

    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private MapControl Map() => viewer.Viewer.MapControls.OfType<MapControl>().First();

    /// <summary>File > New, as the user clicks it; what an earlier test left is dropped without the save question.</summary>
    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { Command<NewProjectCommand>().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    private static void AssertExtent(Extent expected, Extent actual, double tolerance = 1e-6)
    {
        Assert.Equal(expected.Min.X, actual.Min.X, tolerance);
        Assert.Equal(expected.Min.Y, actual.Min.Y, tolerance);
        Assert.Equal(expected.Max.X, actual.Max.X, tolerance);
        Assert.Equal(expected.Max.Y, actual.Max.Y, tolerance);
    }

    // A project saved with a layer, its transparency and an extent reopens with all three after File > New;
    // a raster layer beside it (its time stamp unset) comes back without an import error logged.
    [Fact]
    public void SavedProjectReopensWithLayerSymbologyAndExtent()
    {
        var folder = Directory.CreateTempSubdirectory("cv22");
        var json = WritePoints(folder.FullName);
        var raster = ViewerTestHelpers.WriteRaster(Path.Combine(folder.FullName, "r.rale"), (b, x, y) => x, x0: 9, y0: 53, spatRef: QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsWgs84);
        var log = Path.Combine(folder.FullName, "errors.log");
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json, raster);
            m.FeatureLayers.Single().LayerTransparency = 40;
            m.SetMapExtent(new Extent(9, 49, 13, 53), Map());
            var saved = Map().MapInfo.Extent;
            var path = Path.Combine(folder.FullName, "p" + m.ProjectExtension);
            m.SaveProjectAs(path);
            Assert.True(File.Exists(path));

            NewProject();
            Assert.Empty(m.FeatureLayers);

            using (var errors = new QUARONEX.LibGo.Helpers.FileLogWriter(log, false, false, false, null, Microsoft.Extensions.Logging.LogLevel.Error))
            {
                QUARONEX.LibGo.Helpers.GlobalLog.AddLogger(errors);
                try { m.LoadProject(path); }
                finally { QUARONEX.LibGo.Helpers.GlobalLog.RemoveLogger(errors); }
            }
            Assert.False(File.Exists(log), File.Exists(log) ? File.ReadAllText(log) : null);
            Assert.Single(m.RasterLayers);
            var layer = m.FeatureLayers.Single();
            Assert.Equal(2, layer.FeatureTable.Rows.Count);
            Assert.Equal(40, layer.LayerTransparency);
            // the saved extent comes back fitted into the new viewer window: same centre
            Assert.Equal(saved.Center.X, Map().MapInfo.Extent.Center.X, 1e-6);
            Assert.Equal(saved.Center.Y, Map().MapInfo.Extent.Center.Y, 1e-6);
        });
    }

    // Harmless mistake: opening a project file that does not exist leaves no project and one map viewer.
    [Fact]
    public void MissingProjectFileLeavesNoProject()
    {
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.LoadProject(Path.Combine(Path.GetTempPath(), "cv22-missing" + m.ProjectExtension));
            Assert.Null(m.Project);
            Assert.Single(m.MapControls.OfType<MapControl>());
        });
    }

    // Zoom in by a click (factor 1.5 keeps the clicked place), zoom out, last and next extent, full extent,
    // go to (centre moved, size kept) and the map scale box.
    [Fact]
    public void NavigationCommandsSetTheExpectedExtents()
    {
        var folder = Directory.CreateTempSubdirectory("cv22");
        var json = WritePoints(folder.FullName);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
            var mc = Map();
            m.SetMapExtent(new Extent(9, 49, 13, 53), mc);
            var start = mc.MapInfo.Extent;
            Assert.Equal(1.5, m.OtherSettings.ZoomFactor);

            // zoom in: a click at pixel (100, 80); the map place under it stays, the extent shrinks by 1.5
            var clicked = mc.MapInfo.PixelToMap(100, 80);
            var click = new MouseEventArgs(MouseButtons.Left, 1, 100, 80, 0);
            var zoomIn = Command<ZoomInTool>();
            zoomIn.OnMouseDown(mc, click);
            zoomIn.OnMouseUp(mc, click);
            var zoomed = mc.MapInfo.Extent;
            Assert.Equal(start.Diag.X / 1.5, zoomed.Diag.X, 1e-6);
            Assert.Equal(start.Diag.Y / 1.5, zoomed.Diag.Y, 1e-6);
            Assert.Equal(clicked.X, mc.MapInfo.PixelToMap(100, 80).X, 1e-6);
            Assert.Equal(clicked.Y, mc.MapInfo.PixelToMap(100, 80).Y, 1e-6);

            // zoom out at the same pixel: back to the start
            var zoomOut = Command<ZoomOutTool>();
            zoomOut.OnMouseDown(mc, click);
            zoomOut.OnMouseUp(mc, click);
            AssertExtent(start, mc.MapInfo.Extent);

            // last extent: the zoomed one; next extent: the start again
            Command<LastExtentCommand>().OnClick(null, EventArgs.Empty);
            AssertExtent(zoomed, mc.MapInfo.Extent);
            Command<NextExtentCommand>().OnClick(null, EventArgs.Empty);
            AssertExtent(start, mc.MapInfo.Extent);

            // full extent: both points (10 50, 12 52) in view, centred on 11 51
            Command<ZoomToFullExtentCommand>().OnClick(null, EventArgs.Empty);
            var full = mc.MapInfo.Extent;
            Assert.True(full.Min.X <= 10 && full.Min.Y <= 50 && full.Max.X >= 12 && full.Max.Y >= 52);
            Assert.Equal(11, full.Center.X, 1e-6);
            Assert.Equal(51, full.Center.Y, 1e-6);

            // go to 11.5 50.5: the extent is centred there with its size kept
            Ui.WhenShown<QUARONEX.LibViewer.Forms.GoToForm>(form =>
            {
                Ui.Find<RadioButton>(form, "radioButton_gepgraphic").Checked = true;
                Ui.Find<RadioButton>(form, "radioButton_DD").Checked = true;
                Ui.Find<MaskedTextBox>(form, "maskedTextBox_X").Text = "11.5";
                Ui.Find<MaskedTextBox>(form, "maskedTextBox_Y").Text = "50.5";
                Ui.Find<Button>(form, "button_goto").PerformClick();
                form.Close();
            });
            Command<GotoCommand>().OnClick(null, EventArgs.Empty);
            Application.DoEvents();
            for (var i = 0; i < 100 && Application.OpenForms.OfType<QUARONEX.LibViewer.Forms.GoToForm>().Any(); i++)
            {
                Thread.Sleep(20);
                Application.DoEvents();
            }
            Ui.Rethrow();
            Assert.Equal(11.5, mc.MapInfo.Extent.Center.X, 1e-6);
            Assert.Equal(50.5, mc.MapInfo.Extent.Center.Y, 1e-6);
            Assert.Equal(full.Diag.X, mc.MapInfo.Extent.Diag.X, 1e-6);

            // map scale: 1:25000 picked in the tool bar's scale box
            var scaleBox = viewer.Manager.GetToolStripPanels().SelectMany(p => p.Controls.OfType<ToolStrip>())
                .SelectMany(t => t.Items.OfType<ToolStripComboBox>()).First(c => c.Items.OfType<QUARONEX.LibViewer.Rendering.MapScale>().Any());
            scaleBox.SelectedItem = scaleBox.Items.OfType<QUARONEX.LibViewer.Rendering.MapScale>().Single(s => s.Scale == 25000);
            Assert.Equal(25000, mc.MapScale, 1e-3);
        });
    }

    private IEnumerable<BaseCommand> AllCommands() =>
        (IEnumerable<BaseCommand>)typeof(MapViewerManager).GetField("MapCommands", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(viewer.Viewer)!;

    // Save As moves the project to a second file and puts it first in the recent list; Open Recent (the
    // dialog's recent tab) and a user template (the templates tab) reopen the layer; Pack and Go writes a .cmp
    // container that opens with the layer.
    [Fact]
    public void SaveAsRecentTemplateAndPackAndGo()
    {
        var folder = Directory.CreateTempSubdirectory("cv22");
        var json = WritePoints(folder.FullName);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
            string first = Path.Combine(folder.FullName, "first" + m.ProjectExtension), second = Path.Combine(folder.FullName, "second" + m.ProjectExtension);
            m.SaveProjectAs(first);
            m.SaveProjectAs(second);
            Assert.Equal(second, m.Project.FilePath);
            Assert.True(File.Exists(second));
            Assert.Equal([second, first], m.GetRecentProjects(false).Take(2));

            NewProject();
            Ui.WhenShown<QUARONEX.LibViewer.Forms.OpenProjectForm>(form =>
            {
                var tabs = Ui.Find<TabControl>(form, "tabControl1");
                tabs.SelectedTab = tabs.TabPages["tabPage_recent"];
                Ui.Find<ListBox>(form, "listBox_recent").SelectedIndex = 0;
                Ui.Find<Button>(form, "button_OK").PerformClick();
            });
            Command<OpenRecentProjectCommand>().OnClick(null, EventArgs.Empty);
            Ui.Rethrow();
            Assert.Equal(second, m.Project.FilePath);
            Assert.Equal(2, m.FeatureLayers.Single().FeatureTable.Rows.Count);

            var templates = Path.Combine(m.AppConfig.UserFolderPath, "ProjectTemplates");
            Directory.CreateDirectory(templates);
            var template = Path.Combine(templates, "cv22-points" + m.ProjectExtension);
            m.SaveProjectAs(template);
            NewProject();
            try
            {
                Ui.WhenShown<QUARONEX.LibViewer.Forms.OpenProjectForm>(form =>
                {
                    var tabs = Ui.Find<TabControl>(form, "tabControl1");
                    Assert.Same(tabs.TabPages["tabPage_templates"], tabs.SelectedTab);
                    var list = Ui.Find<ListBox>(form, "listBoxTemplates");
                    list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(i => i.ToString()!.Contains("cv22-points"));
                    Ui.Find<Button>(form, "button_OK").PerformClick();
                });
                Command<OpenProjectTemplatesCommand>().OnClick(null, EventArgs.Empty);
                Ui.Rethrow();
                Assert.Equal(2, m.FeatureLayers.Single().FeatureTable.Rows.Count);
            }
            finally
            {
                File.Delete(template);
            }

            AllCommands().OfType<PackAndGoCommand>().Single().OnClick(null, EventArgs.Empty);
            var pack = Application.OpenForms.OfType<QUARONEX.LibViewer.Forms.PackAndGoForm>().Single();
            Ui.Find<TextBox>(pack, "textBoxOutput").Text = folder.FullName;
            Ui.Find<TextBox>(pack, "textBoxName").Text = "packed";
            Ui.Find<Button>(pack, "buttonOK").PerformClick();
            pack.Close();
            var container = Path.Combine(folder.FullName, "packed.cmp");
            Assert.True(File.Exists(container));
            NewProject();
            m.LoadProject(container);
            Assert.Equal(2, m.FeatureLayers.Single().FeatureTable.Rows.Count);
        });
    }

    /// <summary>One 10 x 10 square (0..10) as GeoJSON, filled red.</summary>
    private static string WriteSquare(string path, params int[] lefts) =>
        WriteText(path, "{\"type\":\"FeatureCollection\",\"features\":[" + string.Join(",", lefts.Select(l =>
            $"{{\"type\":\"Feature\",\"properties\":{{\"n\":{l}}},\"geometry\":{{\"type\":\"Polygon\",\"coordinates\":[[[{l},0],[{l + 10},0],[{l + 10},10],[{l},10],[{l},0]]]}}}}")) + "]}");

    private static string WriteText(string path, string text)
    {
        File.WriteAllText(path, text);
        return path;
    }

    private unsafe System.Drawing.Color DrawnAt(Extent extent, int width, int height, int x, int y)
    {
        var info = new QUARONEX.LibGo.Drawing.Vector.DrawMapInfo(extent, width, height, viewer.Viewer.SpatialReference, extent, 96f);
        using var target = QUARONEX.LibViewer.Rendering.DrawMapHelpers.DrawMapToBitmap(QUARONEX.LibViewer.Rendering.DrawMapSettings.CreateDefault(Map(), false), info, true, false);
        using var data = target.Bitmap.GetData(System.Drawing.Imaging.ImageLockMode.ReadOnly);
        byte* p = data.DataPointer + y * data.Stride + x * 4;
        return System.Drawing.Color.FromArgb(p[2], p[1], p[0]);
    }

    // Pan (a drag of 30 px right and 20 px up keeps the grabbed place under the mouse), toggle, flicker,
    // transparency and swipe on the layer picked in the layer effects box, seen in the drawn map, and reload layers
    // (the file on disk gained a second square at 20..30).
    [Fact]
    public void PanLayerEffectsAndReload()
    {
        var folder = Directory.CreateTempSubdirectory("cv22");
        var json = WriteSquare(Path.Combine(folder.FullName, "square.geojson"), 0);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
            var layer = m.FeatureLayers.OfType<QUARONEX.LibViewer.Layer.FeatureLayer>().Single();
            layer.Symbology.FillBrush = QUARONEX.LibGo.Drawing.Vector.FillBrush.CreateSolid("red", null, System.Drawing.Color.Red);
            var mc = Map();
            m.SetMapExtent(new Extent(0, 0, 10, 10), mc);
            var square = new Extent(0, 0, 10, 10);

            // pan
            var start = mc.MapInfo.Extent;
            var grabbed = mc.MapInfo.PixelToMap(100, 80);
            var pan = Command<PanTool>();
            pan.OnMouseDown(mc, new MouseEventArgs(MouseButtons.Left, 1, 100, 80, 0));
            pan.OnMouseMove(mc, new MouseEventArgs(MouseButtons.Left, 0, 130, 60, 0));
            pan.OnMouseUp(mc, new MouseEventArgs(MouseButtons.Left, 1, 130, 60, 0));
            Assert.Equal(grabbed.X, mc.MapInfo.PixelToMap(130, 60).X, 1e-6);
            Assert.Equal(grabbed.Y, mc.MapInfo.PixelToMap(130, 60).Y, 1e-6);
            Assert.Equal(start.Diag.X, mc.MapInfo.Extent.Diag.X, 1e-6);
            m.SetMapExtent(square, mc);

            // the layer effects work on the layers picked in their box
            var select = Command<FlickerLayerComboBoxCommand>();
            select.SelectedLayers = [layer];
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), DrawnAt(square, 10, 10, 5, 5).ToArgb());

            var toggle = Command<LayerToggleCommand>();
            toggle.OnClick(null, EventArgs.Empty);
            Assert.False(mc.IsChecked(layer));
            Assert.Equal(System.Drawing.Color.White.ToArgb(), DrawnAt(square, 10, 10, 5, 5).ToArgb());
            toggle.OnClick(null, EventArgs.Empty);
            Assert.True(mc.IsChecked(layer));

            // flicker every 200 ms: the layer goes off (or on) while it runs (5 s at most on a busy machine); the second
            // click stops it
            var flicker = Command<LayerFlickerCommand>();
            var strip = new ToolStrip();
            flicker.AddGuiElements(strip);
            strip.Items.OfType<ToolStripTextBox>().Single().Text = "200";
            flicker.OnClick(null, EventArgs.Empty);
            bool flickered = false;
            for (var watch = System.Diagnostics.Stopwatch.StartNew(); !flickered && watch.ElapsedMilliseconds < 5000;)
            {
                Thread.Sleep(10);
                Application.DoEvents();
                flickered = !mc.IsChecked(layer);
            }
            flicker.OnClick(null, EventArgs.Empty);
            Assert.True(flickered);
            mc.SetChecked(layer, true);

            // transparency 50 %: red over the white background
            var transparency = Command<LayerTransparencyCommand>();
            // its popup opens at the button, so the button stands in a tool strip of the main window
            var effects = new ToolStrip();
            viewer.Manager.Form.Controls.Add(effects);
            transparency.AddGuiElements(effects);
            effects.PerformLayout();
            m.UpdateMapCommands();
            transparency.OnClick(null, EventArgs.Empty);
            var transparencyForm = Application.OpenForms.OfType<QUARONEX.LibViewer.Forms.LayerTransparencyForm>().Single();
            Ui.Find<TextBox>(transparencyForm, "textBox_value").Text = "50";
            Assert.Equal(50, layer.LayerTransparency);
            var half = DrawnAt(square, 10, 10, 5, 5);
            Assert.Equal(255, half.R);
            Assert.InRange(half.G, 120, 135);
            transparency.OnClick(null, EventArgs.Empty);
            Assert.True(transparencyForm.IsDisposed);
            layer.LayerTransparency = 0;
            viewer.Manager.Form.Controls.Remove(effects);

            // swipe from the left edge to the middle: the layer is hidden on one side of the swipe line only
            var swipe = Command<LayerSwipeTool>();
            m.UpdateMapCommands();
            int midY = mc.Height / 2;
            swipe.OnMouseDown(mc, new MouseEventArgs(MouseButtons.Left, 1, 1, midY, 0));
            swipe.OnMouseMove(mc, new MouseEventArgs(MouseButtons.Left, 0, mc.Width / 2, midY, 0));
            var swipeX = mc.MapInfo.PixelToMap(mc.Width / 2, midY).X;
            var view = mc.MapInfo.Extent;
            int w = 40, h = 40;
            var left = DrawnAt(view, w, h, (int)((Math.Max(swipeX - 1, 0.5) - view.Min.X) / view.Width * w), h / 2);
            var right = DrawnAt(view, w, h, (int)((Math.Min(swipeX + 1, 9.5) - view.Min.X) / view.Width * w), h / 2);
            Assert.NotEqual(left.ToArgb(), right.ToArgb());
            swipe.OnMouseUp(mc, new MouseEventArgs(MouseButtons.Left, 1, mc.Width / 2, midY, 0));
            Assert.Null(layer.GraphicsClipExtent);

            // reload layers (Ctrl+R): the file now holds two squares
            WriteSquare(json, 0, 20);
            AllCommands().OfType<ReloadLayersCommand>().Single().OnClick(null, EventArgs.Empty);
            Assert.Equal([0d, 20d], layer.FeatureTable.Rows.Cast<QUARONEX.LibGo.Data.Feature.FeatureRow>().Select(r => r.Geometry.Extent.Min.X).Order());
        });
    }

    // A spatial reference change whose change handler fails each time is undone once: the map is back without a
    // reference and the call returns, instead of switching back and forth until the stack overflows (the handler
    // stops failing after 10 calls, so that the run survives it).
    [Fact]
    public void FailedSpatialReferenceChangeIsUndoneOnce()
    {
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.SetSpatialReference(null);
            int calls = 0;
            SpatialReferenceChangedEventHandler fail = (_, _) => { if (++calls < 10) throw new InvalidOperationException("change refused"); };
            m.SpatialReferenceChangedEvent += fail;
            try { m.SetSpatialReference(QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsWgs84); }
            finally { m.SpatialReferenceChangedEvent -= fail; }
            Assert.Equal(2, calls);
            Assert.Null(m.SpatialReference);
        });
    }

    // Adding data through the GDAL bridge: a shapefile created without attribute fields (the driver adds its own "FID"
    // field) is added as a layer with its one point.
    [Fact]
    public void ShapefileWithoutFieldsIsAdded()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        var folder = Directory.CreateTempSubdirectory("cv22");
        var path = Path.Combine(folder.FullName, "nofields.shp");
        using (var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("ESRI Shapefile"))
        using (var created = driver.Create(path, 0, 0, 0, OSGeo.GDAL.GDALDataType.GDT_Unknown, null))
        {
            var layer = created.CreateLayer("nofields", QUARONEX.LibGo.Data.GDAL.CoordinateSystems.GDALSpatRef.CreateFromEpsg(4326).OsrSpatialReference,
                OSGeo.OGR.OGRwkbGeometryType.wkbPoint, null);
            using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            feature.SetGeometryDirectlyAndDispose(OSGeo.OGR.Ogr.GeometryCreateFromWkt("POINT (11 51)"));
            layer.CreateFeature(feature);
        }
        viewer.Run(() =>
        {
            NewProject();
            viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, path);
            var row = viewer.Viewer.FeatureLayers.Single().FeatureTable.Rows.Cast<QUARONEX.LibGo.Data.Feature.FeatureRow>().Single();
            Assert.Equal(new DVector2(11, 51), ((DPoint)row.Geometry).Vec2);
        });
    }
}
