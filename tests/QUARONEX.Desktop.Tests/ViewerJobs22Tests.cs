using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;

/// <summary>
/// Issue 22, viewer jobs 5 to 9 in the running CyraVel: projects, adding data, navigation. The file dialogs' OK
/// paths are the manager calls each command makes with the chosen file name.
/// </summary>
[Collection("Viewer")]
public class ViewerJobs22Tests(ViewerFixture viewer)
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

    // Job 5: a project saved with a layer, its transparency and an extent reopens with all three after File > New.
    [Fact]
    public void SavedProjectReopensWithLayerSymbologyAndExtent()
    {
        var folder = Directory.CreateTempSubdirectory("cv22");
        var json = WritePoints(folder.FullName);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
            m.FeatureLayers.Single().LayerTransparency = 40;
            m.SetMapExtent(new Extent(9, 49, 13, 53), Map());
            var saved = Map().MapInfo.Extent;
            var path = Path.Combine(folder.FullName, "p" + m.ProjectExtension);
            m.SaveProjectAs(path);
            Assert.True(File.Exists(path));

            NewProject();
            Assert.Empty(m.FeatureLayers);

            m.LoadProject(path);
            var layer = m.FeatureLayers.Single();
            Assert.Equal(2, layer.FeatureTable.Rows.Count);
            Assert.Equal(40, layer.LayerTransparency);
            // the saved extent comes back fitted into the new viewer window: same centre
            Assert.Equal(saved.Center.X, Map().MapInfo.Extent.Center.X, 1e-6);
            Assert.Equal(saved.Center.Y, Map().MapInfo.Extent.Center.Y, 1e-6);
        });
    }

    // Job 5, harmless mistake: opening a project file that does not exist leaves no project and one map viewer.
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

    // Job 7: zoom in by a click (factor 1.5 keeps the clicked place), zoom out, last and next extent, full extent,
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

    // Job 6 through the GDAL bridge: a shapefile created without attribute fields (the driver adds its own "FID"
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
