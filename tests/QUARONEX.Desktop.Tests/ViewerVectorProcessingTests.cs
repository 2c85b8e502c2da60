using System.Windows.Forms;
using OSGeo.OGR;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using static ViewerTestHelpers;

/// <summary>
/// The vector processing modules of CyraVel Express in the running program: each module's command opens its
/// form, the layers are picked in the form's layer dialog as the user picks them, and the job runs from the start
/// button on shapefiles the test makes (UTM 32N, metres, through the GDAL bridge). Results are read back from the
/// written files.
/// </summary>
[Collection("Viewer")]
public class ViewerVectorProcessingTests(ViewerFixture viewer)
{
    /// <summary>Parcels a (10 x 20 m), b (30 x 40 m), c (3 x 4 m); classes x, y, x.</summary>
    private static string Parcels(string dir) => Shp(dir, "parcels", OGRwkbGeometryType.wkbPolygon, ["NAME:s", "CLS:s", "VAL:r"],
        ["POLYGON ((0 0, 10 0, 10 20, 0 20, 0 0))", "a", "x", 5.0],
        ["POLYGON ((20 0, 50 0, 50 40, 20 40, 20 0))", "b", "y", 15.0],
        ["POLYGON ((60 0, 63 0, 63 4, 60 4, 60 0))", "c", "x", 25.0]);

    /// <summary>Points 1 in parcel a, 2 in parcel b, 3 outside; classes x, y, x.</summary>
    private static string Points(string dir) => Shp(dir, "pts", OGRwkbGeometryType.wkbPoint, ["PID:i", "KIND:s"],
        ["POINT (5 5)", 1, "x"], ["POINT (25 5)", 2, "y"], ["POINT (70 70)", 3, "x"]);

    /// <summary>Buffer of 5 m around parcel a (10 x 20 m): 200 + 5 * 2 * (10 + 20) + the four corner arcs, a circle of
    /// radius 5 drawn with 8 segments a quarter (32 * 25 / 2 * sin(2 pi / 32) = 78.04 m²): 578.04 m².</summary>
    [Fact]
    public void BufferOfAParcel()
    {
        string dir = TempDir(), output = Path.Combine(dir, "buffered.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            parcels.SetFeatureSelection(false, false, parcels.FeatureTable.GetFeatures("NAME = 'a'"));
            var form = Open<BufferFeaturesForm, BufferFeaturesCommand>();
            Pick(form, "button_SelectLayer", parcels);
            Ui.Find<CheckBox>(form, "checkBox_selected").Checked = true;
            Ui.Find<RadioButton>(form, "radioButton_Buffer").Checked = true;
            Ui.Find<TextBox>(form, "textBox_size").Text = "5";
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var areas = Read(viewer, output, t => t.Rows.Cast<FeatureRow>().Select(r => r.Geometry.GetPolygonComponents()!.Area).ToArray());
        Assert.Equal(578.04, Assert.Single(areas), 0.05);
    }

    /// <summary>Dissolve by CLS, parts not kept apart: x (a and c, 212 m²) and y (b, 1200 m²).</summary>
    [Fact]
    public void DissolveByClass()
    {
        string dir = TempDir(), output = Path.Combine(dir, "dissolved.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var form = Open<DissolveForm, DissolveFeaturesCommand>();
            Pick(form, "button_SelectLayer", parcels);
            var fields = Ui.Find<CheckedListBox>(form, "checkedListBoxDissolveFields");
            fields.SetItemChecked(fields.Items.IndexOf("CLS"), true);
            Ui.Find<CheckBox>(form, "checkBox_PreventMultiParts").Checked = false;
            Ui.Find<TextBox>(form, "textBox_Output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var groups = Read(viewer, output, t => t.Rows.Cast<FeatureRow>()
            .ToDictionary(r => (string)r["CLS"], r => r.Geometry.GetPolygonComponents()!.Area));
        Assert.Equal(2, groups.Count);
        Assert.Equal(212, groups["x"], 1e-6);
        Assert.Equal(1200, groups["y"], 1e-6);
    }

    /// <summary>Clipping the points by the parcels writes one file a parcel, named after the layer and the parcel's
    /// NAME: pts_a holds point 1, pts_b point 2, pts_c none.</summary>
    [Fact]
    public void ClipPointsByParcels()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "clipped");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var points = Load(Points(dir));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<FeatureClassClippingForm, FeatureClassClippingCommand>();
            Pick(form, "button_SelectLayer", parcels);
            Pick(form, "button_SelectInputLayer", points);
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            Ui.Find<TextBox>(form, "textBox_Buffer").Text = "0";
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        Assert.Equal([1], Read(viewer, Path.Combine(folder, "pts_a.shp"), PointIds));
        Assert.Equal([2], Read(viewer, Path.Combine(folder, "pts_b.shp"), PointIds));
        Assert.Empty(Read(viewer, Path.Combine(folder, "pts_c.shp"), PointIds));
    }

    /// <summary>Clipping two layers into a folder a parcel, empty results discarded: each parcel's folder keeps the file
    /// of the layer that has features there though the other layer has none (pts in a and b, marks in c).</summary>
    [Fact]
    public void ClipTwoLayersIntoFoldersKeepsEachFile()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "clipped");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var points = Load(Points(dir));
            var marks = Load(Shp(dir, "marks", OGRwkbGeometryType.wkbPoint, ["PID:i", "KIND:s"], ["POINT (61 1)", 4, "x"]));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<FeatureClassClippingForm, FeatureClassClippingCommand>();
            Pick(form, "button_SelectLayer", parcels);
            Pick(form, "button_SelectInputLayer", points, marks);
            Ui.Find<CheckBox>(form, "checkBoxCreateDirectoryPerClipFeature").Checked = true;
            Ui.Find<CheckBox>(form, "checkBoxDiscardEmpty").Checked = true;
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            Ui.Find<TextBox>(form, "textBox_Buffer").Text = "0";
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        Assert.Equal([1], Read(viewer, Path.Combine(folder, "a", "pts.shp"), PointIds));
        Assert.Equal([2], Read(viewer, Path.Combine(folder, "b", "pts.shp"), PointIds));
        Assert.Equal([4], Read(viewer, Path.Combine(folder, "c", "marks.shp"), PointIds));
    }

    /// <summary>A clip layer without polygons (an empty polygon shapefile) is refused with "Check your input" and
    /// writes nothing.</summary>
    [Fact]
    public void ClipLayerWithoutPolygonsIsRefused()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "clipped");
        var messages = new List<string>();
        viewer.Run(() =>
        {
            NewProject();
            var empty = Load(Shp(dir, "empty", OGRwkbGeometryType.wkbPolygon, ["NAME:s"]));
            var points = Load(Points(dir));
            using var answering = AnswerMessageBoxes(messages);
            var form = Open<FeatureClassClippingForm, FeatureClassClippingCommand>();
            Pick(form, "button_SelectLayer", empty);
            Pick(form, "button_SelectInputLayer", points);
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        Assert.Equal([ResLibViewerStrings.Check_your_input_], messages);
        Assert.False(Directory.Exists(folder));
    }

    /// <summary>Splitting the points by KIND writes pts_x (points 1 and 3) and pts_y (point 2).</summary>
    [Fact]
    public void SplitPointsByAttribute()
    {
        string dir = TempDir(), folder = Path.Combine(dir, "split");
        Directory.CreateDirectory(folder);
        viewer.Run(() =>
        {
            NewProject();
            var points = Load(Points(dir));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<FeatureClassSplitByAttributeForm, FeatureClassSplitByAttributeCommand>();
            Pick(form, "button_SelectInputLayer", points);
            var field = Ui.Find<ComboBox>(form, "comboBox_NameField");
            field.SelectedItem = field.Items.Cast<System.Data.DataColumn>().Single(c => c.ColumnName == "KIND");
            Ui.Find<TextBox>(form, "textBox_folder").Text = folder;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        Assert.Equal([1, 3], Read(viewer, Path.Combine(folder, "pts_x.shp"), PointIds));
        Assert.Equal([2], Read(viewer, Path.Combine(folder, "pts_y.shp"), PointIds));
    }

    /// <summary>Intersection of the parcels with a zone (0..25 x 0..50): all of a (200 m²) and 5 x 40 m of b.</summary>
    [Fact]
    public void IntersectionWithAZone()
    {
        string dir = TempDir(), output = Path.Combine(dir, "intersection.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var zone = Load(Zone(dir));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<IntersectVectorLayerForm, IntersectVectorLayerCommand>();
            Pick(form, "button_SelectLayer1", parcels);
            Pick(form, "button_SelectLayer2", zone);
            Ui.Find<ComboBox>(form, "comboBoxResultGeometryType").SelectedValue = GeometryType.Polygon;
            Ui.Find<TextBox>(form, "textBox_Output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var areas = Read(viewer, output, t => t.Rows.Cast<FeatureRow>()
            .ToDictionary(r => (string)r["NAME"], r => (r.Geometry.GetPolygonComponents()!.Area, (string)r["ZONE"])));
        Assert.Equal(["a", "b"], areas.Keys.Order());
        Assert.Equal((200.0, "z1"), areas["a"]);
        Assert.Equal((200.0, "z1"), areas["b"]);
    }

    /// <summary>Symmetric difference of two overlapping squares, s1 (0..10 x 0..10) and s2 (5..15 x 5..15), which
    /// share 5 x 5 m: s1 minus s2 and s2 minus s1, 100 - 25 = 75 m² each, each with its own layer's attribute.</summary>
    [Fact]
    public void SymmetricDifferenceOfTwoSquares()
    {
        string dir = TempDir(), output = Path.Combine(dir, "difference.shp");
        viewer.Run(() =>
        {
            NewProject();
            var s1 = Load(Shp(dir, "s1", OGRwkbGeometryType.wkbPolygon, ["A:s"], ["POLYGON ((0 0, 10 0, 10 10, 0 10, 0 0))", "s1"]));
            var s2 = Load(Shp(dir, "s2", OGRwkbGeometryType.wkbPolygon, ["B:s"], ["POLYGON ((5 5, 15 5, 15 15, 5 15, 5 5))", "s2"]));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<SymmetricDifferenceVectorLayerForm, SymmetricDifferenceVectorLayerCommand>();
            Pick(form, "button_SelectLayer1", s1);
            Pick(form, "button_SelectLayer2", s2);
            Ui.Find<TextBox>(form, "textBox_Output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var areas = Read(viewer, output, t => t.Rows.Cast<FeatureRow>()
            .ToDictionary(r => r["A"] as string is { Length: > 0 } a ? a : (string)r["B"], r => r.Geometry.GetPolygonComponents()!.Area));
        Assert.Equal(["s1", "s2"], areas.Keys.Order());
        Assert.Equal(75, areas["s1"], 1e-6);
        Assert.Equal(75, areas["s2"], 1e-6);
    }

    /// <summary>Combining all geometries of the parcels and of two zones, z1 (0..25 x 0..50) and z2 (100..110 x 0..10)
    /// that meets no parcel: a and 5 x 40 m of b within z1, the rest of b, c (within no zone) and z2 whole, and z1 outside
    /// the parcels, 1250 - 200 - 200 = 850 m².</summary>
    [Fact]
    public void CombineKeepsFeaturesWithoutOverlap()
    {
        string dir = TempDir(), output = Path.Combine(dir, "combined.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var zones = Load(Shp(dir, "zones", OGRwkbGeometryType.wkbPolygon, ["ZONE:s"],
                ["POLYGON ((0 0, 25 0, 25 50, 0 50, 0 0))", "z1"], ["POLYGON ((100 0, 110 0, 110 10, 100 10, 100 0))", "z2"]));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<CombineVectorLayersForm, IdentityVectorLayerCommand>();
            Pick(form, "button_SelectLayer1", parcels);
            Pick(form, "button_SelectLayer2", zones);
            Ui.Find<RadioButton>(form, "radioButton_geoAll").Checked = true;
            Ui.Find<TextBox>(form, "textBox_Output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var pieces = Read(viewer, output, t => t.Rows.Cast<FeatureRow>()
            .Select(r => $"{r["NAME"]}/{r["ZONE"]} {r.Geometry.GetPolygonComponents()!.Area:0}").Order(StringComparer.Ordinal).ToArray());
        Assert.Equal(["/z1 850", "/z2 100", "a/z1 200", "b/ 1000", "b/z1 200", "c/ 12"], pieces);
    }

    /// <summary>Merging parcels and the zone gives their 4 features, each with its source layer's name.</summary>
    [Fact]
    public void MergeParcelsAndZone()
    {
        string dir = TempDir(), output = Path.Combine(dir, "merged.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var zone = Load(Zone(dir));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<MergeFeatureClassesForm, MergeFeatureClassesCommand>();
            Pick(form, "buttonAdd", parcels, zone);
            Ui.Find<CheckBox>(form, "checkBox_CreateSourceField").Checked = true;
            Ui.Find<TextBox>(form, "textBox_SourceField").Text = "SRC";
            Ui.Find<TextBox>(form, "textBox_output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var sources = Read(viewer, output, t => t.Rows.Cast<FeatureRow>().Select(r => (string)r["SRC"]).Order().ToArray());
        Assert.Equal(["parcels", "parcels", "parcels", "zone"], sources);
    }

    /// <summary>The union of all parcels is one feature of 1412 m².</summary>
    [Fact]
    public void UnionOfAllParcels()
    {
        string dir = TempDir(), output = Path.Combine(dir, "union.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var form = Open<UnionPolygonsForm, UnionPolygonsCommand>();
            Pick(form, "button_SelectLayer", parcels);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var areas = Read(viewer, output, t => t.Rows.Cast<FeatureRow>().Select(r => r.Geometry.GetPolygonComponents()!.Area).ToArray());
        Assert.Equal(1412, Assert.Single(areas), 1e-6);
    }

    /// <summary>Spatial join (intersects, one to one) of the points with the parcels: point 1 gets parcel a's NAME and
    /// VAL, point 2 parcel b's; point 3 joins nothing and is left out.</summary>
    [Fact]
    public void SpatialJoinOfPointsAndParcels()
    {
        string dir = TempDir(), output = Path.Combine(dir, "joined.shp");
        viewer.Run(() =>
        {
            NewProject();
            var points = Load(Points(dir));
            var parcels = Load(Parcels(dir));
            using var answering = AnswerMessageBoxes([]);
            var form = Open<SpatialJoinForm, SpatialJoinCommand>();
            Pick(form, "button_SelectInputLayer", points);
            Pick(form, "button_selectJoinLayer", parcels);
            Ui.Find<ComboBox>(form, "comboBoxRelation").SelectedValue = GeometryRelation.Intersects;
            Ui.Find<TextBox>(form, "textBox_output").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var joined = Read(viewer, output, t => t.Rows.Cast<FeatureRow>()
            .ToDictionary(r => Convert.ToInt32(r["PID"]), r => ((string)r["NAME"], Convert.ToDouble(r["VAL"]))));
        Assert.Equal(2, joined.Count);
        Assert.Equal(("a", 5.0), joined[1]);
        Assert.Equal(("b", 15.0), joined[2]);
    }

    /// <summary>A point grid of 10 m spacing over parcel b (30 x 40 m): 3 columns x 4 rows from (25, 35).</summary>
    [Fact]
    public void SamplingGridOverAParcel()
    {
        string dir = TempDir(), output = Path.Combine(dir, "grid.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            parcels.SetFeatureSelection(false, false, parcels.FeatureTable.GetFeatures("NAME = 'b'"));
            var form = Open<CreateSamplingGridForm, CreateSamplingGridCommand>();
            Pick(form, "button_SelectInput", parcels);
            Ui.Find<CheckBox>(form, "checkBox_SelectedFeatures").Checked = true;
            Ui.Find<RadioButton>(form, "radioButton_Points").Checked = true;
            Ui.Find<RadioButton>(form, "radioButton_PointDistance").Checked = true;
            Ui.Find<TextBox>(form, "textBox_PointDistance").Text = "10";
            Ui.Find<TextBox>(form, "textBox_outfile").Text = output;
            Ui.Find<Button>(form, "btnOk").PerformClick();
            form.Close();
            NewProject();
        });
        var points = Read(viewer, output, t => t.Rows.Cast<FeatureRow>().Select(r => ((DPoint)r.Geometry).Vec2).ToArray());
        Assert.Equal(12, points.Length);
        Assert.Contains(new DVector2(25, 35), points);
        Assert.Contains(new DVector2(45, 5), points);
    }

    /// <summary>The extent of the parcels layer written as a feature: 0, 0, 63, 40.</summary>
    [Fact]
    public void LayerExtentWritten()
    {
        string dir = TempDir(), output = Path.Combine(dir, "extents.shp");
        viewer.Run(() =>
        {
            NewProject();
            var parcels = Load(Parcels(dir));
            var form = Open<GetLayerExtentsForm, GetLayerExtentsCommand>();
            Pick(form, "button_SelectLayer1", parcels);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var extent = Read(viewer, output, t => t.Rows.Cast<FeatureRow>().Select(r =>
            new[] { r["xmin"], r["ymin"], r["xmax"], r["ymax"] }.Select(Convert.ToDouble).ToArray()).Single());
        Assert.Equal([0.0, 0.0, 63.0, 40.0], extent);
    }

    /// <summary>Geometry conversion, points to line: (0 0), (30 0), (30 40) become one line of 70 m.</summary>
    [Fact]
    public void PointsToLine()
    {
        string dir = TempDir(), output = Path.Combine(dir, "line.shp");
        viewer.Run(() =>
        {
            NewProject();
            var corners = Load(Shp(dir, "corners", OGRwkbGeometryType.wkbPoint, ["PID:i"],
                ["POINT (0 0)", 1], ["POINT (30 0)", 2], ["POINT (30 40)", 3]));
            var form = Open<PointsToLineForm, PointsToLineCommand>();
            Pick(form, "button_SelectLayer", corners);
            Ui.Find<TextBox>(form, "textBox_file").Text = output;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            NewProject();
        });
        var lengths = Read(viewer, output, t => t.Rows.Cast<FeatureRow>().Select(r => ((DPolyline)r.Geometry).TotalLength).ToArray());
        Assert.Equal(70, Assert.Single(lengths), 1e-6);
    }

    private static string Zone(string dir) => Shp(dir, "zone", OGRwkbGeometryType.wkbPolygon, ["ZONE:s"],
        ["POLYGON ((0 0, 25 0, 25 50, 0 50, 0 0))", "z1"]);

    private static int[] PointIds(FeatureTable table)
        => table.Rows.Cast<FeatureRow>().Select(r => Convert.ToInt32(r["PID"])).Order().ToArray();

    /// <summary>File > New, as the user clicks it; what an earlier test left is dropped without the save question, and the
    /// written files are closed before they are read back.</summary>
    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    /// <summary>Adds the layer of path to the map.</summary>
    private FeatureLayer Load(string path)
    {
        var main = viewer.Viewer;
        var layer = Assert.IsAssignableFrom<FeatureLayer>(main.LoadLayers(MapViewerManager.LoadLayerMode.All, path));
        main.AddLayers(layer);
        return layer;
    }

    /// <summary>Runs the module's command as its menu item or toolbar button does and returns the form it shows.</summary>
    private TForm Open<TForm, TCommand>() where TForm : Form where TCommand : BaseCommand
    {
        viewer.Viewer.ArrangeableCommands.Values.OfType<TCommand>().Single().OnClick(null, EventArgs.Empty);
        return Application.OpenForms.OfType<TForm>().Last(f => f.Visible);
    }

    /// <summary>Clicks the form's layer button and picks the layers in the layer dialog it opens.</summary>
    private static void Pick(Control form, string button, params object[] layers)
    {
        Ui.WhenShown<SelectFromTreeForm>(dialog =>
        {
            Ui.Find<SelectFromTreeControl>(dialog, "_controlSelectFromTree").setSelectedObjects(layers);
            Ui.Find<Button>(dialog, "button_OK").PerformClick();
        });
        Ui.Find<Button>(form, button).PerformClick();
        Ui.Rethrow();
    }

    /// <summary>A shapefile in UTM 32N with fields "NAME:s" (string), "VAL:r" (real), "PID:i" (integer) and rows of
    /// a WKT geometry followed by the field values.</summary>
    internal static string Shp(string dir, string name, OGRwkbGeometryType type, string[] fields, params object[][] rows)
    {
        string path = Path.Combine(dir, name + ".shp");
        using var driver = OSGeo.GDAL.Gdal.GdalGetDriverByName("ESRI Shapefile");
        using var created = driver.Create(path, 0, 0, 0, OSGeo.GDAL.GDALDataType.GDT_Unknown, null);
        var layer = created.CreateLayer(name, GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference, type, null);
        foreach (var field in fields)
            layer.CreateField(new FieldDefn(field[..^2], field[^1] switch
            {
                's' => OGRFieldType.OFTString,
                'r' => OGRFieldType.OFTReal,
                _ => OGRFieldType.OFTInteger,
            }), 1);
        foreach (var row in rows)
        {
            using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
            feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt((string)row[0]));
            for (int i = 1; i < row.Length; i++)
            {
                switch (row[i])
                {
                    case string s: feature.SetFieldString(i - 1, s); break;
                    case double d: feature.SetFieldDouble(i - 1, d); break;
                    default: feature.SetFieldInteger(i - 1, (int)row[i]); break;
                }
            }
            layer.CreateFeature(feature);
        }
        return path;
    }

    /// <summary>Reads a written file back on the viewer's thread, as the viewer opens it.</summary>
    internal static T Read<T>(ViewerFixture viewer, string path, Func<FeatureTable, T> read)
    {
        T result = default!;
        viewer.Run(() =>
        {
            using var table = path.OpenFeatureTableLoader().OpenExisting(ProcessInfo.NoDialog);
            result = read(table);
        });
        return result;
    }

    internal static string TempDir() => Directory.CreateTempSubdirectory("cv26").FullName;

}
