using System.Windows.Forms;
using OSGeo.OGR;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// The editing tools the first editing tests left: the vertex edit tool, Move Common Vertex,
/// rotation, reshape, extend and trim (saved to a GeoPackage, with undo) and a self-intersecting sketch, driven with
/// the map's mouse events on layers that the test writes through the GDAL bridge.
/// </summary>
[Collection("Viewer")]
public class ViewerVertexEditTests(ViewerFixture viewer)
{
    private readonly ViewerEditTests edit = new(viewer);

    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private MapControl Map => (MapControl)viewer.Viewer.GetActiveOrFirstLinkedMapControl()!;

    /// <summary>The mouse at map position (x, y).</summary>
    private MouseEventArgs At(double x, double y, MouseButtons button = MouseButtons.Left, int clicks = 1)
    {
        var pixel = Map.MapInfo.MapToPixel(new DVector2(x, y));
        return new MouseEventArgs(button, clicks, pixel.X, pixel.Y, 0);
    }

    /// <summary>A press, moves and a release of the left button: from the first position over the others.</summary>
    private void Drag(BaseTool tool, params (double X, double Y)[] path)
    {
        tool.OnMouseDown(Map, At(path[0].X, path[0].Y));
        foreach (var (x, y) in path.Skip(1))
            tool.OnMouseMove(Map, At(x, y));
        tool.OnMouseUp(Map, At(path[^1].X, path[^1].Y));
    }

    /// <summary>The rows (NAME, WKT) written to a file of that name.</summary>
    private static string Write(string file, OGRwkbGeometryType type, params (string Name, string Wkt)[] rows)
        => ViewerSelectAndTopologyTests.MakeShapefile(file, type, rows);

    /// <summary>A new project with the file as its one layer, editing started on it.</summary>
    private FeatureLayer Edit(string path)
    {
        var layer = edit.LoadPlots(path);
        viewer.Viewer.SetEditedFeatureLayer(layer);
        Command<StartFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
        Assert.True(layer.Editing);
        return layer;
    }

    private static FeatureRow Row(FeatureLayer layer, string name) => layer.FeatureTable.Rows.Cast<FeatureRow>().Single(r => (string)r["NAME"] == name);

    private static double Area(FeatureRow row) => Math.Abs(row.Geometry.Area());

    private static DVector2[] Ring(FeatureRow row) => ((DMultiPolygon)row.Geometry).Polygons.Single().ExRing.Points.ToArray();

    /// <summary>
    /// Parcels a (x 0-10) and b (x 10-20) share the vertex (10 10); t is a triangle above them. Move Common Vertex
    /// drags it onto t's corner (10 15): a and b become trapezoids of 10 x (10 + 15) / 2 = 125 m² each. The vertex
    /// edit tool then edits b (a click selects it, a double click edits it), drags its corner (20 10) onto t's
    /// (20 15), so b is 10 x 15 = 150 m², and a right click on its east edge inserts a vertex there (the area stays);
    /// the next double click writes the edit to b. The vertex menu's Delete Point then takes the new vertex away.
    /// </summary>
    [Fact]
    public void VertexIsMovedInsertedAndMovedInBothParcels()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var layer = Edit(Write("parcels", OGRwkbGeometryType.wkbPolygon, ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))"),
                ("b", "POLYGON ((10 0, 20 0, 20 10, 10 10, 10 0))"), ("t", "POLYGON ((10 15, 20 15, 15 20, 10 15))")));
            var (a, b) = (Row(layer, "a"), Row(layer, "b"));

            layer.SetFeatureSelection(false, false, [a, b]);
            var common = Command<MultiMoveVertexTool>();
            common.OnClick(null, EventArgs.Empty);
            Drag(common, (10, 10), (10, 13), (10, 15));
            Assert.Equal(125, Area(a), 6);
            Assert.Equal(125, Area(b), 6);
            Assert.Contains(new DVector2(10, 15), Ring(a));

            layer.ClearFeatureSelection();
            var tool = Command<FeatureEditTool>();
            tool.OnClick(null, EventArgs.Empty);
            Assert.Same(tool, viewer.Viewer.ActiveTool);
            tool.OnMouseDown(Map, At(15, 5));
            tool.OnMouseUp(Map, At(15, 5));
            Assert.Same(b, layer.SelectedFeatures.Single());
            tool.OnMouseDoubleClick(Map, At(15, 5, clicks: 2));
            Assert.Same(b, tool.EditFeature);
            Drag(tool, (20, 10), (20, 13), (20, 15));
            tool.OnMouseDown(Map, At(20, 7, MouseButtons.Right));
            tool.OnMouseUp(Map, At(20, 7, MouseButtons.Right));
            tool.OnMouseDoubleClick(Map, At(15, 5, clicks: 2));
            Assert.Equal(150, Area(b), 6);
            var ring = Ring(b);
            Assert.Equal(6, ring.Length);
            Assert.Contains(new DVector2(20, 15), ring);
            var inserted = Assert.Single(ring, p => p.X == 20 && p.Y > 0 && p.Y < 15);

            // a right click on the inserted vertex opens the vertex menu, whose Delete Point removes it again
            tool.OnMouseDown(Map, At(inserted.X, inserted.Y, MouseButtons.Right));
            tool.OnMouseUp(Map, At(inserted.X, inserted.Y, MouseButtons.Right));
            ShownMenu()!.Items.Cast<ToolStripItem>().Single(i => i.Text == ResLibViewerStrings.Delete_Point).PerformClick();
            tool.OnMouseDoubleClick(Map, At(15, 5, clicks: 2));
            Assert.Equal(5, Ring(b).Length);
            Assert.Equal(150, Area(b), 6);
        });
    }

    /// <summary>
    /// Road r (0 0, 10 0, 20 0) edited by the vertex edit tool; the vertex menu's Split Line at (10 0) cuts it in two:
    /// r keeps the west half and one new road (a copy of r's NAME) gets the east half, 10 m each, and no third road
    /// without geometry is left in the layer.
    /// </summary>
    [Fact]
    public void SplitLineGivesOneNewFeaturePerPart()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var layer = Edit(Write("split", OGRwkbGeometryType.wkbLineString, ("r", "LINESTRING (0 0, 10 0, 20 0)")));
            var tool = Command<FeatureEditTool>();
            tool.OnClick(null, EventArgs.Empty);
            tool.OnMouseDown(Map, At(5, 0));
            tool.OnMouseUp(Map, At(5, 0));
            tool.OnMouseDoubleClick(Map, At(5, 0, clicks: 2));
            tool.OnMouseDown(Map, At(10, 0, MouseButtons.Right));
            tool.OnMouseUp(Map, At(10, 0, MouseButtons.Right));
            ShownMenu()!.Items.Cast<ToolStripItem>().Single(i => i.Text == ResLibViewerStrings.Split_Line).PerformClick();
            var rows = layer.FeatureTable.Rows.Cast<FeatureRow>().ToList();
            Assert.Equal([10.0, 10.0], rows.Select(f => Math.Round((f.Geometry as DPolyline)?.TotalLength ?? 0, 9)));
            Assert.Equal([0.0, 10.0], rows.Select(f => f.Geometry.Extent.xmin).Order());
        });
    }

    /// <summary>
    /// Parcel a (0 0 - 10 10) is selected by a click of the edit tool inside it, grabbed at its corner (0 0) and
    /// dragged by (7, 20): its corners are then (7 20), (17 20), (17 30), (7 30), its area still 100 m² (within a
    /// pixel: the mouse lands on whole pixels).
    /// </summary>
    [Fact]
    public void SelectedFeatureIsDraggedByTheEditTool()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var layer = Edit(Write("dragged", OGRwkbGeometryType.wkbPolygon, ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))")));
            var a = Row(layer, "a");
            var tool = Command<FeatureEditTool>();
            tool.OnClick(null, EventArgs.Empty);
            tool.OnMouseDown(Map, At(5, 5));
            tool.OnMouseUp(Map, At(5, 5));
            Assert.Same(a, layer.SelectedFeatures.Single());
            Drag(tool, (0, 0), (4, 10), (7, 20));
            double pixel = Map.MapInfo.MinCellSize;
            var ring = Ring(a);
            foreach (var (x, y) in new[] { (7.0, 20.0), (17.0, 20.0), (17.0, 30.0), (7.0, 30.0) })
                Assert.Contains(ring, p => Math.Abs(p.X - x) <= pixel && Math.Abs(p.Y - y) <= pixel);
            Assert.Equal(100, Area(a), 6);
        });
    }

    /// <summary>
    /// Parcel a (0 0 - 10 10) selected; the rotation tool's centre is clicked on its corner (0 0), the mouse turned to
    /// its corner (10 10), an azimuth of 45°, and clicked: a turns 45° clockwise about (0 0), (10 0) goes to
    /// (5√2 -5√2), (10 10) to (10√2 0) and (0 10) to (5√2 5√2).
    /// </summary>
    [Fact]
    public void FeatureIsRotatedByTheMouseAngle()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var layer = Edit(Write("rotated", OGRwkbGeometryType.wkbPolygon, ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))")));
            var a = Row(layer, "a");
            layer.SetFeatureSelection(false, false, a);
            var rotate = Command<FeatureRotationTool>();
            rotate.OnClick(null, EventArgs.Empty);
            rotate.OnMouseDown(Map, At(0, 0));
            rotate.OnMouseMove(Map, At(10, 10));
            rotate.OnMouseDown(Map, At(10, 10));
            double h = 5 * Math.Sqrt(2);
            var expected = new[] { (0.0, 0.0), (h, -h), (2 * h, 0.0), (h, h) };
            var ring = Ring(a);
            foreach (var (x, y) in expected)
                Assert.Contains(ring, p => Math.Abs(p.X - x) < 1e-9 && Math.Abs(p.Y - y) < 1e-9);
            Assert.Equal(100, Area(a), 6);
        });
    }

    /// <summary>
    /// Parcel a (0 0 - 10 10) is selected by the reshape tool's first click, inside it; the line goes on to (9 2) and
    /// out across the east edge to (15 2), (15 8) and back in to (8 8). The outline between the crossings (10 2) and
    /// (10 8) follows the line: a grows by 5 x 6 = 30 m² to 130 m² and reaches x 15.
    /// </summary>
    [Fact]
    public void ReshapeLineChangesTheOutline()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var layer = Edit(Write("reshaped", OGRwkbGeometryType.wkbPolygon, ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))")));
            var a = Row(layer, "a");
            var reshape = Command<ReshapeTool>();
            reshape.OnClick(null, EventArgs.Empty);
            reshape.OnMouseDown(Map, At(5, 5));
            Assert.Same(a, layer.SelectedFeatures.Single());
            edit.Sketch(reshape, (9, 2), (15, 2), (15, 8), (8, 8));
            Assert.Equal(130, Area(a), 6);
            Assert.Equal(15, a.Geometry.Extent.xmax, 9);
            Assert.Contains(new DVector2(10, 2), Ring(a));
        });
    }

    /// <summary>
    /// Lines in a GeoPackage: t (x 10, y -10 to 10), e (0 0 - 5 0), r (0 5 - 15 5). The extend and trim tool marks t
    /// (right click), extends e (a click near its east end) to t at (10 0) and trims r's end beyond t (a click at
    /// x 13), which undo gives back. Saved and stopped, the GeoPackage reads back e 10 m long and r 15 m.
    /// </summary>
    [Fact]
    public void ExtendAndTrimAreSavedToTheGeoPackageAndUndone()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string path = Write("lines.gpkg", OGRwkbGeometryType.wkbLineString, ("t", "LINESTRING (10 -10, 10 10)"),
                ("e", "LINESTRING (0 0, 5 0)"), ("r", "LINESTRING (0 5, 15 5)"));
            var layer = Edit(path);
            var (e, r) = (Row(layer, "e"), Row(layer, "r"));
            var tool = Command<ExtendAndTrimTool>();
            tool.OnClick(null, EventArgs.Empty);
            Assert.Same(tool, viewer.Viewer.ActiveTool);
            tool.OnMouseDown(Map, At(10, -5, MouseButtons.Right));
            tool.OnMouseDown(Map, At(4, 0));
            Assert.Equal(10, ((DPolyline)e.Geometry).TotalLength, 9);
            Assert.Equal(new DVector2(10, 0), ((DPolyline)e.Geometry).Lines.Single().EndPoint);
            tool.OnMouseDown(Map, At(13, 5));
            Assert.Equal(10, ((DPolyline)r.Geometry).TotalLength, 9);
            Command<UndoCommand>().OnClick(null, EventArgs.Empty);
            Assert.Equal(15, ((DPolyline)r.Geometry).TotalLength, 9);

            // Save Edits asks first (OK saves)
            var asked = new List<string>();
            using (AnswerMessageBoxes(asked))
                Command<SaveFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
            Assert.Single(asked);
            Command<StopFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
            using var table = FeatureTableLoader.CreateLoader(path, "lines").OpenExisting(ProcessInfo.NoDialog);
            var lengths = table.Rows.Cast<FeatureRow>().ToDictionary(f => (string)f["NAME"], f => Math.Round(((DPolyline)f.Geometry).TotalLength, 9));
            Assert.Equal(new Dictionary<string, double> { ["t"] = 20, ["e"] = 10, ["r"] = 15 }, lengths);
        });
    }

    /// <summary>
    /// The harmless mistake: a bow tie sketched (20 0, 30 10, 30 0, 20 10) crosses itself at (25 5). The sketch is
    /// cleaned as the sketch tool means it to be: split at the crossing, the new feature holds its two triangles
    /// of 25 m² each, not one ring of no area.
    /// </summary>
    [Fact]
    public void SelfIntersectingSketchIsSplitAtTheCrossing()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var layer = Edit(Write("bowtie", OGRwkbGeometryType.wkbPolygon, ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))")));
            var sketch = Command<FeatureSketchTool>();
            sketch.OnClick(null, EventArgs.Empty);
            edit.Sketch(sketch, (20, 0), (30, 10), (30, 0), (20, 10));
            var added = layer.SelectedFeatures.Single();
            Assert.Equal(50, Area(added), 6);
            Assert.All(((DMultiPolygon)added.Geometry).Polygons, p => Assert.Equal(25, Math.Abs(p.Area), 6));
            Assert.Equal(2, ((DMultiPolygon)added.Geometry).Polygons.Length);
        });
    }
}
