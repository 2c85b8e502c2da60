using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.ViewerForms;

/// <summary>
/// In the running CyraVel: the multi-profile, diagram and editor viewers (the DEM profile and the
/// layout viewer are in ViewerPrintAndExportTests). Rasters are small files in UTM 33N that the test writes.
/// </summary>
[Collection("Viewer")]
public class ViewerDiagramAndEditorViewersTests(ViewerFixture viewer)
{
    /// <summary>
    /// Multi-profile: two 3 x 2 DEMs (cell 10 from (0, 0); heights rising 2 per metre eastward from 110, and falling
    /// 2 per metre from 300), both used as DEM, and a polyline (10, 10)-(20, 10)'s Create Multi Profile: the viewer's
    /// height table holds both profiles, 120 -> 140 and 290 -> 270 over the line's 10 m.
    /// </summary>
    [Fact]
    public void MultiProfileHoldsTheHeightsOfEveryDem()
    {
        string dir = Directory.CreateTempSubdirectory("cv24v").FullName;
        string rising = WriteDem(dir, "rising", 110, 130, 150), falling = WriteDem(dir, "falling", 300, 280, 260);
        System.Data.DataTable? table = null;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            ISpatRef? sr = SpatRefHelpers.CreateFromEpsg(32633);
            var dems = new[] { rising, falling }.Select(f => main.LoadRasterLayer(f, Path.GetFileNameWithoutExtension(f), null!, ref sr)).ToArray();
            foreach (var dem in dems)
                dem.UseAsDem = true;
            main.AddLayers(dems);
            var line = new PolylineLayer(main, "line", new DPolyline(new DLine([new DVector2(10, 10), new DVector2(20, 10)], main.SpatialReference ?? sr)), null!);
            main.AddGraphicsLayers(line);
            var menu = (ToolStrip)typeof(PolylineLayer).GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(line, [main.GetActiveOrFirstMapControl()])!;
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == ResLibViewerStrings.CreateMultiProfile).PerformClick();
            var form = Application.OpenForms.OfType<MultiProfileViewerForm>().Single();
            var manager = (MultiProfileViewerManager)typeof(MultiProfileViewerForm).GetField("manager", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form)!;
            table = manager.heightsTable;
            form.Close();
            main.RemoveLayers(line);
            main.RemoveLayers(dems);
        });

        Assert.NotNull(table);
        Assert.Equal(["rising", "falling"], table.Columns.Cast<System.Data.DataColumn>().Skip(3).Select(c => c.ColumnName).Order().Reverse());
        var first = table.Rows[0];
        var last = table.Rows[table.Rows.Count - 1];
        Assert.Equal((0.0, 120.0, 290.0), ((double)first[0], Math.Round((double)first["rising"], 6), Math.Round((double)first["falling"], 6)));
        Assert.Equal((10.0, 140.0, 270.0), (Math.Round((double)last[0], 6), Math.Round((double)last["rising"], 6), Math.Round((double)last["falling"], 6)));
    }

    /// <summary>
    /// Diagram viewer: the Spectral Diagram tool at a pixel of a 2 x 2 raster of three bands (10, 20, 30) opens the
    /// diagram viewer with one curve through (1, 10), (2, 20), (3, 30).
    /// </summary>
    [Fact]
    public void SpectralDiagramDrawsTheBandValuesOfThePixel()
    {
        string dir = Directory.CreateTempSubdirectory("cv24v").FullName;
        string raster = Path.Combine(dir, "bands.bsq");
        File.WriteAllBytes(raster, [10, 10, 10, 10, 20, 20, 20, 20, 30, 30, 30, 30]);
        File.WriteAllText(Path.ChangeExtension(raster, ".hdr"),
            "ENVI\nsamples = 2\nlines = 2\nbands = 3\nheader offset = 0\ndata type = 1\ninterleave = bsq\nbyte order = 0\n" +
            "map info = {UTM, 1, 1, 0, 20, 10, 10, 33, North, WGS-84}\n");
        DVector2[]? curve = null;
        viewer.Run(() =>
        {
            var main = viewer.Viewer;
            ISpatRef? sr = main.SpatialReference;
            var layer = main.LoadRasterLayer(raster, "bands", null!, ref sr);
            main.AddLayers(layer);
            var tool = main.ArrangeableCommands.Values.OfType<ShowSpectralDiagramTool>().Single();
            var map = main.GetActiveOrFirstMapControl()!;
            tool.ShowPixelInfo(new DPoint(new DVector2(5, 15), layer.SpatialReference), [layer], map);
            var forms = (System.Collections.IDictionary)typeof(ShowSpectralDiagramTool).GetField("forms", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(tool)!;
            var diagram = (DiagramViewerManager)forms[map]!;
            curve = diagram.GraphicsElementLayers.OfType<PolylineLayer>().Single().Geometry is DPolyline p ? p.Lines.Single().Points.ToArray() : null;
            diagram.Form.Close();
            main.RemoveLayers(layer);
        });

        Assert.NotNull(curve);
        Assert.Equal([new DVector2(1, 10), new DVector2(2, 20), new DVector2(3, 30)], curve);
    }

    /// <summary>
    /// Editor viewer: a viewer of its own beside the main one takes a feature layer (a 1 x 1 degree square) and
    /// zooms to it: its map shows the square.
    /// </summary>
    [Fact]
    public void EditorViewerShowsItsLayer()
    {
        string dir = Directory.CreateTempSubdirectory("cv24v").FullName;
        string json = Path.Combine(dir, "square.geojson");
        File.WriteAllText(json, """{"type":"FeatureCollection","features":[{"type":"Feature","properties":{"N":1},"geometry":{"type":"Polygon","coordinates":[[[10,50],[11,50],[11,51],[10,51],[10,50]]]}}]}""");
        viewer.Run(() =>
        {
            var editor = new EditorMapViewerManager("editor", viewer.Viewer);
            editor.Form.Show(viewer.Manager.Form);
            editor.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
            var layer = editor.FeatureLayers.Single();
            Assert.Equal(1, layer.FeatureCount);
            editor.ZoomToFullExtent(editor.MapControl);
            var shown = editor.MapControl.MapInfo.Extent;
            Assert.True(shown.Min.X <= 10 && shown.Min.Y <= 50 && shown.Max.X >= 11 && shown.Max.Y >= 51, shown.ToString());
            editor.CloseWithoutAsking = true;
            editor.Form.Close();
        });
    }

    /// <summary>A 3 x 2 ASCII grid in UTM 33N, cell 10 from (0, 0), with the given heights on both rows.</summary>
    private static string WriteDem(string dir, string name, int west, int middle, int east)
    {
        string asc = Path.Combine(dir, name + ".asc");
        File.WriteAllText(asc, $"ncols 3\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 10\nNODATA_value -9999\n{west} {middle} {east}\n{west} {middle} {east}\n");
        File.WriteAllText(Path.ChangeExtension(asc, ".prj"), SpatRefHelpers.CreateFromEpsg(32633).GetSpatRefWkt());
        return asc;
    }
}
