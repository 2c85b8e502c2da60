using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using WeifenLuo.WinFormsUI.Docking;

/// <summary>
/// In the running CyraVel: settings saved and loaded back (working units and window layouts with the
/// project, extension states, shortcuts and toolbars in the user folder; the toolbars are the CustomizeToolbars module's).
/// </summary>
[Collection("Viewer")]
public class ViewerSettingsTests(ViewerFixture viewer)
{
    /// <summary>
    /// Working units: Working Units Settings with the units layer (field WU, two polygons) as the table and the
    /// parcels layer filtered by attribute; the project saved and reopened asks which unit to work on (A or B; B
    /// taken) and holds the setting: column WU, the two unit geometries, unit B selected; the parcels layer holds
    /// B's parcel only.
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
            // the parcels layer, filtered by the unit's attribute, holds B's parcel only
            var parcelsLayer = m.FeatureLayers.Single(l => l.Name.StartsWith("parcels"));
            Assert.Equal(["B"], parcelsLayer.FeatureTable.Rows.Cast<QUARONEX.LibGo.Data.Feature.FeatureRow>().Select(r => r["WU"]));
            NewProject();
        });
    }

    /// <summary>
    /// Docked window layouts: a layout saved as Window > Save Layout saves it (a menu entry Express leaves out, so the
    /// manager call it makes) is written into the saved project, and its Window > Load Saved Layout entry puts the
    /// floated map viewer back where it was docked.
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
    /// A project saved while the 3D viewer was open (its View3DForm holds the viewer's Stored3DViewerLocation), opened
    /// where the 3D viewer cannot start (here DXVK cannot present into the 3D view's child window): the load goes on
    /// past the 3D viewer and brings back the project's saved window layout.
    /// </summary>
    [Fact]
    public void ProjectSavedWithThe3DViewerOpenLoadsItsLayoutsWhenThe3DViewerCannotStart()
    {
        var folder = Directory.CreateTempSubdirectory("cv24s").FullName;
        string project = Path.Combine(folder, "open3d" + viewer.Viewer.ProjectExtension);
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            NewProject();
            m.GetWindowLayoutXml(out var layout, out var states);
            m.SavedWindowLayouts.Add(new MapViewerManager.SavedWindowLayout("mine", layout, states));
            m.SaveProjectAs(project);
            var doc = System.Xml.Linq.XDocument.Load(project);
            System.Xml.Linq.XElement Vec(string name, double x, double y, double z) =>
                new(name, new System.Xml.Linq.XAttribute("X", x), new System.Xml.Linq.XAttribute("Y", y), new System.Xml.Linq.XAttribute("Z", z));
            doc.Descendants("View3DForm").Single().Add(new System.Xml.Linq.XElement("Stored3DViewerLocation",
                Vec("Location", 10, 50, 1000), Vec("Direction", 0, 1, 0), new System.Xml.Linq.XElement("MoveSpeed", 100)));
            doc.Save(project);

            NewProject();
            Assert.Empty(m.SavedWindowLayouts);
            m.LoadProject(project);
            Assert.Equal("mine", m.SavedWindowLayouts.Single().Name);
            NewProject();
        });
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
    /// Key shortcuts and user settings: on Settings > Shortcuts, Zoom to Full Extent's Home removed from Key 1 and
    /// Ctrl+F9 given as Key 2, each by pressing the key in the cell's box (the key shown there clears it); after OK,
    /// Ctrl+F9 in the map zooms to the layer's full extent and Home does nothing. The shortcut and the GPS baud rate set
    /// to 19200 are written when the program closes (SaveSettings) and read back at its next start (LoadSettings, after
    /// both were put back to their defaults).
    /// </summary>
    [Fact]
    public void KeyShortcutsAndUserSettingsComeBackAtTheNextStart()
    {
        var folder = Directory.CreateTempSubdirectory("cv24s").FullName;
        string units = WriteGeoJson(folder, "units", ("A", 10, 50));
        viewer.Run(() =>
        {
            var m = viewer.Viewer;
            var command = m.ArrangeableCommands.Values.OfType<ZoomToFullExtentCommand>().First();
            int baudRate = m.GpsSettings.BaudRate;
            try
            {
                NewProject();
                m.AddLayersFromFile(MapViewerManager.LoadLayerMode.All, units);
                OpenSettingsPage(SettingsForm.TabPage.Shortcut, form =>
                {
                    var tree = Ui.Find<TreeViewAdv>(form, "treeView_ShortCuts");
                    var node = tree.AllNodes.Single(n => n.Tag is KeyShortCutNode k && k.MapCommand == command);
                    PressKeyInCell(tree, node, "Key1", Keys.Home);
                    PressKeyInCell(tree, node, "Key2", Keys.Control | Keys.F9);
                });
                var map = m.GetActiveOrFirstMapControl()!;
                m.SetMapExtent(new Extent(0, 0, 4, 4), map);
                m.OnMapKeyDown(map, new KeyEventArgs(Keys.Home));
                Assert.Equal(2, map.MapInfo.Extent.Center.X, 1e-6);
                m.OnMapKeyDown(map, new KeyEventArgs(Keys.Control | Keys.F9));
                Assert.Equal(10.5, map.MapInfo.Extent.Center.X, 1e-6);
                Assert.Equal(50.5, map.MapInfo.Extent.Center.Y, 1e-6);

                m.GpsSettings.BaudRate = 19200;
                m.SaveSettings();
                (command.Key1, command.Key2) = (command.DefaultKey1, command.DefaultKey2);
                m.KeyShortCutManager.RemoveKeyShortCut(command.GetTypeString());
                m.GpsSettings.BaudRate = 4800;
                m.LoadSettings();
                Assert.Equal((Keys.None, Keys.Control | Keys.F9), (command.Key1, command.Key2));
                Assert.Equal(19200, m.GpsSettings.BaudRate);
            }
            finally
            {
                (command.Key1, command.Key2) = (command.DefaultKey1, command.DefaultKey2);
                m.OnShortCutsChanged();
                m.GpsSettings.BaudRate = baudRate;
                m.SaveSettings();
                NewProject();
            }
        });
    }

    /// <summary>
    /// A key pressed in a shortcut cell as the user does: a second click on the cell opens its key box, the key goes
    /// to the box, and leaving the box (focus back to the tree) writes it to the command.
    /// </summary>
    private static void PressKeyInCell(TreeViewAdv tree, TreeNodeAdv node, string column, Keys key)
    {
        var cell = tree.NodeControls.OfType<NodeKeyShortCutTextBox>().Single(c => c.DataPropertyName == column);
        typeof(TreeViewAdv).GetMethod("BeginEdit", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(tree, [cell, node]);
        var box = tree.Controls.OfType<KeyShortCutTextBox>().Single();
        typeof(KeyShortCutTextBox).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(box, [new KeyEventArgs(key)]);
        tree.Focus();
        Assert.Empty(tree.Controls.OfType<KeyShortCutTextBox>());
    }

    /// <summary>
    /// Settings > Toolbar: the first command of one toolbar moved to the start of another (as the tree's drag and drop
    /// moves it) and the last command of that one unticked: after OK the main window's toolbars show both; closing the
    /// program writes Settings_Toolbars.xml, and the next start (as CyraVelForm.OnShown loads it) shows them again.
    /// Reset Toolbars puts the defaults back, and the file is removed, so the next start has them too.
    /// </summary>
    [Fact]
    public void CustomizedToolbarsComeBackAtTheNextStartAndResetRestoresTheDefaults()
    {
        viewer.Run(() =>
        {
            var m = viewer.Manager;
            string file = Path.Combine(m.AppConfig.GetProductSpecificUserFolderPath(false, out _), "Settings_Toolbars.xml");
            ButtonBaseCommand moved = null!, unticked = null!;
            string from = null!, to = null!;
            try
            {
                OpenSettingsPage(SettingsForm.TabPage.Toolbar, form =>
                {
                    var tree = Controls(form).OfType<ArrangeCommandsControl>().Single();
                    var strips = tree.AllNodes.Select(n => n.Tag).OfType<ArrangeableToolStrip>()
                        .Where(s => s.Checked && s.SubNodes.OfType<ArrangeableButton>().Count(b => b.Checked && b.Command is ButtonBaseCommand) > 1).Take(2).ToArray();
                    var first = strips[0].SubNodes.OfType<ArrangeableButton>().First(b => b.Checked && b.Command is ButtonBaseCommand);
                    var last = strips[1].SubNodes.OfType<ArrangeableButton>().Last(b => b.Checked && b.Command is ButtonBaseCommand);
                    (moved, unticked, from, to) = ((ButtonBaseCommand)first.Command, (ButtonBaseCommand)last.Command, strips[0].Name, strips[1].Name);
                    first.RemoveFromParent();
                    strips[1].SubNodes.Insert(0, first);
                    Assert.True(tree.NodeControls.OfType<NodeCheckBox>().Single().SetCheckState(tree.FindNodeByTag(last), CheckState.Unchecked));
                    Assert.True(Ui.Find<Button>(form, "button_ResetToolbars").Enabled);
                });
                Assert.Equal(to, moved.Button.Owner!.Name);
                Assert.Null(unticked.Button);

                m.SaveFormConfigSettings();
                Assert.True(File.Exists(file));
                m.SetArrangeableCommands(m.GetDefaultToolbars(), false);
                Assert.Equal(from, moved.Button.Owner!.Name);
                // the next start, as CyraVelForm.OnShown loads the toolbars
                var root = HiddenArrangeableRootNode.LoadFromXmlString(File.ReadAllText(file), m, false, out bool anyNewFound);
                root.IsCustomToolbars = true;
                Assert.False(anyNewFound);
                m.SetArrangeableCommands(root, false);
                Assert.Equal(to, moved.Button.Owner!.Name);
                Assert.Null(unticked.Button);

                OpenSettingsPage(SettingsForm.TabPage.Toolbar, form => Ui.Find<Button>(form, "button_ResetToolbars").PerformClick());
                Assert.Equal(from, moved.Button.Owner!.Name);
                Assert.NotNull(unticked.Button);
                m.SaveFormConfigSettings();
                Assert.False(File.Exists(file));
            }
            finally
            {
                File.Delete(file);
                m.SetArrangeableCommands(m.GetDefaultToolbars(), false);
            }
        });
    }

    /// <summary>Settings as the program's menu opens it, the page chosen, act on it, then OK.</summary>
    private void OpenSettingsPage(SettingsForm.TabPage page, Action<SettingsForm> act)
    {
        Ui.WhenShown<SettingsForm>(form =>
        {
            var tabs = Ui.Find<TabControl>(form, "tabControl");
            tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => Equals(p.Tag, page));
            act(form);
            Ui.Find<Button>(form, "button_close").PerformClick();
        });
        MenuItem("menuItem_Settings").PerformClick();
        Ui.Rethrow();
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
