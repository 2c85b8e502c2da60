using System.Windows.Forms;
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using static ViewerTestHelpers;

/// <summary>
/// Editing and the editing modules in the running CyraVel: a polygon shapefile that the
/// test makes (through the GDAL bridge) is edited with the commands and tools of the editing tool bars.
/// </summary>
[Collection("Viewer")]
public class ViewerEditTests(ViewerFixture viewer)
{
    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private QUARONEX.LibGo.Drawing.Vector.DrawMapInfo MapInfo => viewer.Viewer.GetActiveOrFirstLinkedMapControl()!.MapInfo;

    /// <summary>
    /// Start editing; parcel "a" selected with the polygon selection tool; a 10 x 10 m square sketched at x 20 (the
    /// predefined attributes copied from parcel "a" fill its NAME); moved 5 m east (Move's shift form, where "five" is
    /// first refused: the harmless mistake), undone (back at x 20) and redone; parcel "a" cut in two by a line at x 4;
    /// Save and Stop editing. The shapefile then reads back three features: 4 x 10, 6 x 10 and the square at x 25.
    /// </summary>
    [Fact]
    public void SketchMoveUndoCutAreSavedToTheShapefile()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            // GDAL is used from the viewer's thread only (the bridge is not entered from two threads)
            string shp = MakePlots();
            var layer = LoadPlots(shp);
            viewer.Viewer.SetEditedFeatureLayer(layer);
            Command<StartFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
            Assert.True(layer.Editing);

            // parcel "a" selected with the polygon selection tool (a sketch around it); its attributes become the
            // predefined attributes "from a" (New predefined attribute, Copy from selected), which fill the new feature
            var select = Command<FeatureSelectWithPolygonIntersectsTool>();
            select.OnClick(null, EventArgs.Empty);
            Sketch(select, (-1, -1), (11, -1), (11, 11), (-1, 11));
            Assert.Equal("a", layer.SelectedFeatures.Single()["NAME"]);
            Command<AddPredefinedAttributeCommand>().OnClick(null, EventArgs.Empty);
            var predefined = Application.OpenForms.OfType<QUARONEX.LibViewer.Forms.PredefinedAttributesForm>().Single(f => !f.IsDisposed);
            Ui.Find<ToolStrip>(predefined, "toolStrip1").Items["toolStripButton_CopyFromSelected"]!.PerformClick();
            Ui.WhenShown<GetStringForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBoxString").Text = "from a";
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            Ui.Find<Button>(predefined, "button_ok").PerformClick();
            Ui.Rethrow();
            Assert.Equal("from a", layer.SelectedPredefinedAttributes);

            var sketch = Command<FeatureSketchTool>();
            sketch.OnClick(null, EventArgs.Empty);
            Sketch(sketch, (20, 0), (30, 0), (30, 10), (20, 10));
            Assert.Equal(2, layer.FeatureTable.Rows.Count);
            var added = layer.SelectedFeatures.Single();
            Assert.Equal(100, added.Geometry.Area(), 6);
            Assert.Equal("a", added["NAME"]);

            // harmless mistake: a shift that is no number is reported and the form stays open for the right one
            var answered = new List<string>();
            using var answering = AnswerMessageBoxes(answered);
            Ui.WhenShown<GetDVector2Form>(form =>
            {
                Ui.Find<TextBox>(form, "textBoxX").Text = "five";
                Ui.Find<TextBox>(form, "textBoxY").Text = "0";
                Ui.Find<Button>(form, "btnOK").PerformClick();
                Assert.Single(answered);
                Assert.True(form.Visible);
                Assert.Equal(20, added.Geometry.Extent.xmin, 6);
                Ui.Find<TextBox>(form, "textBoxX").Text = "5";
                Ui.Find<TextBox>(form, "textBoxY").Text = "0";
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            Command<MoveSelectedFeaturesCommand>().OnClick(null, EventArgs.Empty);
            Ui.Rethrow();
            Assert.Equal(25, added.Geometry.Extent.xmin, 6);
            Command<UndoCommand>().OnClick(null, EventArgs.Empty);
            Assert.Equal(20, added.Geometry.Extent.xmin, 6);
            Command<RedoCommand>().OnClick(null, EventArgs.Empty);
            Assert.Equal(25, added.Geometry.Extent.xmin, 6);

            layer.ClearFeatureSelection();
            layer.SetFeatureSelection(false, false, layer.FeatureTable.Rows.Cast<FeatureRow>().Where(r => r != added).ToArray());
            // a plain sketch cuts with a line once the setting gives Ctrl the area cut; the tool takes the line
            // shape when the mouse comes over the map
            viewer.Viewer.FeatureEditingSettings.ControlKeyCutsArea = true;
            var cut = Command<CutTool>();
            cut.OnClick(null, EventArgs.Empty);
            var map = (MapControl)viewer.Viewer.GetActiveOrFirstLinkedMapControl()!;
            cut.OnMouseMove(map, new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
            Sketch(cut, (4, -2), (4, 12));
            // parcel "a" is replaced by its two parts
            Assert.Equal(3, layer.FeatureTable.Rows.Cast<FeatureRow>().Count(r => r.RowState != System.Data.DataRowState.Deleted));

            Command<SaveFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
            Command<StopFeatureEditingCommand>().OnClick(null, EventArgs.Empty);
            Assert.False(layer.Editing);

            using var table = FeatureTableLoader.CreateLoader(shp, "plots").OpenExisting(ProcessInfo.NoDialog);
            var parts = table.Rows.Cast<FeatureRow>().Select(r => (r.Geometry.Extent.xmin, r.Geometry.Area())).Order().ToArray();
            Assert.Equal([(0.0, 40.0), (4.0, 60.0), (25.0, 100.0)], parts.Select(p => (Math.Round(p.Item1, 6), Math.Round(p.Item2, 6))));
        });
    }


    internal void Sketch(BaseSketchTool tool, params (double X, double Y)[] points)
    {
        foreach (var (x, y) in points)
            tool.AddPoint(MapInfo, new DVector3(x, y, 0), SketchSource.Viewer2D);
        tool.FinishSketch();
    }

    /// <summary>A new project with the shapefile as its one layer, drawn at 1 m a pixel around the parcels.</summary>
    internal FeatureLayer LoadPlots(string shp, Func<FeatureLayer, bool>? which = null)
    {
        NewProjectWith(viewer, shp);
        var layer = viewer.Viewer.FeatureLayers.Single(which ?? (_ => true));
        viewer.Viewer.SetMapExtent(new Extent(-20, -20, 60, 40), viewer.Viewer.GetActiveOrFirstLinkedMapControl());
        return layer;
    }

    /// <summary>A new project with the files as its layers (the attribute form not opened for new features); what an
    /// earlier test left in editing is dropped.</summary>
    internal static void NewProjectWith(ViewerFixture viewer, params string[] files)
    {
        foreach (var edited in viewer.Viewer.FeatureLayers.Where(l => l.Editing))
            edited.StopEditing(ProcessInfo.NoDialog, false);
        viewer.Viewer.CloseWithoutAsking = true;
        try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
        viewer.Viewer.FeatureEditingSettings.OpenFeatureAttributes = false;
        viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, files);
    }

    /// <summary>A UTM 32N polygon shapefile with parcel "a", the square 0 0 - 10 10.</summary>
    private static string MakePlots(params string[] more)
    {
        var folder = Directory.CreateTempSubdirectory("cv23e");
        var path = Path.Combine(folder.FullName, "plots.shp");
        using var driver = Gdal.GdalGetDriverByName("ESRI Shapefile");
        using var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null);
        var layer = created.CreateLayer("plots", GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference, OGRwkbGeometryType.wkbPolygon, null);
        using (var field = new FieldDefn("NAME", OGRFieldType.OFTString))
            layer.CreateField(field, 1);
        using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
        feature.SetFieldString(0, "a");
        feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))"));
        layer.CreateFeature(feature);
        foreach (var wkt in more)
        {
            using var next = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            next.SetFieldString(0, "b");
            next.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt(wkt));
            layer.CreateFeature(next);
        }
        return path;
    }
}
