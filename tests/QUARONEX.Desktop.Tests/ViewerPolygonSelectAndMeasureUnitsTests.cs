using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// What the other selection and measuring tests leave out: selection with a sketched polygon, and the Measure
/// Length and Measure Area tools in the units of the sketch settings.
/// </summary>
[Collection("Viewer")]
public class ViewerPolygonSelectAndMeasureUnitsTests(ViewerFixture viewer)
{
    /// <summary>Parcels a (x 0-10), b (x 20-30), c (x 40-50), all y 0-10, as the viewer's one feature layer.</summary>
    private FeatureLayer Parcels()
    {
        viewer.Viewer.RemoveLayers(viewer.Viewer.AllLayers.Where(l => l is BaseFeatureLayer || l is RasterLayer).ToArray());
        var layer = AddPolygons(viewer, Path.Combine(TempDir(), "parcels.geojson"), ("a", 1, 0, 0, 10, 10), ("b", 2, 20, 0, 30, 10), ("c", 3, 40, 0, 50, 10));
        viewer.Viewer.SetMapExtent(new Extent(-10, -20, 60, 30), viewer.Viewer.GetActiveOrFirstLinkedMapControl()!);
        return layer;
    }

    /// <summary>Activates the sketch tool T and sketches the given corners; the label the tool shows, if any.</summary>
    private string? Sketch<T>(params (double X, double Y)[] corners) where T : BaseSketchTool
    {
        var tool = viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();
        tool.OnClick(null, EventArgs.Empty);
        var mapInfo = viewer.Viewer.GetActiveOrFirstLinkedMapControl()!.MapInfo;
        foreach (var (x, y) in corners)
            tool.AddPoint(mapInfo, new DVector3(x, y, 0), SketchSource.Viewer2D);
        var label = viewer.Viewer.GraphicElements.OfType<LabelElement>().FirstOrDefault(l => l.Name == "Measurement Label" && l.point != null)?.Text;
        tool.FinishSketch();
        return label;
    }

    /// <summary>
    /// Select with Polygon (intersects) over x 5-25 selects a and b; Select with Polygon (completely within)
    /// over x 5-55 then selects b and c (a lies half outside).
    /// </summary>
    [Fact]
    public void SelectWithPolygon()
    {
        viewer.Run(() =>
        {
            var layer = Parcels();
            string[] Selected() => layer.SelectedFeatures.Select(f => (string)f["NAME"]).Order().ToArray();

            Sketch<FeatureSelectWithPolygonIntersectsTool>((5, -5), (25, -5), (25, 5), (5, 5));
            Assert.Equal(["a", "b"], Selected());
            Sketch<FeatureSelectWithPolygonCompletelyWithinTool>((5, -1), (55, -1), (55, 11), (5, 11));
            Assert.Equal(["b", "c"], Selected());
        });
    }

    /// <summary>
    /// With kilometres and hectares as the sketch units, Measure Length shows the line (0 0, 300 0, 300 400)
    /// as 0.7 km, and Measure Area the 300 x 400 m rectangle as 12 ha.
    /// </summary>
    [Fact]
    public void MeasureLengthAndAreaInTheSetUnits()
    {
        viewer.Run(() =>
        {
            Parcels();
            var settings = viewer.Viewer.FeatureEditingSettings;
            var (length, area) = (settings.LengthUnit, settings.AreaUnit);
            settings.LengthUnit = MetricLengthUnit.Kilometer;
            settings.AreaUnit = MetricAreaUnit.Hectare;
            try
            {
                Assert.Equal("0.7 km", Sketch<MeasureLengthTool>((0, 0), (300, 0), (300, 400)));
                Assert.Equal("12 ha", Sketch<MeasureAreaTool>((0, 0), (300, 0), (300, 400), (0, 400)));
            }
            finally
            {
                (settings.LengthUnit, settings.AreaUnit) = (length, area);
            }
        });
    }
}
