using System.Windows.Forms;
using OSGeo.OGR;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.TopoCheck;
using static ViewerVectorProcessingTests;

/// <summary>
/// Editing tools and the editing modules LineSplitEditing and NoOverlapEditing: the centre line,
/// fill, brush, snapping and sketch constraint tools, and the two modules' edit constraints, on shapefiles the test
/// writes (UTM 32N, metres). Tools get the map's mouse and key events as the map control hands them on.
/// </summary>
[Collection("Viewer")]
public class ViewerEditToolsTests(ViewerFixture viewer)
{
    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private MapControl Map => (MapControl)viewer.Viewer.GetActiveOrFirstLinkedMapControl()!;

    /// <summary>A river 40 x 10 m; clicks at (5, 5) and (35, 5) pick it and sketch the axis: the centre line runs
    /// from click to click through the middles across the river, all at y 5.</summary>
    [Fact]
    public void CentreLineOfARiver()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string dir = TempDir();
            var (axis, _) = Open(Shp(dir, "axis", OGRwkbGeometryType.wkbLineString, ["NAME:s"]),
                Shp(dir, "river", OGRwkbGeometryType.wkbPolygon, ["NAME:s"], ["POLYGON ((0 0, 40 0, 40 10, 0 10, 0 0))", "r"]));
            Edit(axis);
            var tool = Command<CenterLineTool>();
            tool.OnClick(null, EventArgs.Empty);
            var start = Click(tool, 5, 5);
            var end = Click(tool, 35, 5);
            tool.FinishSketch();
            var points = ((DPolyline)axis.Single().Geometry).Lines.Single().Points;
            Assert.Equal((start, end), (points[0], points[^1]));
            Assert.True(points.Length > 10);
            Assert.All(points[1..^1], p => Assert.Equal(5, p.Y, 9));
        });
    }

    /// <summary>Rivers a (0 - 40 m) and b (40 - 80 m): clicks at (5, 5) and (45, 5) pick both; a right click takes the
    /// second click back and with it b, while a, which holds the first click, stays picked.</summary>
    [Fact]
    public void CentreLineRightClickDropsOnlyTheRiverOfTheRemovedClick()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string dir = TempDir();
            var (axis, river) = Open(Shp(dir, "axis", OGRwkbGeometryType.wkbLineString, ["NAME:s"]),
                Shp(dir, "river", OGRwkbGeometryType.wkbPolygon, ["NAME:s"], ["POLYGON ((0 0, 40 0, 40 10, 0 10, 0 0))", "a"],
                    ["POLYGON ((40 0, 80 0, 80 10, 40 10, 40 0))", "b"]));
            Edit(axis);
            var tool = Command<CenterLineTool>();
            tool.OnClick(null, EventArgs.Empty);
            Click(tool, 5, 5);
            Click(tool, 45, 5);
            Assert.Equal(2, river.SelectedFeatures.Count);
            Map.MapInfo.MapToPixel(45, 5, out int x, out int y);
            tool.OnMouseDown(Map, new MouseEventArgs(MouseButtons.Right, 1, x, y, 0));
            Assert.Equal(["a"], river.SelectedFeatures.Select(f => (string)f["NAME"]));
        });
    }

    /// <summary>The roads, the work layer (Worklayer constraint), close the triangle (0 0, 10 0, 5 8); Fill, clicked
    /// at (5, 2), makes it a parcel of 10 * 8 / 2 = 40 m².</summary>
    [Fact]
    public void FillTheWorkLayerTriangle()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string dir = TempDir();
            var (roads, plots) = Open(Shp(dir, "roads", OGRwkbGeometryType.wkbLineString, ["NAME:s"],
                ["LINESTRING (0 0, 10 0)", "a"], ["LINESTRING (10 0, 5 8)", "b"], ["LINESTRING (5 8, 0 0)", "c"]),
                Shp(dir, "plots", OGRwkbGeometryType.wkbPolygon, ["NAME:s"]));
            Constrain<WorkLayerEditConstraint>(roads);
            Edit(plots);
            var tool = Command<FillWorkLayerTool>();
            tool.OnClick(null, EventArgs.Empty);
            Map.MapInfo.MapToPixel(5, 2, out int x, out int y);
            tool.OnMouseUp(Map, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Assert.Equal(40, plots.Single().Geometry.Area(), 6);
        });
    }

    /// <summary>A brush stroke of 10 m (absolute brush size) from one pixel to one 30 m east makes a parcel of the
    /// stroke buffered by 10 m: 20 m times the stroke's length plus the two half circles, a circle of radius 10 drawn
    /// with 8 segments a quarter (32 * 100 / 2 * sin(2 pi / 32) = 312.14 m²).</summary>
    [Fact]
    public void BrushStrokeMakesAParcel()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var (plots, _) = Open(Shp(TempDir(), "plots", OGRwkbGeometryType.wkbPolygon, ["NAME:s"]));
            Edit(plots);
            var settings = viewer.Viewer.FeatureEditingSettings;
            (settings.AbsoluteBrushSize, settings.AbsoluteBrushSimplify, settings.AbsoluteBrushSimplifyTolerance) = (true, true, 0.001);
            var tool = Command<FeatureBrushTool>();
            tool.OnClick(null, EventArgs.Empty);
            Map.MapInfo.MapToPixel(0, 0, out int x0, out int y0);
            Map.MapInfo.MapToPixel(30, 0, out int x1, out _);
            tool.OnMouseDown(Map, new MouseEventArgs(MouseButtons.Left, 1, x0, y0, 0));
            tool.OnMouseMove(Map, new MouseEventArgs(MouseButtons.Left, 0, x1, y0, 0));
            tool.OnMouseUp(Map, new MouseEventArgs(MouseButtons.Left, 1, x1, y0, 0));
            double length = (Map.MapInfo.PixelToMap(x1, y0) - Map.MapInfo.PixelToMap(x0, y0)).Length();
            Assert.Equal(20 * length + 312.14, plots.Single().Geometry.Area(), 0.01);
        });
    }

    /// <summary>A sketch whose first click falls a few pixels off parcel a's corner (10, 10) starts exactly at the
    /// corner.</summary>
    [Fact]
    public void SketchSnapsToTheParcelCorner()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var (plots, _) = Open(Shp(TempDir(), "plots", OGRwkbGeometryType.wkbPolygon, ["NAME:s"], ["POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))", "a"]));
            Edit(plots);
            var tool = Command<FeatureSketchTool>();
            tool.OnClick(null, EventArgs.Empty);
            Map.MapInfo.MapToPixel(10, 10, out int x, out int y);
            tool.OnMouseDown(Map, new MouseEventArgs(MouseButtons.Left, 1, x + 3, y - 2, 0));
            Assert.NotEqual(new DVector2(10, 10), Map.MapInfo.PixelToMap(x + 3, y - 2));
            foreach (var (px, py) in new[] { (25.0, 10.0), (25.0, 25.0), (10.0, 25.0) })
                tool.AddPoint(Map.MapInfo, new DVector3(px, py, 0), SketchSource.Viewer2D);
            tool.FinishSketch();
            var added = plots.Single(f => f["NAME"] is not "a");
            Assert.Contains(new DVector2(10, 10), ((DMultiPolygon)added.Geometry).Polygons.Single().ExRing.Points);
        });
    }

    /// <summary>A line sketch from (0, 0); F3 opens the constraint form: length 5 at 90° adds (0, 5); F3 again, length
    /// 10 alone: the next click, east of (0, 5), lands 10 m from it.</summary>
    [Fact]
    public void SketchConstraintsSetLengthAndAngle()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var (axis, _) = Open(Shp(TempDir(), "axis", OGRwkbGeometryType.wkbLineString, ["NAME:s"]));
            Edit(axis);
            var tool = Command<FeatureSketchTool>();
            tool.OnClick(null, EventArgs.Empty);
            tool.AddPoint(Map.MapInfo, new DVector3(0, 0, 0), SketchSource.Viewer2D);
            Constraint(tool, "5", "90");
            Constraint(tool, "10", "");
            Click(tool, 6, 6);
            tool.FinishSketch();
            var points = ((DPolyline)axis.Single().Geometry).Lines.Single().Points;
            Assert.Equal(3, points.Length);
            Assert.Equal(0, (points[1] - new DVector2(0, 5)).Length(), 9);
            Assert.Equal(10, (points[2] - points[1]).Length(), 9);
        });
    }

    /// <summary>LineSplitEditing: the roads get the Line Split constraint within the zone; a new road crossing road a
    /// (0 5 - 20 5) at (10, 5) splits both: four roads of 10, 10, 5 and 5 m.</summary>
    [Fact]
    public void LineSplitAtTheCrossing()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string dir = TempDir();
            var (roads, zone) = Open(Shp(dir, "roads", OGRwkbGeometryType.wkbLineString, ["NAME:s"], ["LINESTRING (0 5, 20 5)", "a"]),
                Shp(dir, "zone", OGRwkbGeometryType.wkbPolygon, ["NAME:s"], ["POLYGON ((-10 -10, 30 -10, 30 20, -10 20, -10 -10))", "z"]));
            Constrain<SplitAndOnlyWithinOtherEditConstraint>(roads, control =>
            {
                Ui.WhenShown<SelectFromTreeForm>(dialog =>
                {
                    Ui.Find<SelectFromTreeControl>(dialog, "_controlSelectFromTree").setSelectedObjects(zone);
                    Ui.Find<Button>(dialog, "button_OK").PerformClick();
                });
                Ui.Find<Button>(control, "buttonSelectOtherLayer").PerformClick();
            });
            using (ViewerTestHelpers.AnswerMessageBoxes([], MessageBoxExResult.Yes))
                Edit(roads);
            var tool = Command<FeatureSketchTool>();
            tool.OnClick(null, EventArgs.Empty);
            tool.AddPoint(Map.MapInfo, new DVector3(10, 0, 0), SketchSource.Viewer2D);
            tool.AddPoint(Map.MapInfo, new DVector3(10, 10, 0), SketchSource.Viewer2D);
            tool.FinishSketch();
            Assert.Equal([5.0, 5.0, 10.0, 10.0], roads.Select(f => Math.Round(((DPolyline)f.Geometry).TotalLength, 9)).Order());
        });
    }

    /// <summary>NoOverlapEditing: with the No Overlaps constraint, a parcel sketched over half of parcel a
    /// (x 5 - 15) keeps its 100 m² once the overlap check's form is confirmed, and a is cut back to x 0 - 5.</summary>
    [Fact]
    public void NoOverlapCutsTheNeighbour()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var (plots, _) = Open(Shp(TempDir(), "plots", OGRwkbGeometryType.wkbPolygon, ["NAME:s"], ["POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))", "a"]));
            Constrain<NoOverlapsEditConstraint>(plots);
            Edit(plots);
            var tool = Command<FeatureSketchTool>();
            tool.OnClick(null, EventArgs.Empty);
            foreach (var (x, y) in new[] { (5.0, 0.0), (15.0, 0.0), (15.0, 10.0), (5.0, 10.0) })
                tool.AddPoint(Map.MapInfo, new DVector3(x, y, 0), SketchSource.Viewer2D);
            Ui.WhenShown<TopoCheckViewerForm>(form => Ui.Find<Button>(form, "button_OK").PerformClick());
            tool.FinishSketch();
            Ui.Rethrow();
            var a = plots.Single(f => f["NAME"] is "a");
            var added = plots.Single(f => f != a);
            Assert.Equal((50.0, 5.0, 100.0), (a.Geometry.Area(), a.Geometry.Extent.xmax, added.Geometry.Area()));
        });
    }

    /// <summary>A new project with the files as its layers (the first two returned), at about 0.1 m a pixel around
    /// (0, 0) - (40, 25).</summary>
    private (FeatureLayer, FeatureLayer) Open(params string[] files)
    {
        ViewerEditTests.NewProjectWith(viewer, files);
        viewer.Viewer.SetMapExtent(new Extent(-10, -10, 50, 30), Map);
        var layers = files.Select(f => viewer.Viewer.FeatureLayers.Single(l => l.Name.StartsWith(Path.GetFileNameWithoutExtension(f)))).ToArray();
        return (layers[0], layers.Length > 1 ? layers[1] : layers[0]);
    }

    private void Edit(FeatureLayer layer)
    {
        viewer.Viewer.SetEditedFeatureLayer(layer);
        Command<StartFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
        Assert.True(layer.Editing);
    }

    /// <summary>A left click on the map at (x, y) (the nearest pixel); returns the map position of that pixel.</summary>
    private DVector2 Click(BaseTool tool, double x, double y)
    {
        Map.MapInfo.MapToPixel(x, y, out int px, out int py);
        tool.OnMouseDown(Map, new MouseEventArgs(MouseButtons.Left, 1, px, py, 0));
        return Map.MapInfo.PixelToMap(px, py);
    }

    /// <summary>F3, the sketch constraint key: its form gets the length and angle and OK.</summary>
    private void Constraint(BaseSketchTool tool, string length, string angle)
    {
        Ui.WhenShown<AddPointConstraintForm>(form =>
        {
            Ui.Find<TextBox>(form, "textBox_length").Text = length;
            Ui.Find<TextBox>(form, "textBox_angle").Text = angle;
            Ui.Find<Button>(form, "button_ok").PerformClick();
        });
        tool.OnKeyDown(Map, new KeyEventArgs(Keys.F3));
        Ui.Rethrow();
    }

    /// <summary>The layer's Feature edit constraint property as its editor sets it: the constraint form, the kind
    /// T chosen and set up by configure, OK.</summary>
    private static void Constrain<T>(FeatureLayer layer, Action<Control>? configure = null) where T : BaseFeatureEditConstraint
    {
        using var constraints = new FeatureEditConstraintsForm(layer.FeatureEditConstraint, layer);
        Ui.WhenShown<FeatureEditConstraintsForm>(form =>
        {
            var kind = Ui.Find<ComboBox>(form, "comboBoxFeatureEdit");
            kind.SelectedIndex = kind.Items.Cast<IFeatureEditUserControl>().ToList().FindIndex(c => c.GetFeatureEditType() == typeof(T));
            configure?.Invoke((Control)kind.SelectedItem!);
            Ui.Find<Button>(form, "buttonOK").PerformClick();
        });
        Assert.Equal(DialogResult.OK, constraints.ShowDialog());
        Ui.Rethrow();
        layer.FeatureEditConstraint = Assert.IsType<T>(constraints.FeatureEdit);
    }
}
