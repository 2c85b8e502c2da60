using System.Runtime.InteropServices;
using System.Windows.Forms;
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// Selecting, measuring and editing: selection by location and by join, the feature
/// list, the viewer's feature search, distance to selected features, and topology auto-fix (TopologicalChecks), on
/// polygon shapefiles that the test writes through the GDAL bridge.
/// </summary>
[Collection("Viewer")]
public class ViewerSelectAndTopologyTests(ViewerFixture viewer)
{
    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    /// <summary>
    /// Plots a (x 0-10), b (x 20-30), c (x 40-50). Select by Location (Vector Checks menu): the plots that
    /// intersect the zone (x 5-25) are a and b. Select by Join: the plots whose NAME a row of the codes layer
    /// holds ("b", "c") are b and c (first refused while "selected join features" is checked and codes has no
    /// selection). The feature list shows b and c under plots; a click on c selects c. The search box of the
    /// tool bar: "A" (any case) selects a.
    /// </summary>
    [Fact]
    public void SelectByLocationJoinAndSearch()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string plotsShp = MakeShapefile("plots", ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))"),
                ("b", "POLYGON ((20 0, 30 0, 30 10, 20 10, 20 0))"), ("c", "POLYGON ((40 0, 50 0, 50 10, 40 10, 40 0))"));
            string zoneShp = MakeShapefile("zone", ("z", "POLYGON ((5 -5, 25 -5, 25 5, 5 5, 5 -5))"));
            string codesShp = MakeShapefile("codes", ("b", "POLYGON ((0 50, 1 50, 1 51, 0 51, 0 50))"), ("c", "POLYGON ((2 50, 3 50, 3 51, 2 51, 2 50))"));
            var layers = NewProjectWith(plotsShp, zoneShp, codesShp);
            var (plots, zone, codes) = (layers.Single(l => l.Name.StartsWith("plots")),
                layers.Single(l => l.Name.StartsWith("zone")), layers.Single(l => l.Name.StartsWith("codes")));
            string[] Selected() => plots.SelectedFeatures.Select(f => (string)f["NAME"]).Order().ToArray();

            Command<SelectByLocationCommand>().OnClick(null, EventArgs.Empty);
            var location = Application.OpenForms.OfType<SelectByLocationForm>().Single(f => !f.IsDisposed);
            PickInDialog(location, "buttonSelectSourceLayer", plots);
            PickInDialog(location, "button_SelectLayer", zone);
            Ui.Find<ComboBox>(location, "comboBoxRelation").SelectedValue = GeometryRelation.Intersects;
            Ui.Find<Button>(location, "button_Select").PerformClick();
            location.Close();
            Assert.Equal(["a", "b"], Selected());

            Command<SelectByJoinCommand>().OnClick(null, EventArgs.Empty);
            var join = Application.OpenForms.OfType<SelectByJoinForm>().Single(f => !f.IsDisposed);
            PickInDialog(join, "buttonSelectSourceLayer", plots);
            PickInDialog(join, "button_SelectLayer", codes);
            Ui.Find<ComboBox>(join, "comboBoxJoinField").SelectedItem = "NAME";
            Ui.Find<ComboBox>(join, "comboBoxJoinedLayersJoinField").SelectedItem = "NAME";
            // harmless mistake: "selected join features" (checked at first) with none selected in codes is refused
            var answered = new List<string>();
            using (AnswerMessageBoxes(answered))
                Ui.Find<Button>(join, "button_Select").PerformClick();
            Assert.Equal([ResLibViewerStrings.Check_your_input_], answered);
            Assert.Equal(["a", "b"], Selected());
            Ui.Find<CheckBox>(join, "checkBoxSelectedJoinFeatures").Checked = false;
            Ui.Find<Button>(join, "button_Select").PerformClick();
            join.Close();
            Assert.Equal(["b", "c"], Selected());

            // the feature list (Show Feature List) lists the selection under its layer; a click on c selects only c
            Command<ShowFeatureListFormCommand>().OnClick(null, EventArgs.Empty);
            var dock = Application.OpenForms.OfType<DockableFeatureSelectionForm>()
                .Single(f => f.UserControl != null && f.Text == ResLibViewerStrings.Feature_List);
            var list = Ui.Find<TreeView>(dock.UserControl, "treeView1");
            var layerNode = list.Nodes.Cast<TreeNode>().Single();
            Assert.Same(plots, layerNode.Tag);
            Assert.Equal(["b", "c"], layerNode.Nodes.Cast<TreeNode>().Select(n => (string)((FeatureRow)n.Tag)["NAME"]));
            dock.UserControl.SetSelection = true;
            list.SelectedNode = layerNode.Nodes[1];
            Assert.Equal(["c"], Selected());
            dock.Close();

            // the search box selects what it finds (instead of opening the identify window)
            viewer.Viewer.OtherSettings.OpenIdentifyFromFeatureSearch = false;
            zone.UseAsSearchLayer = codes.UseAsSearchLayer = false;
            plots.SearchFields = "NAME";
            var search = Command<SearchFeaturesCommand>();
            var box = FindToolStripItems(viewer.Manager.Form).OfType<ToolStripTextBox>().First(t => t.Name == search.Text);
            box.Text = "A";
            SendMessage(box.TextBox.Handle, 0x0102 /* WM_CHAR */, '\r', 0);
            Assert.Equal(["a"], Selected());
        });
    }

    /// <summary>
    /// With plots a (x 0-10) and b (x 20-30) selected, the Measure Distance to Selected Features tool
    /// clicked at (14, 5) lists a at 4 m and b at 6 m.
    /// </summary>
    [Fact]
    public void DistanceToSelectedFeatures()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string plotsShp = MakeShapefile("plots", ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))"),
                ("b", "POLYGON ((20 0, 30 0, 30 10, 20 10, 20 0))"), ("c", "POLYGON ((40 0, 50 0, 50 10, 40 10, 40 0))"));
            var plots = NewProjectWith(plotsShp).Single();
            plots.SetFeatureSelection(false, false, plots.Where(f => (string)f["NAME"] != "c").ToArray());
            var map = (MapControl)viewer.Viewer.GetActiveOrFirstLinkedMapControl()!;
            viewer.Viewer.SetMapExtent(new Extent(5, -5, 25, 15), map);

            var tool = Command<QUARONEX.LibViewer.MapTools.MeasureDistanceToSelectedFeaturesTool>();
            tool.OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<DistancesForm>().Single(f => !f.IsDisposed);
            var (x, y) = (map.MapInfo.MapToPixelX(14), map.MapInfo.MapToPixelY(5));
            tool.OnMouseDown(map, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            var rows = Ui.Find<DataGridView>(form, "dataGridView").Rows.Cast<DataGridViewRow>()
                .Select(r => double.Parse((string)r.Cells[2].Value)).ToArray();
            Assert.Equal([4.0, 6.0], rows.Select(d => Math.Round(d, 1)));
            form.Close();
        });
    }

    /// <summary>
    /// Topology auto-fix (Vector Checks menu): plot a (x 0-10) and plot b (x 8-20) overlap by 2 x 10 m; Remove
    /// overlaps cuts the overlap out of a, the earlier feature (area 100 to 80), and b keeps 120; one geometry
    /// is reported adjusted. Started first with the size limit on and no size entered, it is refused.
    /// </summary>
    [Fact]
    public void AutoFixTopologyRemovesTheOverlap()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            string plotsShp = MakeShapefile("plots", ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))"),
                ("b", "POLYGON ((8 0, 20 0, 20 10, 8 10, 8 0))"));
            var plots = NewProjectWith(plotsShp).Single();
            viewer.Viewer.SetMapExtent(new Extent(-20, -20, 40, 30), viewer.Viewer.GetActiveOrFirstLinkedMapControl());
            var answered = new List<string>();
            using var answering = AnswerMessageBoxes(answered);

            Command<AutoFixTopologyCommand>().OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<AutoFixTopologyForm>().Single(f => !f.IsDisposed);
            PickInDialog(form, "button_SelectLayer", plots);
            Ui.Find<CheckBox>(form, "checkBox_FillGaps").Checked = false;
            Ui.Find<CheckBox>(form, "checkBox_RemoveOverlaps").Checked = true;
            // harmless mistake: the size limit is on (as the form opens) but no size is entered
            Ui.Find<Button>(form, "button_start").PerformClick();
            Assert.Equal([ResLibViewerStrings.Check_your_input_], answered);
            Ui.Find<TextBox>(form, "textBox_maxSize").Text = "25";
            Ui.Find<Button>(form, "button_start").PerformClick();
            if (!form.IsDisposed)
                form.Close();
            Assert.Contains(answered, m => m.EndsWith("1"));
            Assert.Equal([("a", 80.0), ("b", 120.0)],
                plots.Select(f => ((string)f["NAME"], Math.Round(f.Geometry.Area(), 6))).Order());
            foreach (var edited in viewer.Viewer.FeatureLayers.Where(l => l.Editing))
                edited.StopEditing(QUARONEX.LibGo.Helpers.ProcessInfo.NoDialog, false);
        });
    }

    /// <summary>
    /// The status layer (StatusLayer module): Set Approved Status with no status layer is refused (the
    /// harmless mistake); Create Status Layer makes the GeoPackage chosen in the save dialog; Set Approved Status
    /// then adds the map's extent as a polygon with Comment "OK", which Save Edits writes to the file.
    /// </summary>
    [Fact]
    public void StatusLayerApprovesTheMapExtent()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            NewProjectWith(MakeShapefile("plots", ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))")));
            var map = viewer.Viewer.GetActiveOrFirstLinkedMapControl()!;
            viewer.Viewer.SetMapExtent(new Extent(-20, -20, 40, 30), map);
            var answered = new List<string>();
            using (AnswerMessageBoxes(answered))
                Command<SetApprovedStatusCommand>().OnClick(null, EventArgs.Empty);
            Assert.Equal([ResLibViewerStrings.No_Status_Layer_found_], answered);

            string file = Path.Combine(Directory.CreateTempSubdirectory("cv23st").FullName, "status.gpkg");
            ViewerTestHelpers.ChooseFileInDialog(file);
            Command<CreateStatusLayerCommand>().OnClick(null, EventArgs.Empty);
            var status = viewer.Viewer.FeatureLayers.Single(l => l.IsStatusLayer);
            Assert.Equal(file, status.FilePath);
            Command<SetApprovedStatusCommand>().OnClick(null, EventArgs.Empty);
            var extent = map.MapInfo.Extent;
            var approved = status.Single();
            Assert.Equal("OK", approved["Comment"]);
            Assert.Equal(extent.Area, approved.Geometry.Area(), 3);
            using (AnswerMessageBoxes(answered))
                SaveFeatureEditingCommand.SaveEditing(status);
            status.StopEditing(QUARONEX.LibGo.Helpers.ProcessInfo.NoDialog, false);

            using var table = FeatureTableLoader.CreateLoader(file).OpenExisting(QUARONEX.LibGo.Helpers.ProcessInfo.NoDialog);
            var row = table.Rows.Cast<FeatureRow>().Single();
            Assert.Equal(("OK", Math.Round(extent.Area, 3)), ((string)row["Comment"], Math.Round(row.Geometry.Area(), 3)));
        });
    }

    /// <summary>
    /// Work-layer editing (WorklayerEditing module): a line layer made the work layer (the Worklayer
    /// constraint chosen in its Feature edit constraint form), its triangle
    /// (0 0, 10 0, 5 8) closed and the line 30 0 - 40 0 open; Check worklayer consistency lists the two loose
    /// ends of the open line and selects it.
    /// </summary>
    [Fact]
    public void CheckWorklayerFindsTheLooseEnds()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var roads = NewProjectWith(MakeShapefile("roads", OGRwkbGeometryType.wkbLineString,
                ("a", "LINESTRING (0 0, 10 0)"), ("b", "LINESTRING (10 0, 5 8)"), ("c", "LINESTRING (5 8, 0 0)"),
                ("d", "LINESTRING (30 0, 40 0)"))).Single();
            // the layer's Feature edit constraint property: its editor's form, Worklayer chosen, OK
            using (var constraints = new QUARONEX.LibViewer.FeatureEditConstraints.FeatureEditConstraintsForm(roads.FeatureEditConstraint, roads))
            {
                Ui.WhenShown<QUARONEX.LibViewer.FeatureEditConstraints.FeatureEditConstraintsForm>(form =>
                {
                    var kind = Ui.Find<ComboBox>(form, "comboBoxFeatureEdit");
                    kind.SelectedIndex = kind.Items.Cast<QUARONEX.LibViewer.FeatureEditConstraints.IFeatureEditUserControl>()
                        .ToList().FindIndex(c => c.FeatureEditName == ResLibViewerStrings.Worklayer);
                    Ui.Find<Button>(form, "buttonOK").PerformClick();
                });
                Assert.Equal(DialogResult.OK, constraints.ShowDialog());
                Ui.Rethrow();
                roads.FeatureEditConstraint = constraints.FeatureEdit;
            }
            Assert.True(roads.IsWorkLayer);
            Command<CheckWorklayerCommand>().OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<CheckWorkayerForm>().Single(f => !f.IsDisposed);
            Assert.Same(roads, Ui.Find<ComboBox>(form, "comboBox_layer").SelectedItem);
            Ui.Find<Button>(form, "button_start").PerformClick();
            var looseEnds = Ui.Find<ListBox>(form, "listBox_looseEnds").Items.Cast<string>().ToArray();
            form.Close();
            Assert.Equal(["30 / 0", "40 / 0"], looseEnds.Select(e => e[(e.IndexOf(": ") + 2)..]).Order());
            Assert.Equal(["d"], roads.SelectedFeatures.Select(f => (string)f["NAME"]));
        });
    }

    /// <summary>
    /// Select Polygons (Vector Checks menu) closer than 5 m, on a map in WGS84, on plots a (x 0-10), b (x 12-20), c (x 40-50)
    /// and d, a row without geometry: a and b, 2 m apart, are selected, and d as empty (checked as the form opens).
    /// </summary>
    [Fact]
    public void SelectPolygonsCloserThanADistancePassesOverARowWithoutGeometry()
    {
        Assert.SkipWhen(viewer.GdalFailure != null, "GDAL did not start (no gdal.dll bridge)");
        viewer.Run(() =>
        {
            var plots = NewProjectWith(MakeShapefile("plots", ("a", "POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))"),
                ("b", "POLYGON ((12 0, 20 0, 20 10, 12 10, 12 0))"), ("c", "POLYGON ((40 0, 50 0, 50 10, 40 10, 40 0))"), ("d", null!))).Single();
            // a map in WGS84: the distance is measured in the UTM zone of each plot
            viewer.Viewer.SetSpatialReference(QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GcsWgs84);
            Command<SelectPolygonsCommand>().OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<SelectPolygonsForm>().Single(f => !f.IsDisposed);
            PickInDialog(form, "button_SelectLayer1", plots);
            Ui.Find<CheckBox>(form, "checkBoxCloser").Checked = true;
            Ui.Find<TextBox>(form, "textBoxDist").Text = "5";
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            Assert.Equal(["a", "b", "d"], plots.SelectedFeatures.Select(f => (string)f["NAME"]).Order());
        });
    }

    private FeatureLayer[] NewProjectWith(params string[] files)
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { Command<NewProjectCommand>().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
        viewer.Viewer.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, files);
        return viewer.Viewer.FeatureLayers.ToArray();
    }


    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, nint wParam, nint lParam);

    private static IEnumerable<ToolStripItem> FindToolStripItems(Control parent)
    {
        foreach (Control control in parent.Controls)
        {
            if (control is ToolStrip strip)
                foreach (ToolStripItem item in strip.Items)
                    yield return item;
            foreach (var item in FindToolStripItems(control))
                yield return item;
        }
    }

    /// <summary>Clicks the form's button, and in the layer dialog it opens picks the layer and clicks OK.</summary>
    private static void PickInDialog(Form form, string button, params object[] layers)
    {
        Ui.WhenShown<SelectFromTreeForm>(dialog =>
        {
            Ui.Find<SelectFromTreeControl>(dialog, "_controlSelectFromTree").setSelectedObjects(layers);
            Ui.Find<Button>(dialog, "button_OK").PerformClick();
        });
        Ui.Find<Button>(form, button).PerformClick();
        Ui.Rethrow();
    }

    /// <summary>A UTM 32N polygon (or type) shapefile with a NAME field and the given rows.</summary>
    private static string MakeShapefile(string name, params (string Name, string Wkt)[] rows)
        => MakeShapefile(name, OGRwkbGeometryType.wkbPolygon, rows);

    /// <summary>A shapefile (a GeoPackage when name ends in .gpkg) of the rows in EPSG:32632 with their NAME.</summary>
    internal static string MakeShapefile(string name, OGRwkbGeometryType type, params (string Name, string Wkt)[] rows)
    {
        var folder = Directory.CreateTempSubdirectory("cv23s");
        var path = Path.Combine(folder.FullName, Path.HasExtension(name) ? name : name + ".shp");
        using var driver = Gdal.GdalGetDriverByName(path.EndsWith(".gpkg") ? "GPKG" : "ESRI Shapefile");
        using var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null);
        var layer = created.CreateLayer(Path.GetFileNameWithoutExtension(name), GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference, type, null);
        using (var field = new FieldDefn("NAME", OGRFieldType.OFTString))
            layer.CreateField(field, 1);
        foreach (var (value, wkt) in rows)
        {
            using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            feature.SetFieldString(0, value);
            if (wkt != null)
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt(wkt));
            layer.CreateFeature(feature);
        }
        return path;
    }
}
