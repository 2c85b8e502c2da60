using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// What the other classes left without a test: the DEM profile of a line drawn with the profile
/// tool, KML export and import through a graphics group's menu, and a merge refused for its empty field name.
/// </summary>
[Collection("Viewer")]
public class ViewerProfileKmlAndMergeTests(ViewerFixture viewer)
{
    /// <summary>DEMProfile's profile tool on a DEM rising 2 per metre eastward (110, 130, 150 at the pixel centres
    /// x = 5, 15, 25): two clicks near (10, 10) and (20, 10) draw the line, whose profile runs from 100 + 2 x to
    /// 100 + 2 x' over x' - x metres; the double click keeps the line as a polyline layer.</summary>
    [Fact]
    public void ProfileToolShowsTheHeightsOfTheDrawnLine()
    {
        string dir = TempDir(), asc = Path.Combine(dir, "dem.asc");
        File.WriteAllText(asc, "ncols 3\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 10\nNODATA_value -9999\n110 130 150\n110 130 150\n");
        File.WriteAllText(Path.ChangeExtension(asc, ".prj"), SpatRefHelpers.CreateFromEpsg(32633).GetSpatRefWkt());
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            NewProject();
            ISpatRef? sr = null;
            var dem = main.LoadRasterLayer(asc, "dem", null!, ref sr);
            dem.UseAsDem = true;
            main.AddLayers(dem);
            var map = main.MapControls.OfType<MapControl>().First();
            main.SetMapExtent(new Extent(0, 0, 30, 20), map);

            var form = Open<ProfileForm, ProfileTool>(viewer);
            var tool = main.ArrangeableCommands.Values.OfType<ProfileTool>().Single();
            int y = map.MapInfo.MapToPixelY(10);
            var clicks = new[] { map.MapInfo.MapToPixelX(10), map.MapInfo.MapToPixelX(20) };
            foreach (int x in clicks)
                tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            var (start, end) = (map.MapInfo.PixelToMap(clicks[0], y), map.MapInfo.PixelToMap(clicks[1], y));
            var control = Ui.Find<Control>(form, "profileControl1");
            var profile = Assert.IsType<DLine>(((ShapeElement?)control.GetType().GetField("profileShape", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(control))?.geometry);
            Assert.Equal(0, profile.Points[0].X, 6);
            Assert.Equal(100 + 2 * start.X, profile.Points[0].Y, 6);
            Assert.Equal(end.X - start.X, profile.Points[^1].X, 6);
            Assert.Equal(100 + 2 * end.X, profile.Points[^1].Y, 6);

            tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 2, clicks[1], y, 0));
            tool.OnMouseDoubleClick(map, new MouseEventArgs(MouseButtons.Left, 2, clicks[1], y, 0));
            var saved = main.GraphicsGroup.NodeAndRealSubNodes.OfType<PolylineLayer>().Single();
            Assert.Equal([start, end], ((DPolyline)saved.Geometry).Lines.Single().Points);
            form.Close();
            NewProject();
        });
    }

    /// <summary>KMLImportExport on a graphics group: its Export > to KML (the file named in the save form) writes the
    /// group's 2 x 1 degree polygon and three-point line, and its Import > from KML (the file chosen in the Open
    /// dialog) brings both back into the group with the same vertices.</summary>
    [Fact]
    public void GraphicsGroupGoesToKmlAndBack()
    {
        string kml = Path.Combine(TempDir(), "shapes.kml");
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            NewProject();
            var sr = SpatRefHelpers.GcsWgs84;
            var group = new GraphicsGroupLayer(main, "shapes");
            main.AddGraphicsLayers(group);
            var polygon = new PolygonLayer(main, "area", new DMultiPolygon(new Extent(10, 50, 12, 51), sr), main.GraphicsSymbology.PolygonSymbology.Create());
            var line = new PolylineLayer(main, "track", new DPolyline(new DLine([new DVector2(10, 50), new DVector2(10.5, 50.25), new DVector2(11, 50)], sr)), null!);
            main.AddLayersToParent(group, 0, false, polygon, line);

            Ui.WhenShown<BrowseSaveFileWithOptionForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBox_file").Text = kml;
                Ui.Find<Button>(form, "button_ok").PerformClick();
            });
            MenuItem(group, ResLibViewerStrings.to_KML).PerformClick();
            Ui.Rethrow();
            ChooseFileInDialog(kml);
            MenuItem(group, ResLibViewerStrings.from_KML).PerformClick();

            var back = group.NodeAndRealSubNodes.OfType<GraphicsElementLayer>().Except([polygon, line]).ToList();
            var extent = Assert.IsType<DMultiPolygon>(back.OfType<PolygonLayer>().Single().Geometry).Extent;
            Assert.Equal((10, 50, 12, 51), (Math.Round(extent.Min.X, 6), Math.Round(extent.Min.Y, 6), Math.Round(extent.Max.X, 6), Math.Round(extent.Max.Y, 6)));
            var path = Assert.IsType<DPolyline>(back.OfType<PolylineLayer>().Single().Geometry).Lines.Single().Points;
            Assert.Equal([(10, 50), (10.5, 50.25), (11, 50)], path.Select(p => (Math.Round(p.X, 6), Math.Round(p.Y, 6))));
            NewProject();
        });
    }

    /// <summary>MergeFeatureClasses with "create source field" ticked and no field name given: the form says "Check
    /// your input" and writes nothing.</summary>
    [Fact]
    public void MergeWithAnEmptySourceFieldNameIsRefused()
    {
        string dir = TempDir(), output = Path.Combine(dir, "merged.shp");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            NewProject();
            var zone = AddPolygons(viewer, Path.Combine(dir, "zone.geojson"), ("z1", 1, 0, 0, 25, 50));
            using var answering = AnswerMessageBoxes(messages);
            var form = Open<MergeFeatureClassesForm, MergeFeatureClassesCommand>(viewer);
            PickInDialog(zone);
            Ui.Find<Button>(form, "buttonAdd").PerformClick();
            Ui.Rethrow();
            Ui.Find<CheckBox>(form, "checkBox_CreateSourceField").Checked = true;
            Ui.Find<TextBox>(form, "textBox_SourceField").Text = "";
            Ui.Find<TextBox>(form, "textBox_output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        Assert.Equal([ResLibViewerStrings.Check_your_input_], messages);
        Assert.False(File.Exists(output));
    }

    /// <summary>File > New; what a test left is dropped without the save question.</summary>
    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    /// <summary>The item named text of the layer's context menu, as a right click on the layer shows it.</summary>
    private ToolStripItem MenuItem(BaseLayer layer, string text)
        => ViewerPrintAndExportTests.Items(ViewerPrintAndExportTests.ContextMenu(layer, viewer.Viewer)).Single(i => i.Text == text);
}
