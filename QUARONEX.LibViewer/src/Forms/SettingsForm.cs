/*
 * Builds one tab per settings group in the constructor and writes the held changes back to the
 * MapViewerManager when the form closes. Each tab's Tag holds its TabPage value, which is used to
 * pick the opening tab; the requested value also names the help topic. Property-grid pages edit
 * the manager's settings objects directly. The slope and contour colours and the toolbar tree are
 * kept in fields until OnFormClosed copies them back. Shortcut edits only trigger
 * OnShortCutsChanged at close.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibViewer.Helpers.ArrangeableCommands;
using QUARONEX.LibViewer.Helpers.KeyShortCuts;
using QUARONEX.LibViewer.Modules;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// The settings of a map viewer, one page per group: each settings group in a property grid (the edits go
    /// straight into the settings), the slope and contour class colours (taken over when the form closes) and the
    /// stored credentials, the key shortcuts (edited in the commands themselves, stored when the form closes), and with
    /// the CustomizeToolbars extension the toolbar arrangement (a copy, taken over when the form closes; Reset puts the
    /// default toolbars in its place). Opens at the page asked for; a page this version does not hold (Layers,
    /// DemClassification) opens the first one.
    /// </summary>
    public partial class SettingsForm : Form
    {
        /// <summary>
        /// Editing and GpsDevice share the values of Edit and Gps, so either name opens the same
        /// tab. The constructor adds no tab for Layers or DemClassification.
        /// </summary>
        public enum TabPage
        {
            Other,
            Layers,
            Viewing,
            Edit,
            Editing = Edit,
            Gps,
            GpsDevice = Gps,
            SearchLayers,
            Geocoding,
            SlopeLevels,
            ContourLevels,
            DemClassification,
            Shortcut,
            Toolbar,
            Credentials
        }

        private readonly MapViewerManager main;
        /// <summary>
        /// Built from the manager's current colours under the tab's name; the property grid edits
        /// these objects, and their ClassBreakColors reach the manager only in OnFormClosed.
        /// </summary>
        private readonly ClassBreakColorsSetting slopeLevels;
        private readonly ClassBreakColorsSetting contourLevels;
        /// <summary>
        /// Stays null unless the CustomizeToolbars extension is present and the manager is a
        /// GuiMapViewerManager.
        /// </summary>
        private readonly ArrangeCommandsControl arrangeCommands;
        /// <summary>
        /// Not readonly because Reset swaps in the default tree; OnFormClosed hands over whichever
        /// tree is current at that moment.
        /// </summary>
        private HiddenArrangeableRootNode toolbars;

        public SettingsForm(MapViewerManager main) : this(main, TabPage.Other)
        {
        }

        /// <summary>
        /// The order of the addPage calls sets the tab order. The Toolbar tab, when it exists, is
        /// always last.
        /// </summary>
        public SettingsForm(MapViewerManager main, TabPage tab)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            Text = ResLibViewerStrings.Settings;
            this.main = main;
            slopeLevels = new ClassBreakColorsSetting(nameof(TabPage.SlopeLevels), main.SlopeClassBreakColors);
            contourLevels = new ClassBreakColorsSetting(nameof(TabPage.ContourLevels), main.ContourClassBreakColors);

            addPage(TabPage.Other, ResLibViewerStrings.Other, main.OtherSettings.PropBag);
            addPage(TabPage.Viewing, ResLibViewerStrings.Viewing, main.ViewingSettings.PropBag);
            addPage(TabPage.Edit, ResLibViewerStrings.Editing, main.FeatureEditingSettings.PropBag);
            addPage(TabPage.Gps, ResLibViewerStrings.GPS, main.GpsSettings.PropBag);
            addPage(TabPage.SearchLayers, ResLibViewerStrings.Search, main.SearchSettings.PropBag);
            addPage(TabPage.Geocoding, ResSettings.Category_Geocoding, main.GeocodingSettings.PropBag);
            addPage(TabPage.SlopeLevels, ResLibViewerStrings.Slope_Levels, slopeLevels.PropBag);
            addPage(TabPage.ContourLevels, ResLibViewerStrings.Contour_Levels, contourLevels.PropBag);
            addPage(TabPage.Credentials, ResLibViewerStrings.Credentials,
                new ManageCredentialsControl { CredentialStore = CredentialStore.Instance, Dock = DockStyle.Fill });
            // The first column shows the command's icon and name together. The two key columns are
            // the only editable ones, and they bind to the nodes' Key1 and Key2 properties.
            var shortCuts = new TreeViewAdv { Name = "treeView_ShortCuts", UseColumns = true, Dock = DockStyle.Fill };
            addColumn(shortCuts, ResLibViewerStrings.Command, 250, new NodeStateIcon { DataPropertyName = "NodeIcon" }, new NodeTextBox { DataPropertyName = "Name" });
            addColumn(shortCuts, View3D.ResInputControls.Key1, 130, new NodeKeyShortCutTextBox { DataPropertyName = "Key1", EditEnabled = true });
            addColumn(shortCuts, View3D.ResInputControls.Key2, 130, new NodeKeyShortCutTextBox { DataPropertyName = "Key2", EditEnabled = true });
            addColumn(shortCuts, ResLibViewerStrings.Required_Extension, 150, new NodeTextBox { DataPropertyName = "RequiredExtensionText" });
            addColumn(shortCuts, ResLibViewerStrings.RequiredExtension_State, 80, new NodeTextBox { DataPropertyName = "RequiredExtensionDisabledText" });
            shortCuts.SetHiddenRootNode(main.GetShortCutSettings(), null, null);
            addPage(TabPage.Shortcut, ResLibViewerStrings.Shortcuts, shortCuts);
            if (main.AppConfig.ContainsExtension(ModuleCustomizeToolbars.Name) && main is GuiMapViewerManager gui)
            {
                var reset = new Button { Name = "button_ResetToolbars", Text = ResLibViewerStrings.Reset_Toolbars, Dock = DockStyle.Bottom };
                arrangeCommands = new ArrangeCommandsControl { Dock = DockStyle.Fill };
                // The control works on a copy assigned to toolbars, so arranging commands leaves
                // the manager's tree untouched until close.
                arrangeCommands.Initialize(toolbars = main.ArrangeableCommandsNode.GetCopy(main), reset);
                reset.Click += (_, _) =>
                {
                    toolbars = gui.GetDefaultToolbars();
                    // The fresh default tree is marked as changed before it replaces the control's
                    // root, so it is not treated as untouched.
                    toolbars.WasChanged = true;
                    arrangeCommands.SetHiddenRootNode(toolbars, true);
                };
                var panel = new Panel { Dock = DockStyle.Fill };
                panel.Controls.AddRange([arrangeCommands, reset]);
                addPage(TabPage.Toolbar, ResLibViewerStrings.Toolbar, panel);
            }

            // Equals compares the boxed enum values, so an alias such as Editing matches the Edit
            // tab. With no match, the designer's SelectedIndex 0 keeps the Other tab open. The
            // loop does not break, so if two tabs carried the same Tag the last would win.
            foreach (System.Windows.Forms.TabPage page in tabControl.TabPages)
            {
                if (Equals(page.Tag, tab))
                {
                    tabControl.SelectedTab = page;
                }
            }
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType(), tab.ToString());
        }

        /// <summary>
        /// Wraps the bag in a PropertyGrid without a toolbar, so edits go straight into the bag.
        /// </summary>
        private void addPage(TabPage tab, string text, PropBag propBag)
        {
            addPage(tab, text, new PropertyGrid { SelectedObject = propBag, ToolbarVisible = false, Dock = DockStyle.Fill });
        }

        /// <summary>
        /// Stores the enum value in Tag, which is the only link the constructor's lookup uses to
        /// find the tab.
        /// </summary>
        private void addPage(TabPage tab, string text, Control control)
        {
            var page = new System.Windows.Forms.TabPage(text) { Tag = tab };
            page.Controls.Add(control);
            tabControl.TabPages.Add(page);
        }

        /// <summary>
        /// Binds each node control to the new column through ParentColumn, so several controls can
        /// share one column.
        /// </summary>
        private static void addColumn(TreeViewAdv tree, string header, int width, params BindableControl[] controls)
        {
            var column = new TreeColumn { Header = header, Width = width };
            tree.Columns.Add(column);
            foreach (var control in controls)
            {
                control.ParentColumn = column;
                tree.NodeControls.Add(control);
            }
        }

        /// <summary>
        /// Runs however the form closes, Cancel or the window's close box included. Shortcut
        /// notification and colour write-back therefore happen every time, while the toolbar tree
        /// is handed over only when the arrange control reports changes.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            main.OnShortCutsChanged();
            main.SlopeClassBreakColors = slopeLevels.ClassBreakColors;
            main.ContourClassBreakColors = contourLevels.ClassBreakColors;
            if (arrangeCommands?.ChangesWereMade == true)
                main.SetArrangeableCommands(toolbars, true);
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Close still reaches OnFormClosed, which applies the held settings.
        /// </summary>
        private void button_close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
