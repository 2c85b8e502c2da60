using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using WeifenLuo.WinFormsUI.Docking;

/// <summary>
/// Issue 24, job 15 in the running CyraVel: settings saved and loaded back (working units and window layouts with the
/// project, extension states in the user folder).
/// </summary>
[Collection("Viewer")]
public class ViewerJobs24SettingsTests(ViewerFixture viewer)
{
    /// <summary>
    /// Working units: Working Units Settings with the units layer (field WU, two polygons) as the table and the
    /// parcels layer filtered by attribute; the project saved and reopened asks which unit to work on (A or B; B
    /// taken) and holds the setting: column WU, the two unit geometries, unit B selected.
    /// </summary>
    [Fact]
    public void WorkingUnitsComeBackWithTheProject()
    {
        var folder = Directory.CreateTempSubdirectory("cv24s").FullName;
        string units = WriteGeoJson(folder, "units", ("A", 10, 50), ("B", 12, 50));
        string parcels = WriteGeoJson(folder, "parcels", ("A", 10.5, 50.5), ("B", 12.5, 50.5));
        string project = Path.Combine(folder, "wu" + viewer.Viewer.ProjectExtension);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, units, parcels);
            var unitLayer = m.FeatureLayers.Single(l => l.Name.StartsWith("units"));
            Ui.WhenShown<WorkingUnitSettingsForm>(form =>
            {
                Ui.WhenShown<SelectFromTreeForm>(select =>
                {
                    Ui.Find<SelectFromTreeControl>(select, "_controlSelectFromTree").setSelectedObjects(unitLayer);
                    Ui.Find<Button>(select, "button_OK").PerformClick();
                });
                Ui.Find<RadioButton>(form, "radioButtonUseTableConnection").Checked = true;
                Ui.Find<Button>(form, "button_SelectLayer").PerformClick();
                Ui.Find<ComboBox>(form, "comboBoxWuField").SelectedItem = "WU";
                Ui.Find<TextBox>(form, "textBox_Buffer").Text = "0";
                var rows = (List<WorkingUnitLayer>)Ui.Find<DataGridView>(form, "dataGridView_Layers").DataSource!;
                rows.Single(r => r.FeatureLayer.Name.StartsWith("parcels")).AttributeFilterInclude = true;
                Ui.Find<Button>(form, "button_OK").PerformClick();
            });
            m.ArrangeableCommands.Values.OfType<WorkingUnitsSettingsCommand>().First().OnClick(null!, EventArgs.Empty);
            Ui.Rethrow();
            Assert.Equal("WU", m.WorkingUnitSettings.Single().ColumnName);
            m.SaveProjectAs(project);

            NewProject();
            Assert.Null(m.WorkingUnitSettings);
            Ui.WhenShown<SelectWorkingUnitForm>(form =>
            {
                var unit = Ui.Find<ComboBox>(form, "comboBox_workingUnit");
                Assert.Equal(["A", "B"], unit.Items.Cast<string>());
                unit.Text = "B";
                Ui.Find<Button>(form, "button_ok").PerformClick();
            });
            m.LoadProject(project);
            Ui.Rethrow();
            var setting = m.WorkingUnitSettings.Single();
            Assert.Equal("WU", setting.ColumnName);
            Assert.Equal("B", setting.SelectedWorkingUnit);
            Assert.Equal(["A", "B"], setting.WorkingUnitGeometries.Keys.Select(k => Convert.ToString(k)).Order());
            NewProject();
        });
    }

    /// <summary>
    /// Docked window layouts: a layout saved as Window > Save Layout saves it (a menu entry Express leaves out, so the
    /// manager call it makes) is written into the saved project, and its Window > Load Saved Layout entry puts the
    /// floated map viewer back where it was docked. (Reading it back from the project is not reached under Wine: the
    /// project load stops earlier, where the 3D viewer's Direct3D device cannot be made.)
    /// </summary>
    [Fact]
    public void SavedWindowLayoutIsSavedWithTheProjectAndRestoresTheDockState()
    {
        var folder = Directory.CreateTempSubdirectory("cv24s").FullName;
        string project = Path.Combine(folder, "layout" + viewer.Viewer.ProjectExtension);
        var docked = DockState.Unknown;
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            var window = m.DockPanel.Contents.OfType<DockContent>().First(c => c.DockState != DockState.Float);
            docked = window.DockState;
            m.GetWindowLayoutXml(out var layout, out var states);
            m.SavedWindowLayouts.Add(new MapViewerManager.SavedWindowLayout("mine", layout, states));
            m.SaveProjectAs(project);

            window.DockState = DockState.Float;
            viewer.Manager.UpdateMapCommands();
            MenuItem("toolStripMenuItemLoadSavedLayout").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "mine").PerformClick();
            Assert.Equal(docked, window.DockState);
            NewProject();
        });
        var saved = System.Xml.Linq.XDocument.Load(project).Descendants("SavedWindowLayout").Single();
        Assert.Equal("mine", (string?)saved.Attribute("Name"));
        Assert.Equal(docked.ToString(), saved.Descendants("Pane").Select(p => (string?)p.Attribute("DockState")).First());
    }

    /// <summary>
    /// Extensions: the Extensions form with KML Opener unticked and Accept: the extension is off, and the states file
    /// the program reads at its start holds it off (read back into the running configuration after turning it on).
    /// </summary>
    [Fact]
    public void ExtensionStatesAreSavedWhereTheProgramReadsThem()
    {
        viewer.Run(() =>
        {
            var config = viewer.Manager.AppConfig;
            Assert.True(config.IsExtensionEnabled("KMLOpener"));
            try
            {
                Ui.WhenShown<ExtensionsForm>(form =>
                {
                    var states = (QUARONEX.LibGo.Helpers.ExtensionStates)typeof(ExtensionsForm).GetField("newStates", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form)!;
                    states.SetExtensionEnabled("KMLOpener", false);
                    Ui.Find<Button>(form, "btnAccept").PerformClick();
                });
                viewer.Manager.ShowExtensionDialog();
                Ui.Rethrow();
                Assert.False(config.IsExtensionEnabled("KMLOpener"));

                var on = config.GetStatesCopy();
                on.SetExtensionEnabled("KMLOpener", true);
                config.AcceptExtensionStates(on);
                // as Program.Run reads them at the start
                config.LoadExtensionStates(config.UserFolderPath + "ExtensionStates.xml");
                Assert.False(config.IsExtensionEnabled("KMLOpener"));
            }
            finally
            {
                var on = config.GetStatesCopy();
                on.SetExtensionEnabled("KMLOpener", true);
                config.AcceptExtensionStates(on);
                config.SaveExtensionStates(config.UserFolderPath + "ExtensionStates.xml");
            }
        });
    }

    /// <summary>
    /// Key shortcuts and user settings: Zoom to Full Extent given Ctrl+F9 (as the shortcut settings apply it) and the
    /// GPS baud rate set to 19200 are written when the program closes (SaveSettings) and read back at its next start
    /// (LoadSettings, after both were put back to their defaults).
    /// </summary>
    [Fact]
    public void KeyShortcutsAndUserSettingsComeBackAtTheNextStart()
    {
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            var command = m.ArrangeableCommands.Values.OfType<ZoomToFullExtentCommand>().First();
            int baudRate = m.GpsSettings.BaudRate;
            try
            {
                command.Key1 = Keys.Control | Keys.F9;
                m.OnShortCutsChanged();
                m.GpsSettings.BaudRate = 19200;
                m.SaveSettings();

                command.Key1 = command.DefaultKey1;
                m.KeyShortCutManager.RemoveKeyShortCut(command.GetTypeString());
                m.GpsSettings.BaudRate = 4800;
                m.LoadSettings();
                Assert.Equal(Keys.Control | Keys.F9, command.Key1);
                Assert.Equal(19200, m.GpsSettings.BaudRate);
            }
            finally
            {
                command.Key1 = command.DefaultKey1;
                m.OnShortCutsChanged();
                m.GpsSettings.BaudRate = baudRate;
                m.SaveSettings();
            }
        });
    }

    private void NewProject()
    {
        viewer.Viewer.CloseWithoutAsking = true;
        try { viewer.Viewer.ArrangeableCommands.Values.OfType<NewProjectCommand>().First().OnClick(null, EventArgs.Empty); }
        finally { viewer.Viewer.CloseWithoutAsking = false; }
    }

    private ToolStripMenuItem MenuItem(string name) =>
        Controls(viewer.Manager.Form).OfType<ToolStrip>().SelectMany(s => Items(s.Items)).OfType<ToolStripMenuItem>().First(i => i.Name == name);

    private static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(Controls).Prepend(c);

    private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items) =>
        items.Cast<ToolStripItem>().SelectMany(i => i is ToolStripDropDownItem d ? Items(d.DropDownItems).Prepend(i) : [i]);

    /// <summary>One 1 x 1 degree square a unit, from its lower left corner, with the field WU.</summary>
    private static string WriteGeoJson(string folder, string name, params (string wu, double x, double y)[] squares)
    {
        var path = Path.Combine(folder, name + ".geojson");
        var features = squares.Select(s =>
        {
            var ring = string.Join(",", new[] { (0, 0), (1, 0), (1, 1), (0, 1), (0, 0) }.Select(d => FormattableString.Invariant($"[{s.x + d.Item1},{s.y + d.Item2}]")));
            return "{\"type\":\"Feature\",\"properties\":{\"WU\":\"" + s.wu + "\"},\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[" + ring + "]]}}";
        });
        File.WriteAllText(path, """{"type":"FeatureCollection","features":[""" + string.Join(",", features) + "]}");
        return path;
    }
}
