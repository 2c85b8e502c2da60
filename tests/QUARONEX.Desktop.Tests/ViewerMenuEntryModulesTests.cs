using System.Reflection;
using System.Windows.Forms;
using OSGeo.OGR;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using static ViewerVectorProcessingTests;

/// <summary>
/// The modules of CyraVel Express that add no form of their own but an entry of a menu, a context menu,
/// a property or an operation elsewhere (GPS track cleaning, attribute comparison, CyraVel Mobile data, field
/// calculator expressions, graphics from geometry strings, layer files, layer effects, on-screen info, the rotated
/// map), each run where the program offers it, on shapefiles the test makes.
/// </summary>
[Collection("Viewer")]
public class ViewerMenuEntryModulesTests(ViewerFixture viewer)
{
    /// <summary>CleanGPSTrack (GPS menu): with at most HDOP 2 and at least 4 satellites, the fix of HDOP 5 and the fix
    /// of 3 satellites are deleted in an edit session; saved, one of three stays.</summary>
    [Fact]
    public void CleanGpsTrackDeletesBadFixes()
    {
        string dir = TempDir();
        var messages = new List<string>();
        viewer.Run(() =>
        {
            var track = Load(Shp(dir, "track", OGRwkbGeometryType.wkbPoint, ["HDOP:r", "Satellites:i"],
                ["POINT (0 0)", 1.0, 8], ["POINT (10 0)", 5.0, 8], ["POINT (20 0)", 1.0, 3]));
            using var answering = ViewerTestHelpers.AnswerMessageBoxes(messages);
            MenuItem("menuItem_CleanGPSTrack").PerformClick();
            var form = Application.OpenForms.OfType<CleanGPSTrackForm>().Last(f => f.Visible);
            Assert.Same(track, Ui.Find<ComboBox>(form, "comboBox_layer").SelectedItem);
            Ui.Find<NumericUpDown>(form, "numericUpDown_maxHdop").Value = 2;
            Ui.Find<NumericUpDown>(form, "numericUpDown_minSatellites").Value = 4;
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            SaveFeatureEditingCommand.SaveEditing(track);
            track.StopEditing(QUARONEX.LibGo.Helpers.ProcessInfo.NoDialog, false);
        });
        Assert.Contains(string.Format(ResLibViewerStrings.Number_of_deleted_features___0_, 2), messages);
        Assert.Equal([(1.0, 8)], Read(viewer, Path.Combine(dir, "track.shp"),
            t => t.Rows.Cast<FeatureRow>().Select(r => (Convert.ToDouble(r["HDOP"]), Convert.ToInt32(r["Satellites"]))).ToArray()));
    }

    /// <summary>CompareAttributes (selection toolbar): parcels a and c, both of class x, show CLS as the same and NAME
    /// as different.</summary>
    [Fact]
    public void CompareAttributesOfTwoParcels()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            var parcels = Load(Parcels(dir));
            parcels.SetFeatureSelection(false, false, parcels.FeatureTable.GetFeatures("CLS = 'x'"));
            var command = Command<CompareAttributesCommand>();
            command.OnClick(null, EventArgs.Empty);
            var grids = Ui.Find<FlowLayoutPanel>(command.GetOrCreateForm().UserControl, "flowLayoutPanel1").Controls.OfType<PropertyGrid>().ToList();
            Assert.Equal(2, grids.Count);
            foreach (var grid in grids)
            {
                var specs = ((PropBag)grid.SelectedObject).PropSpecs.Values;
                Assert.Equal(ResLibViewerStrings.Same, specs.Single(p => p.Name == "CLS").Category);
                Assert.Equal(ResLibViewerStrings._different_, specs.Single(p => p.Name == "NAME").Category);
            }
            command.GetOrCreateForm().Close();
        });
    }

    /// <summary>CyravelMobile (Add Data > CyraVel Mobile data, a menu that Express leaves out of its File menu; the form
    /// as the menu item opens it once the folder is chosen): the folder's layer file comes in as a group with the
    /// parcels, its photo description as a multimedia layer at 11° E 48° N.</summary>
    [Fact]
    public void CyravelMobileDataIsAdded()
    {
        string dir = TempDir(), mobile = Directory.CreateDirectory(Path.Combine(dir, "GMMData")).FullName;
        File.WriteAllText(Path.Combine(mobile, "photo1.json"), """
            {"Media type":"photo","Name":"P1","File name":"p1.jpg","Longitude":11.0,"Latitude":48.0,"Altitude":null}
            """);
        viewer.Run(() =>
        {
            Load(Parcels(dir)).CreateLayerFile(Path.Combine(mobile, "parcels.layer"));
            NewProject();
            var form = new AddCyraVelMobileDataForm(viewer.Viewer, mobile);
            form.Show(viewer.Manager.Form);
            Ui.Find<Button>(form, "button_start").PerformClick();
            form.Close();
            var group = viewer.Viewer.LayerGroup.SubNodes.OfType<GroupLayer>().Single(g => g.Name == mobile);
            Assert.Equal(3, group.SubNodes.OfType<FeatureLayer>().Single().FeatureCount);
            var photo = viewer.Viewer.GraphicsGroup.NodeAndRealSubNodes.OfType<MultimediaLayer>().Single();
            Assert.Equal("P1", photo.Name);
            var lonLat = viewer.Viewer.ToWgs84Transform!.Transform(((DPoint)photo.Geometry).Vec2);
            Assert.Equal(11, lonLat.X, 1e-6);
            Assert.Equal(48, lonLat.Y, 1e-6);
        });
    }

    /// <summary>FieldCalculatorExpression (the attribute table's field calculator): the expression [VAL] * 2 + 1 gives
    /// 11, 31, 51, saved to the file.</summary>
    [Fact]
    public void FieldCalculatorExpressionIsSaved()
    {
        string dir = TempDir(), file = Parcels(dir);
        viewer.Run(() =>
        {
            var parcels = Load(file);
            using var answering = ViewerTestHelpers.AnswerMessageBoxes([]);
            parcels.ShowAttributeTable();
            var table = Application.OpenForms.Cast<Form>().Prepend(viewer.Manager.Form)
                .SelectMany(f => f.Controls.Find(nameof(FeatureAttributeTableForm), true)).OfType<FeatureAttributeTableForm>().First(c => !c.IsDisposed);
            Ui.WhenShown<FieldCalculatorForm>(form =>
            {
                var field = Ui.Find<ComboBox>(form, "comboBox_field");
                field.SelectedItem = field.Items.Cast<System.Data.DataColumn>().Single(c => c.ColumnName == "VAL");
                Ui.Find<ComboBox>(form, "comboBox_Operation").SelectedItem = ResLibViewerStrings.Expression;
                Ui.Find<TextBox>(form, "textBox_value").Text = Ui.Find<ComboBox>(form, "comboBox_OtherField").Text = "[VAL] * 2 + 1";
                Ui.Find<Button>(form, "button_ok").PerformClick();
                form.Close();
            });
            Ui.Find<DataGridView>(table, "dataGridView1").ContextMenuStrip!.Items["toolStripMenuItem_fieldCalculator"]!.PerformClick();
            SaveFeatureEditingCommand.SaveEditing(parcels);
            parcels.StopEditing(QUARONEX.LibGo.Helpers.ProcessInfo.NoDialog, false);
        });
        Assert.Equal([11.0, 31.0, 51.0], Read(viewer, file, t => t.Rows.Cast<FeatureRow>().Select(r => Convert.ToDouble(r["VAL"])).Order().ToArray()));
    }

    /// <summary>GraphicsFromGeometryString (the graphics group's Import > from WKT): a 30 x 40 m polygon string becomes
    /// a polygon graphics layer of 1200 m².</summary>
    [Fact]
    public void GraphicsFromWktString()
    {
        viewer.Run(() =>
        {
            NewProject();
            var graphics = viewer.Viewer.GraphicsGroup;
            var menu = (ToolStrip)typeof(GraphicsGroupLayer).GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(graphics, [Map()])!;
            Ui.WhenShown<GetMultiLineStringForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBoxString").Text = "POLYGON ((0 0, 30 0, 30 40, 0 40, 0 0))";
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            Items(menu.Items).Single(i => i.Text == ResLibViewerStrings.FromWKTGeometryString).PerformClick();
            var polygon = graphics.NodeAndRealSubNodes.OfType<PolygonLayer>().Single();
            Assert.Equal(1200, ((DMultiPolygon)polygon.Geometry).Area, 1e-6);
        });
    }

    /// <summary>ImportAllSettingsFromLayerFile (a layer's Import Properties, a .layer file chosen): the zone takes the
    /// 40 % transparency saved in the parcels' layer file.</summary>
    [Fact]
    public void SettingsImportedFromLayerFile()
    {
        string dir = TempDir(), layerFile = Path.Combine(dir, "parcels.layer");
        viewer.Run(() =>
        {
            var parcels = Load(Parcels(dir));
            parcels.LayerTransparency = 40;
            parcels.CreateLayerFile(layerFile);
            var zone = Load(Shp(dir, "zone", OGRwkbGeometryType.wkbPolygon, ["ZONE:s"], ["POLYGON ((0 0, 25 0, 25 50, 0 50, 0 0))", "z1"]));
            Assert.Equal(0, zone.LayerTransparency);
            zone.LoadProperties(layerFile, null, true);
            Assert.Equal(40, zone.LayerTransparency);
        });
    }

    /// <summary>LayerEffects (Layer Comparison toolbar): the layer chosen in the flicker box gets 60 % transparency
    /// typed in the transparency command's form.</summary>
    [Fact]
    public void LayerTransparencySet()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            var parcels = Load(Parcels(dir));
            Command<FlickerLayerComboBoxCommand>().SelectedLayers = [parcels];
            var command = Command<LayerTransparencyCommand>();
            command.UpdateStatus();
            command.OnClick(null, EventArgs.Empty);
            var form = Application.OpenForms.OfType<LayerTransparencyForm>().Last(f => f.Visible);
            Ui.Find<TextBox>(form, "textBox_value").Text = "60";
            form.Close();
            Assert.Equal(60, parcels.LayerTransparency);
        });
    }

    /// <summary>OnScreenInfo: the layer's on-screen info property is offered, and its text is shown on the map once
    /// the map's on-screen info is on (as it is by default).</summary>
    [Fact]
    public void OnScreenInfoShown()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            var parcels = Load(Parcels(dir));
            Assert.True(parcels.GetPropBag()![nameof(DataLayer.OnScreenInfo)].Browsable);
            parcels.OnScreenInfo = "Survey 2026";
            ((MapLayer)viewer.Viewer.RootLayer).ShowOnScreenInfo = true;
            Assert.Contains("Survey 2026", viewer.Viewer.GetOnScreenInfo(Map())!.Text);
        });
    }

    /// <summary>RotationSpatRef (the map's context menu, Set rotated spatial reference, 30° counter-clockwise): a
    /// point 1 km up the screen from the view's centre (near 9° E 47.8° N) lies 30° off north.</summary>
    [Fact]
    public void RotatedSpatialReference()
    {
        string dir = TempDir();
        viewer.Run(() =>
        {
            Load(Shp(dir, "site", OGRwkbGeometryType.wkbPolygon, ["NAME:s"],
                ["POLYGON ((500000 5300000, 500100 5300000, 500100 5300100, 500000 5300100, 500000 5300000))", "s"]));
            var map = Map();
            var menu = (ToolStrip)typeof(MapLayer).GetMethod("createContextMenu", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(viewer.Viewer.RootLayer, [map])!;
            Ui.WhenShown<GetNumberForm>(form =>
            {
                Ui.Find<TextBox>(form, "textBoxNumber").Text = "30";
                Ui.Find<Button>(form, "btnOK").PerformClick();
            });
            Items(menu.Items).Single(i => i.Text == ResLibViewerStrings.SetRotatedSpatialReference).PerformClick();
            Ui.Rethrow();
            var toWgs84 = viewer.Viewer.ToWgs84Transform!;
            var centre = map.MapInfo.Extent.Center;
            DVector2 a = toWgs84.Transform(centre), b = toWgs84.Transform(new DVector2(centre.X, centre.Y + 1000));
            double bearing = Math.Atan2((b.X - a.X) * Math.Cos(a.Y * Math.PI / 180), b.Y - a.Y) * 180 / Math.PI;
            Assert.Equal(30, Math.Abs(bearing), 0.5);
        });
    }

    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { Command<NewProjectCommand>().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    /// <summary>A new project with the layer of path.</summary>
    private FeatureLayer Load(string path)
    {
        if (!viewer.Viewer.FeatureLayers.Any(l => Path.GetDirectoryName(l.FilePath) == Path.GetDirectoryName(path)))
            NewProject();
        var layer = Assert.IsAssignableFrom<FeatureLayer>(viewer.Viewer.LoadLayers(MapViewerManager.LoadLayerMode.All, path));
        viewer.Viewer.AddLayers(layer);
        return layer;
    }

    private T Command<T>() where T : BaseCommand => viewer.Viewer.ArrangeableCommands.Values.OfType<T>().First();

    private MapControl Map() => viewer.Viewer.MapControls.OfType<MapControl>().First();

    private ToolStripMenuItem MenuItem(string name)
        => (ToolStripMenuItem)viewer.Manager.Form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(viewer.Manager.Form)!;

    private static IEnumerable<ToolStripMenuItem> Items(ToolStripItemCollection items)
        => items.OfType<ToolStripMenuItem>().SelectMany(i => Items(i.DropDownItems).Prepend(i));

    private static string Parcels(string dir) => Shp(dir, "parcels", OGRwkbGeometryType.wkbPolygon, ["NAME:s", "CLS:s", "VAL:r"],
        ["POLYGON ((0 0, 10 0, 10 20, 0 20, 0 0))", "a", "x", 5.0],
        ["POLYGON ((20 0, 50 0, 50 40, 20 40, 20 0))", "b", "y", 15.0],
        ["POLYGON ((60 0, 63 0, 63 4, 60 4, 60 0))", "c", "x", 25.0]);
}
