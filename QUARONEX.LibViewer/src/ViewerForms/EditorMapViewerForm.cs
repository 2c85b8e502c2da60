/*
 * A map window for viewing and editing, with a layer tree beside a map control, two toolbars of
 * map and feature tools, and a status bar. The constructor builds the controls and sets the
 * toolbar icon size. Init must run next: it binds the map control to the manager and the tree's
 * node controls, ties each tool and command to its toolbar button, and resets the extent history.
 * Closing events go to the manager before the base class raises them, and the manager is disposed
 * once the map is reported closed. ShowMessage and the timer share the message label, so a message
 * stays up for a set time.
 */
#pragma warning disable IDE0073, CS1591, CS1573, CA1303, IDE0058, RCS1036, CA1859
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.ViewerForms
{
    /// <summary>
    /// Layer tree in the left split panel, map control in the right; both toolbars sit in one
    /// ToolStripPanel above them.
    /// </summary>
    public class EditorMapViewerForm : Form
    {
        /// <summary>
        /// Null until Init is called.
        /// </summary>
        private MapViewerManager manager;
        /// <summary>
        /// Created in the constructor and shared by ShowMessage and the Tick handler; only one
        /// message countdown runs at a time.
        /// </summary>
        private readonly Timer showMessageTimer;
        /// <summary>
        /// These are internal, so other classes in this assembly can reach them; they stay null
        /// until InitTools runs from Init.
        /// </summary>
        internal MapCommands.UndoCommand undoCommand;
        internal MapCommands.RedoCommand redoCommand;
        internal MapCommands.LastExtentCommand lastExtentCommand;
        internal MapCommands.NextExtentCommand nextExtentCommand;
        internal MapCommands.ZoomToFullExtentCommand zoomToFullExtentCommand;

        /// <summary>
        /// InitializeComponent creates the control, so this is non-null right after construction,
        /// even before Init.
        /// </summary>
        public MapControl MapControl => mapControl;

        public EditorMapViewerForm()
        {
            this.InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            // Runs after InitializeComponent, which sets both strips to 24×24, so these lines
            // replace the designer size with Symbology.DefaultIconSize. Moving them before it
            // would let the designer value win.
            myToolStrip1.ImageScalingSize = new System.Drawing.Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
            // Kept in step with the main strip so both toolbars use the same icon size.
            myToolStrip_Feature.ImageScalingSize = new System.Drawing.Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
            // This is the Windows Forms timer, so Tick runs on the UI thread and may set the
            // status label directly.
            this.showMessageTimer = new Timer();
            this.showMessageTimer.Tick += new EventHandler(this.showMessageTimer_Tick);
        }

        /// <summary>
        /// Must be called once after construction and before the form is used. The closing handlers
        /// dereference manager, which stays null until then.
        /// </summary>
        public void Init(EditorMapViewerManager manager)
        {
            this.manager = manager;

            GuiHelpers.CheckFormIconAndTabOrder(this, TabOrderManager.TabScheme.ColumnWise);
            // The control is bound to the tree and its node controls before being registered with
            // the manager.
            mapControl.Init(this.manager, _tree, _nodeCheckBox, _nodeStateIcon, _nodeTextBox, "MapViewer", 0);
            this.manager.AddMapControl(mapControl);
            // InitTools reads the manager field, so it must follow the assignment above; each tool
            // is built with that manager.
            this.InitTools();
            // Runs after the control and tools are set up, so the extent history starts from the
            // state reached after setup.
            this.manager.ResetExtentQueue();
        }

        /// <summary>
        /// One-shot: clears the message and stops, so the timer fires once per ShowMessage call.
        /// </summary>
        private void showMessageTimer_Tick(object sender, EventArgs e)
        {
            // Clearing to empty rather than hiding keeps the label's spring width in the status
            // bar.
            toolStripStatusLabelMessage.Text = string.Empty;
            this.showMessageTimer.Stop();
        }

        /// <summary>
        /// Shows msg in the status bar and clears it after timeMs. A new call replaces the message
        /// and restarts the countdown.
        /// </summary>
        public void ShowMessage(string msg, int timeMs)
        {
            // Stopping first makes the new message get its full time instead of the rest of the
            // previous one's.
            this.showMessageTimer.Stop();
            this.toolStripStatusLabelMessage.Text = msg;
            // A Windows Forms timer rejects an interval below 1, so zero or negative input becomes
            // 1 ms and the message clears at the first tick.
            this.showMessageTimer.Interval = Math.Max(1, timeMs);
            this.showMessageTimer.Start();
        }

        /// <summary>
        /// Each tool or command gets the manager and its toolbar button when built. Only undo, redo
        /// and the extent commands are kept in fields. The other locals are not referenced again
        /// here.
        /// </summary>
        private void InitTools()
        {
            // Pan is registered through SetOtherTool together with the InstantPan key control.
            manager.SetOtherTool(new MapTools.PanTool(manager, false, toolStripButton_Pan, null), manager.SpecialKeyControls.InstantPan);
            var zIn = new MapTools.ZoomInTool(manager, false, toolStripButton_ZoomIn, null);
            var zOut = new MapTools.ZoomOutTool(manager, false, toolStripButton_ZoomOut, null);
            // The extent commands are kept in fields, unlike the zoom tools above them.
            lastExtentCommand = new MapCommands.LastExtentCommand(manager, false, toolStripButton_lastExtent, null);
            nextExtentCommand = new MapCommands.NextExtentCommand(manager, false, toolStripButton_nextExtent, null);
            zoomToFullExtentCommand = new MapCommands.ZoomToFullExtentCommand(manager, false, toolStripButton_FullExtent, null);

            // Undo and redo are stored so code outside this method can reach them; nothing in this
            // file reads them again.
            undoCommand = new MapCommands.UndoCommand(manager, false, toolStripButton_Undo, null);
            redoCommand = new MapCommands.RedoCommand(manager, false, toolStripButton_Redo, null);
            var id = new MapTools.IdentifyTool(manager, false, toolStripButton_Identify, null);
            // ExportMapCommand alone takes a localized text argument before the flag.
            var export = new MapCommands.ExportMapCommand(manager, ResLibViewerStrings.Export_Map, false, toolStripButton_ExportMap, null);

            var showAttributes = new MapCommands.ShowSelectedFeaturesAttributesCommand(manager, false, toolStripButton_ShowAttributes, null);
            var selectFeatures = new MapTools.FeatureSelectTool(manager, false, toolStripButton_Select, null);
            var clearSelection = new MapCommands.ClearFeatureSelectionCommand(manager, false, toolStripButton_ClearSelection, null);
            var zoomToFeatureSelection = new MapCommands.ZoomToFeatureSelectionCommand(manager, false, toolStripButton_zoomtoselection, null);
            var startEditing = new MapCommands.StartFeatureEditingCommand(manager, false, toolStripButton_StartEditing, null);
            var stopEditing = new MapCommands.StopFeatureEditingCommand(manager, false, toolStripButton_StopEditing, null);
            // This command gets the layer drop-down instead of a button and has no trailing
            // argument.
            var editedLayer = new MapCommands.EditedLayerCommand(manager, false, editedLayerToolStripDropDownButton1);

            var featureSketchTool = new MapTools.FeatureSketchTool(manager, false, toolStripButton_SketchTool, null);
            var featureEditTool = new MapTools.FeatureEditTool(manager, false, toolStripButton_EditTool, null);

            var copySelFeatures = new MapCommands.CopySelectedFeaturesCommand(manager, false, toolStripButton_CopySelectedFeatures, null);
            var cutFeatures = new MapTools.CutTool(manager, false, toolStripButton_CutTool, null);
            var addArea = new MapTools.AddAreaTool(manager, false, toolStripButton_AddArea, null);
            var smooth = new MapCommands.SmoothSelectedFeaturesCommand(manager, false, toolStripButton_Smooth, null);

            // Runs after every tool is bound, so each strip is registered with its buttons already
            // wired to commands.
            this.manager.SepVisManager.AddToolStrip(this.myToolStrip1);
            this.manager.SepVisManager.AddToolStrip(this.myToolStrip_Feature);
        }

        /// <summary>
        /// The manager runs before base, so it acts before any FormClosing subscribers see e.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // If the manager sets e.Cancel, base still raises FormClosing with that same e, so
            // subscribers can see the cancel.
            manager.OnClosing(e);
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The map is reported closed while the manager is still alive. The form owns the manager
        /// and disposes it here, once.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The notice goes through the control's Main object and passes the control itself.
            mapControl.Main.OnMapClosed(mapControl);
            // After this call the manager must not be used. Any later override that touches it
            // must come before this line.
            manager.Dispose();
            base.OnFormClosed(e);
        }

        protected override void OnResizeBegin(EventArgs e)
        {
            // The map control is told before ResizeBegin subscribers, so it can prepare for the
            // drag before they run.
            mapControl.OnResizeBegin(e);
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            // Paired with OnResizeBegin; the control hears of the end before ResizeEnd subscribers
            // do.
            mapControl.OnResizeEnd(e);
            base.OnResizeEnd(e);
        }

        private void toolStripButton_ShowTOC_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled Checked when Click fires, so Checked is the new
            // state. Unchecked collapses the layer tree panel.
            this.splitContainer1.Panel1Collapsed = !toolStripButton_ShowTOC.Checked;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer container; Dispose below releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // disposing is false on the finalizer path, where managed objects such as components
            // must not be touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Control.Dispose also disposes child controls, so mapControl and the strips go with
            // the form.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorMapViewerForm));
            splitContainer1 = new SplitContainer();
            _tree = new TreeViewAdv();
            _nodeCheckBox = new NodeCheckBox();
            _nodeStateIcon = new NodeStateIcon();
            _nodeTextBox = new NodeTextBox();
            mapControl = new MapControl();
            toolStripPanel1 = new ToolStripPanel();
            myToolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            toolStripButton_ShowTOC = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripButton_Pan = new ToolStripButton();
            toolStripButton_ZoomIn = new ToolStripButton();
            toolStripButton_ZoomOut = new ToolStripButton();
            toolStripButton_lastExtent = new ToolStripButton();
            toolStripButton_nextExtent = new ToolStripButton();
            toolStripButton_FullExtent = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripButton_Undo = new ToolStripButton();
            toolStripButton_Redo = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButton_Identify = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            toolStripButton_ExportMap = new ToolStripButton();
            myToolStrip_Feature = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            toolStripButton_ShowAttributes = new ToolStripButton();
            toolStripSeparator14 = new ToolStripSeparator();
            toolStripButton_Select = new ToolStripButton();
            toolStripButton_ClearSelection = new ToolStripButton();
            toolStripButton_zoomtoselection = new ToolStripButton();
            toolStripSeparator5 = new ToolStripSeparator();
            toolStripButton_StartEditing = new ToolStripButton();
            toolStripButton_StopEditing = new ToolStripButton();
            editedLayerToolStripDropDownButton1 = new Controls.SelectLayerToolStripDropDownButton();
            toolStripButton_SketchTool = new ToolStripButton();
            toolStripButton_EditTool = new ToolStripButton();
            toolStripButton_CopySelectedFeatures = new ToolStripButton();
            toolStripButton_CutTool = new ToolStripButton();
            toolStripButton_AddArea = new ToolStripButton();
            toolStripButton_Smooth = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            toolStripStatusLabelXY = new ToolStripStatusLabel();
            toolStripStatusLabelMessage = new ToolStripStatusLabel();
            this.toolStripStatusLabelProgress = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            toolStripPanel1.SuspendLayout();
            myToolStrip1.SuspendLayout();
            myToolStrip_Feature.SuspendLayout();
            statusStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(_tree);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(mapControl);
            // 
            // _tree
            // 
            _tree.AllowDrop = true;
            _tree.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(_tree, "_tree");
            _tree.BorderStyle = BorderStyle.None;
            _tree.CurrentNode = null;
            _tree.Cursor = Cursors.Default;
            _tree.DefaultToolTipProvider = null;
            _tree.DisplayDraggingNodes = true;
            _tree.DragDropMarkColor = System.Drawing.Color.Black;
            _tree.LineColor = System.Drawing.SystemColors.ControlDark;
            _tree.Name = "_tree";
            _tree.NodeControls.Add(_nodeCheckBox);
            _tree.NodeControls.Add(_nodeStateIcon);
            _tree.NodeControls.Add(_nodeTextBox);
            _tree.RowHeight = 24;
            _tree.SelectedNode = null;
            _tree.SelectionMode = TreeSelectionMode.Multi;
            _tree.ShiftFirstNode = true;
            // 
            // _nodeCheckBox
            // 
            _nodeCheckBox.DataPropertyName = "CheckState";
            _nodeCheckBox.EditEnabled = true;
            _nodeCheckBox.LeftMargin = 0;
            _nodeCheckBox.ParentColumn = null;
            _nodeCheckBox.ThreeState = true;
            // 
            // _nodeStateIcon
            // 
            _nodeStateIcon.DataPropertyName = "NodeIcon";
            _nodeStateIcon.LeftMargin = 1;
            _nodeStateIcon.ParentColumn = null;
            _nodeStateIcon.ScaleMode = ImageScaleMode.Clip;
            // 
            // _nodeTextBox
            // 
            _nodeTextBox.DataPropertyName = "Name";
            _nodeTextBox.EditEnabled = true;
            _nodeTextBox.IncrementalSearchEnabled = true;
            _nodeTextBox.LeftMargin = 3;
            _nodeTextBox.ParentColumn = null;
            _nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // mapControl
            // 
            mapControl.AllowDrop = true;
            resources.ApplyResources(mapControl, "mapControl");
            mapControl.Name = "mapControl";
            mapControl.ShowGrid = false;
            // 
            // toolStripPanel1
            // 
            toolStripPanel1.Controls.Add(myToolStrip1);
            toolStripPanel1.Controls.Add(myToolStrip_Feature);
            resources.ApplyResources(toolStripPanel1, "toolStripPanel1");
            toolStripPanel1.Name = "toolStripPanel1";
            toolStripPanel1.Orientation = Orientation.Horizontal;
            toolStripPanel1.RenderMode = ToolStripRenderMode.System;
            toolStripPanel1.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // myToolStrip1
            // 
            resources.ApplyResources(myToolStrip1, "myToolStrip1");
            myToolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            myToolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButton_ShowTOC, toolStripSeparator1, toolStripButton_Pan, toolStripButton_ZoomIn, toolStripButton_ZoomOut, toolStripButton_lastExtent, toolStripButton_nextExtent, toolStripButton_FullExtent, toolStripSeparator3, toolStripButton_Undo, toolStripButton_Redo, toolStripSeparator2, toolStripButton_Identify, toolStripSeparator4, toolStripButton_ExportMap });
            myToolStrip1.Name = "myToolStrip1";
            // 
            // toolStripButton_ShowTOC
            // 
            toolStripButton_ShowTOC.Checked = true;
            toolStripButton_ShowTOC.CheckOnClick = true;
            toolStripButton_ShowTOC.CheckState = CheckState.Checked;
            toolStripButton_ShowTOC.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ShowTOC.Image = ResLibViewerImages.toggle_TOC;
            resources.ApplyResources(toolStripButton_ShowTOC, "toolStripButton_ShowTOC");
            toolStripButton_ShowTOC.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ShowTOC.Name = "toolStripButton_ShowTOC";
            toolStripButton_ShowTOC.Click += toolStripButton_ShowTOC_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton_Pan
            // 
            toolStripButton_Pan.CheckOnClick = true;
            toolStripButton_Pan.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Pan.Image = ResLibViewerImages.Pan;
            resources.ApplyResources(toolStripButton_Pan, "toolStripButton_Pan");
            toolStripButton_Pan.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Pan.Name = "toolStripButton_Pan";
            // 
            // toolStripButton_ZoomIn
            // 
            toolStripButton_ZoomIn.CheckOnClick = true;
            toolStripButton_ZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ZoomIn.Image = ResLibViewerImages.ZoomIn;
            resources.ApplyResources(toolStripButton_ZoomIn, "toolStripButton_ZoomIn");
            toolStripButton_ZoomIn.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ZoomIn.Name = "toolStripButton_ZoomIn";
            // 
            // toolStripButton_ZoomOut
            // 
            toolStripButton_ZoomOut.CheckOnClick = true;
            toolStripButton_ZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ZoomOut.Image = ResLibViewerImages.ZoomOut;
            resources.ApplyResources(toolStripButton_ZoomOut, "toolStripButton_ZoomOut");
            toolStripButton_ZoomOut.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ZoomOut.Name = "toolStripButton_ZoomOut";
            // 
            // toolStripButton_lastExtent
            // 
            toolStripButton_lastExtent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_lastExtent.Image = ResLibViewerImages.ZoomBack;
            resources.ApplyResources(toolStripButton_lastExtent, "toolStripButton_lastExtent");
            toolStripButton_lastExtent.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_lastExtent.Name = "toolStripButton_lastExtent";
            // 
            // toolStripButton_nextExtent
            // 
            toolStripButton_nextExtent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_nextExtent.Image = ResLibViewerImages.ZoomForward;
            resources.ApplyResources(toolStripButton_nextExtent, "toolStripButton_nextExtent");
            toolStripButton_nextExtent.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_nextExtent.Name = "toolStripButton_nextExtent";
            // 
            // toolStripButton_FullExtent
            // 
            toolStripButton_FullExtent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_FullExtent.Image = ResLibViewerImages.FullExtent;
            resources.ApplyResources(toolStripButton_FullExtent, "toolStripButton_FullExtent");
            toolStripButton_FullExtent.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_FullExtent.Name = "toolStripButton_FullExtent";
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_Undo
            // 
            toolStripButton_Undo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Undo.Image = ResLibViewerImages.Edit_undo;
            resources.ApplyResources(toolStripButton_Undo, "toolStripButton_Undo");
            toolStripButton_Undo.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Undo.Name = "toolStripButton_Undo";
            // 
            // toolStripButton_Redo
            // 
            toolStripButton_Redo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Redo.Image = ResLibViewerImages.Edit_redo;
            resources.ApplyResources(toolStripButton_Redo, "toolStripButton_Redo");
            toolStripButton_Redo.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Redo.Name = "toolStripButton_Redo";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton_Identify
            // 
            toolStripButton_Identify.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Identify.Image = ResLibViewerImages.Info;
            resources.ApplyResources(toolStripButton_Identify, "toolStripButton_Identify");
            toolStripButton_Identify.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Identify.Name = "toolStripButton_Identify";
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButton_ExportMap
            // 
            toolStripButton_ExportMap.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ExportMap.Image = ResLibViewerImages.snapshot;
            resources.ApplyResources(toolStripButton_ExportMap, "toolStripButton_ExportMap");
            toolStripButton_ExportMap.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ExportMap.Name = "toolStripButton_ExportMap";
            // 
            // myToolStrip_Feature
            // 
            resources.ApplyResources(myToolStrip_Feature, "myToolStrip_Feature");
            myToolStrip_Feature.ImageScalingSize = new System.Drawing.Size(24, 24);
            myToolStrip_Feature.Items.AddRange(new ToolStripItem[] { toolStripButton_ShowAttributes, toolStripSeparator14, toolStripButton_Select, toolStripButton_ClearSelection, toolStripButton_zoomtoselection, toolStripSeparator5, toolStripButton_StartEditing, toolStripButton_StopEditing, editedLayerToolStripDropDownButton1, toolStripButton_SketchTool, toolStripButton_EditTool, toolStripButton_CopySelectedFeatures, toolStripButton_CutTool, toolStripButton_AddArea, toolStripButton_Smooth });
            myToolStrip_Feature.Name = "myToolStrip_Feature";
            // 
            // toolStripButton_ShowAttributes
            // 
            toolStripButton_ShowAttributes.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ShowAttributes.Image = ResLibViewerImages.Show_Attributes;
            resources.ApplyResources(toolStripButton_ShowAttributes, "toolStripButton_ShowAttributes");
            toolStripButton_ShowAttributes.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ShowAttributes.Name = "toolStripButton_ShowAttributes";
            // 
            // toolStripSeparator14
            // 
            toolStripSeparator14.Name = "toolStripSeparator14";
            resources.ApplyResources(toolStripSeparator14, "toolStripSeparator14");
            // 
            // toolStripButton_Select
            // 
            toolStripButton_Select.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Select.Image = ResLibViewerImages.SelectFeature;
            resources.ApplyResources(toolStripButton_Select, "toolStripButton_Select");
            toolStripButton_Select.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Select.Name = "toolStripButton_Select";
            // 
            // toolStripButton_ClearSelection
            // 
            toolStripButton_ClearSelection.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ClearSelection.Image = ResLibViewerImages.UnselectFeatures;
            resources.ApplyResources(toolStripButton_ClearSelection, "toolStripButton_ClearSelection");
            toolStripButton_ClearSelection.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ClearSelection.Name = "toolStripButton_ClearSelection";
            // 
            // toolStripButton_zoomtoselection
            // 
            toolStripButton_zoomtoselection.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_zoomtoselection.Image = ResLibViewerImages.zoom_selection;
            resources.ApplyResources(toolStripButton_zoomtoselection, "toolStripButton_zoomtoselection");
            toolStripButton_zoomtoselection.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_zoomtoselection.Name = "toolStripButton_zoomtoselection";
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // toolStripButton_StartEditing
            // 
            toolStripButton_StartEditing.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton_StartEditing, "toolStripButton_StartEditing");
            toolStripButton_StartEditing.Image = ResLibViewerImages.StartEditing;
            toolStripButton_StartEditing.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_StartEditing.Name = "toolStripButton_StartEditing";
            // 
            // toolStripButton_StopEditing
            // 
            toolStripButton_StopEditing.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton_StopEditing, "toolStripButton_StopEditing");
            toolStripButton_StopEditing.Image = ResLibViewerImages.StopEditing;
            toolStripButton_StopEditing.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_StopEditing.Name = "toolStripButton_StopEditing";
            // 
            // editedLayerToolStripDropDownButton1
            // 
            resources.ApplyResources(editedLayerToolStripDropDownButton1, "editedLayerToolStripDropDownButton1");
            editedLayerToolStripDropDownButton1.BackColor = System.Drawing.SystemColors.Window;
            editedLayerToolStripDropDownButton1.DisplayStyle = ToolStripItemDisplayStyle.None;
            editedLayerToolStripDropDownButton1.Margin = new Padding(2, 0, 2, 0);
            editedLayerToolStripDropDownButton1.Name = "editedLayerToolStripDropDownButton1";
            // 
            // toolStripButton_SketchTool
            // 
            toolStripButton_SketchTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton_SketchTool, "toolStripButton_SketchTool");
            toolStripButton_SketchTool.Image = ResLibViewerImages.SketchTool;
            toolStripButton_SketchTool.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_SketchTool.Name = "toolStripButton_SketchTool";
            // 
            // toolStripButton_EditTool
            // 
            toolStripButton_EditTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(toolStripButton_EditTool, "toolStripButton_EditTool");
            toolStripButton_EditTool.Image = ResLibViewerImages.FeatureEdit;
            toolStripButton_EditTool.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_EditTool.Name = "toolStripButton_EditTool";
            // 
            // toolStripButton_CopySelectedFeatures
            // 
            toolStripButton_CopySelectedFeatures.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_CopySelectedFeatures.Image = ResLibViewerImages.CopyVector;
            resources.ApplyResources(toolStripButton_CopySelectedFeatures, "toolStripButton_CopySelectedFeatures");
            toolStripButton_CopySelectedFeatures.Name = "toolStripButton_CopySelectedFeatures";
            // 
            // toolStripButton_CutTool
            // 
            toolStripButton_CutTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_CutTool.Image = ResLibViewerImages.Cut;
            resources.ApplyResources(toolStripButton_CutTool, "toolStripButton_CutTool");
            toolStripButton_CutTool.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_CutTool.Name = "toolStripButton_CutTool";
            // 
            // toolStripButton_AddArea
            // 
            toolStripButton_AddArea.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_AddArea.Image = ResLibViewerImages.Add_Area;
            resources.ApplyResources(toolStripButton_AddArea, "toolStripButton_AddArea");
            toolStripButton_AddArea.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_AddArea.Name = "toolStripButton_AddArea";
            // 
            // toolStripButton_Smooth
            // 
            toolStripButton_Smooth.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Smooth.Image = ResLibViewerImages.Smooth;
            resources.ApplyResources(toolStripButton_Smooth, "toolStripButton_Smooth");
            toolStripButton_Smooth.Name = "toolStripButton_Smooth";
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabelXY, toolStripStatusLabelMessage, this.toolStripStatusLabelProgress });
            resources.ApplyResources(statusStrip1, "statusStrip1");
            statusStrip1.Name = "statusStrip1";
            statusStrip1.ShowItemToolTips = true;
            // 
            // toolStripStatusLabelXY
            // 
            resources.ApplyResources(toolStripStatusLabelXY, "toolStripStatusLabelXY");
            toolStripStatusLabelXY.BorderSides = ToolStripStatusLabelBorderSides.Right;
            toolStripStatusLabelXY.Name = "toolStripStatusLabelXY";
            toolStripStatusLabelXY.Overflow = ToolStripItemOverflow.Never;
            // 
            // toolStripStatusLabelMessage
            // 
            resources.ApplyResources(toolStripStatusLabelMessage, "toolStripStatusLabelMessage");
            toolStripStatusLabelMessage.BorderSides = ToolStripStatusLabelBorderSides.Right;
            toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
            toolStripStatusLabelMessage.Overflow = ToolStripItemOverflow.Never;
            toolStripStatusLabelMessage.Spring = true;
            // 
            // toolStripStatusLabelProgress
            // 
            resources.ApplyResources(this.toolStripStatusLabelProgress, "toolStripStatusLabelProgress");
            this.toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
            // 
            // EditorMapViewerForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(splitContainer1);
            Controls.Add(statusStrip1);
            Controls.Add(toolStripPanel1);
            Name = "EditorMapViewerForm";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            toolStripPanel1.ResumeLayout(false);
            toolStripPanel1.PerformLayout();
            myToolStrip1.ResumeLayout(false);
            myToolStrip1.PerformLayout();
            myToolStrip_Feature.ResumeLayout(false);
            myToolStrip_Feature.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// FixedPanel is Panel1, so resizing the form changes only the map's width and keeps the
        /// tree panel's width.
        /// </summary>
        private SplitContainer splitContainer1;
        private MapControl mapControl;
        /// <summary>
        /// The designer sets 24×24 here, and the constructor overwrites it.
        /// </summary>
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip1;
        #region tools
        private ToolStripButton toolStripButton_Pan;
        private ToolStripButton toolStripButton_ZoomIn;
        private ToolStripButton toolStripButton_ZoomOut;
        private ToolStripButton toolStripButton_lastExtent;
        private ToolStripButton toolStripButton_nextExtent;
        private ToolStripButton toolStripButton_FullExtent;
        #endregion
        /// <summary>
        /// Starts checked, so the tree panel is visible at first; its Click handler collapses
        /// Panel1 when it is unchecked.
        /// </summary>
        private ToolStripButton toolStripButton_ShowTOC;
        private ToolStripPanel toolStripPanel1;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Multi-select tree with drag and drop. It is passed to mapControl.Init together with its
        /// three node controls.
        /// </summary>
        private TreeViewAdv _tree;
        /// <summary>
        /// Three-state, editable and bound to the node's CheckState property.
        /// </summary>
        private NodeCheckBox _nodeCheckBox;
        /// <summary>
        /// Bound to NodeIcon and clipped instead of scaled to the 24-pixel row.
        /// </summary>
        private NodeStateIcon _nodeStateIcon;
        /// <summary>
        /// Bound to Name, editable, with incremental search; long names end in an ellipsis.
        /// </summary>
        private NodeTextBox _nodeTextBox;
        #region feature tools
        /// <summary>
        /// Feature strip, sized like the main strip in the constructor.
        /// </summary>
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip_Feature;
        private ToolStripButton toolStripButton_ShowAttributes;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripButton toolStripButton_Select;
        private ToolStripButton toolStripButton_ClearSelection;
        private ToolStripButton toolStripButton_zoomtoselection;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripButton_StartEditing;
        private ToolStripButton toolStripButton_StopEditing;
        private ToolStripButton toolStripButton_SketchTool;
        private ToolStripButton toolStripButton_EditTool;
        private ToolStripButton toolStripButton_CopySelectedFeatures;
        private ToolStripButton toolStripButton_CutTool;
        private ToolStripButton toolStripButton_AddArea;
        private ToolStripButton toolStripButton_Smooth;
        #endregion
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButton_Undo;
        private ToolStripButton toolStripButton_Redo;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButton_Identify;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripButton_ExportMap;
        /// <summary>
        /// Lives on the feature strip and is handed to EditedLayerCommand in InitTools.
        /// </summary>
        private Controls.SelectLayerToolStripDropDownButton editedLayerToolStripDropDownButton1;
        private StatusStrip statusStrip1;
        /// <summary>
        /// Internal, so code outside this class can set it; nothing in this file writes to it.
        /// </summary>
        internal ToolStripStatusLabel toolStripStatusLabelXY;
        /// <summary>
        /// Spring makes it take the status bar's spare width. ShowMessage and the timer Tick are
        /// its only writers here.
        /// </summary>
        internal ToolStripStatusLabel toolStripStatusLabelMessage;
        /// <summary>
        /// Private and not written after designer setup in this file.
        /// </summary>
        private ToolStripStatusLabel toolStripStatusLabelProgress;
    }
}
