using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;

/// <summary>
/// Graphics and the BasicGraphicsEditTools module in the running CyraVel: the graphics
/// tools draw on a project whose map is in WGS 84 (a GeoJSON layer the test makes), as the user clicks and drags on
/// the map: point, line, polygon, view point, flight line, text, rectangle and ellipse layers with the sketched
/// geometry; a project saved with them gives them back with their geometry when opened again.
/// </summary>
[Collection("Viewer")]
public class ViewerGraphicsTests(ViewerFixture viewer)
{
    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private MapControl Map() => viewer.Viewer.MapControls.OfType<MapControl>().First();

    [Fact]
    public void GraphicsToolsDrawTheirLayers()
    {
        var folder = Directory.CreateTempSubdirectory("cv23g");
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewWgs84Project(m, folder.FullName);

            Sketch<GraphicsPointTool>((10.01, 50.01));
            Sketch<GraphicsLineTool>((10.0, 50.0), (10.03, 50.04));
            Sketch<GraphicsPolygonTool>((10.0, 50.0), (10.02, 50.0), (10.02, 50.01), (10.0, 50.01));
            Sketch<GraphicsViewPointTool>((10.05, 50.05));
            Sketch<GraphicsFlightLineTool>((10.0, 50.06), (10.04, 50.06));
            Ui.WhenShown<GetStringForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBoxString").Text = "Hello";
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            Sketch<GraphicsLabelTool>((10.06, 50.0));
            Ui.Rethrow();

            Drag(Command<GraphicsRectangleTool>(), (20, 20), (60, 50));
            Drag(Command<GraphicsEllipseTool>(), (100, 100), (130, 120));
            var drawn = Graphics();
            Assert.Equal(["EllipseLayer", "FlightLineLayer", "PointLayer", "PolygonLayer", "PolylineLayer", "RectangleLayer", "TextLayer",
                "ViewPointLayer"], drawn.Select(l => l.GetType().Name).Order());
            Assert.Equal("Hello", drawn.OfType<TextLayer>().Single().Name);
            Assert.Equal(0.05, ((DPolyline)drawn.OfType<PolylineLayer>().Single().Geometry).TotalLength, 1e-9);
            Assert.Equal(0.02 * 0.01, drawn.OfType<PolygonLayer>().Single().Geometry.Area(), 1e-12);
            Assert.Equal(new DVector2(10.01, 50.01), ((DPoint)drawn.Single(l => l.GetType() == typeof(PointLayer)).Geometry).Vec2);
            // the dragged rectangle spans the pixels 20..60 x 20..50 of the map
            var rectangle = drawn.Single(l => l.GetType() == typeof(RectangleLayer)).Geometry.Extent;
            var mapInfo = Map().MapInfo;
            Assert.Equal(mapInfo.PixelToMap(20, 20).X, rectangle.xmin, 1e-9);
            Assert.Equal(mapInfo.PixelToMap(60, 50).X, rectangle.xmax, 1e-9);
        });
    }

    // Drawn graphics are saved with the project and come back, with their geometry, after File > New and open.
    [Fact]
    public void DrawnGraphicsComeBackWithTheSavedProject()
    {
        var folder = Directory.CreateTempSubdirectory("cv23s");
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewWgs84Project(m, folder.FullName);
            Sketch<GraphicsPointTool>((10.01, 50.01));
            Sketch<GraphicsLineTool>((10.0, 50.0), (10.03, 50.04));
            Sketch<GraphicsPolygonTool>((10.0, 50.0), (10.02, 50.0), (10.02, 50.01), (10.0, 50.01));
            Sketch<GraphicsViewPointTool>((10.05, 50.05));
            Sketch<GraphicsFlightLineTool>((10.0, 50.06), (10.04, 50.06));
            Ui.WhenShown<GetStringForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBoxString").Text = "Hello";
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            Sketch<GraphicsLabelTool>((10.06, 50.0));
            Ui.Rethrow();
            Drag(Command<GraphicsRectangleTool>(), (20, 20), (60, 50));
            Drag(Command<GraphicsEllipseTool>(), (100, 100), (130, 120));
            var path = Path.Combine(folder.FullName, "g" + m.ProjectExtension);
            m.SaveProjectAs(path);
            Assert.True(File.Exists(path));

            NewProject();
            Assert.Empty(Graphics());
            m.LoadProject(path);
            var back = Graphics();
            Assert.Equal(["EllipseLayer", "FlightLineLayer", "PointLayer", "PolygonLayer", "PolylineLayer", "RectangleLayer", "TextLayer",
                "ViewPointLayer"], back.Select(l => l.GetType().Name).Order());
            Assert.Equal("Hello", back.OfType<TextLayer>().Single().Name);
            Assert.Equal(new DVector2(10.01, 50.01), ((DPoint)back.Single(l => l.GetType() == typeof(PointLayer)).Geometry).Vec2);
            Assert.Equal(0.05, ((DPolyline)back.OfType<PolylineLayer>().Single().Geometry).TotalLength, 1e-9);
            Assert.Equal(0.02 * 0.01, back.OfType<PolygonLayer>().Single().Geometry.Area(), 1e-12);
        });
    }

    // The multipoint tool (no menu entry today) makes a multipoint layer of the clicked points.
    [Fact]
    public void MultiPointToolDrawsItsPoints()
    {
        var folder = Directory.CreateTempSubdirectory("cv23m");
        viewer.Run(() =>
        {
            NewWgs84Project(viewer.Viewer, folder.FullName);
            Sketch(new GraphicsMultiPointTool(viewer.Viewer, false, null, null), Map(), (10.01, 50.01), (10.02, 50.0), (10.02, 50.02));
            Assert.Equal(3, (Graphics().OfType<MultiPointLayer>().Single().Geometry as DMultiPoint)?.PointCount);
        });
    }

    private List<GraphicsElementLayer> Graphics() => viewer.Viewer.AllLayers.OfType<GraphicsElementLayer>().ToList();

    private void NewProject() => NewProject(viewer.Viewer);

    /// <summary>File > New, a GeoJSON point at (10, 50) added (the map in WGS 84) and shown from (9.9, 49.9) to (10.1, 50.1);
    /// graphics layers are named without asking.</summary>
    internal static void NewWgs84Project(MapViewerManager m, string folder)
    {
        var json = Path.Combine(folder, "pts.geojson");
        File.WriteAllText(json, """
            {"type":"FeatureCollection","features":[
            {"type":"Feature","properties":{"name":"A"},"geometry":{"type":"Point","coordinates":[10.0,50.0]}}]}
            """);
        NewProject(m);
        m.OtherSettings.PromptGraphicsLayerName = false;
        m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, json);
        m.SetMapExtent(new Extent(9.9, 49.9, 10.1, 50.1), m.MapControls.OfType<MapControl>().First()); // the new project's map
    }

    internal static void NewProject(MapViewerManager main)
    {
        main.CloseWithoutAsking = true;
        try { main.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { main.CloseWithoutAsking = false; }
    }

    private void Sketch<T>(params (double X, double Y)[] points) where T : BaseSketchTool => Sketch(Command<T>(), Map(), points);

    /// <summary>Clicks the tool's button and the points on the map, then finishes the sketch (a point tool takes the click).</summary>
    internal static void Sketch(BaseSketchTool tool, MapControl map, params (double X, double Y)[] points)
    {
        tool.OnClick(null, EventArgs.Empty);
        foreach (var (x, y) in points)
            tool.AddPoint(map.MapInfo, new DVector3(x, y, 0), SketchSource.Viewer2D);
        if (points.Length > 1)
            tool.FinishSketch();
    }

    private void Drag(BaseTool tool, (int X, int Y) from, (int X, int Y) to) => Drag(Map(), tool, from, to);

    /// <summary>Clicks the tool's button and drags on the map with the left button from one pixel to another.</summary>
    internal static void Drag(MapControl map, BaseTool tool, (int X, int Y) from, (int X, int Y) to)
    {
        tool.OnClick(null, EventArgs.Empty);
        tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
        tool.OnMouseMove(map, new MouseEventArgs(MouseButtons.Left, 0, (from.X + to.X) / 2, (from.Y + to.Y) / 2, 0));
        tool.OnMouseMove(map, new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
        tool.OnMouseUp(map, new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
    }
}
