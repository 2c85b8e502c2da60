/*
 * Hosts a profile map beside a layer tree, a toolbar and a status bar, and wires each toolbar
 * button to a tool, a command or a click handler that works through one shared
 * MultiProfileViewerManager. The constructor builds the controls and the message timer. Init must
 * be called with the manager before the map or any toolbar button is used: it gives the tree and
 * its node controls to the map control, registers the map control with the manager and creates the
 * tools. Timed status messages go to the message label and are cleared by the timer. Closing the
 * form tells the map's Main object that the map is closed and then disposes the manager, so the
 * form ends the manager's life.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.ViewerForms
{
    /// <summary>
    /// A form for the multi profile viewer
    /// </summary>
    public class MultiProfileViewerForm : Form
    {
        /// <summary>
        /// Set only in Init and null until then; the settings, difference and heights click
        /// handlers dereference it.
        /// </summary>
        MultiProfileViewerManager manager;

        #region Form controls.
        /// <summary>
        /// Kept across clicks so the heights button reuses one window; it is rebuilt only when null
        /// or already disposed.
        /// </summary>
        public DataGridViewForm heightsForm;
        /// <summary>
        /// Undo and redo commands are created in InitTools, so these stay null until Init has run.
        /// </summary>
        public UndoCommand undoCommand;
        public RedoCommand redoCommand;
        /// <summary>
        /// Extent commands are likewise created in InitTools and are null before Init.
        /// </summary>
        internal LastExtentCommand lastExtentCommand;
        internal NextExtentCommand nextExtentCommand;
        internal ZoomToFullExtentCommand zoomToFullExtentCommand;
        /// <summary>
        /// With System.Windows.Forms in scope this is the Windows Forms timer, so Tick runs on the
        /// UI thread and can write the status label directly.
        /// </summary>
        readonly Timer showMessageTimer;

        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer1;
        private MapControl mapControl;
        private ToolStripEx myToolStrip1;
        private ToolStripButton toolStripButton_Pan;
        private ToolStripButton toolStripButton_ZoomIn;
        private ToolStripButton toolStripButton_ZoomOut;
        private ToolStripButton toolStripButton_lastExtent;
        private ToolStripButton toolStripButton_nextExtent;
        private ToolStripButton toolStripButton_FullExtent;
        private ToolStripButton toolStripButton_ShowTOC;
        private ToolStripPanel toolStripPanel1;
        private ToolStripSeparator toolStripSeparator1;
        private TreeViewAdv _tree;
        private NodeCheckBox _nodeCheckBox;
        private NodeStateIcon _nodeStateIcon;
        private NodeTextBox _nodeTextBox;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripButton_ExportDiagram;
        private ToolStripButton toolStripButton_Settings;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButton_Difference;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripButton_Help;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton toolStripButton_ShowHeights;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton toolStripButton_CenterMap;
        private ToolStripButton toolStripButton_EditGraphicsTool;
        private ToolStripButton toolStripButton_DrawPoint;
        private ToolStripButton toolStripButton_DrawLine;
        private ToolStripButton toolStripButton_DrawRectangle;
        private ToolStripButton toolStripButton_DrawPolygon;
        private ToolStripButton toolStripButton_DrawCircle;
        private ToolStripButton toolStripButton_AddLegend;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton toolStripButton_AddTextLabel;
        private ToolStripButton toolStripButton_AddImage;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripButton toolStripButton_Undo;
        private ToolStripButton toolStripButton_Redo;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripButton toolStripButton_GraphicsSymbology;
        private ToolStripButton toolStripButton_AddVertexLabels;
        private StatusStrip statusStrip1;
        /// <summary>
        /// The profile Z label is set to Spring in InitializeComponent, so it takes up the strip's
        /// spare width. The message label holds text set by ShowMessage.
        /// </summary>
        internal ToolStripStatusLabel toolStripStatusLabelXY;
        internal ToolStripStatusLabel toolStripStatusLabelZ;
        internal ToolStripStatusLabel toolStripStatusLabelProfileZ;
        internal ToolStripStatusLabel toolStripStatusLabelMessage;

        #endregion

        #region Ctor
        /// <summary>
        /// Form ctor.
        /// </summary>
        public MultiProfileViewerForm()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it needs the controls to exist.
            GuiHelpers.FixDpiScalingIssues(this);

            // Replaces the designer's 24 by 24 image size with Symbology.DefaultIconSize. This
            // must follow InitializeComponent, or the designer value would overwrite it.
            myToolStrip1.ImageScalingSize = new System.Drawing.Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);

            showMessageTimer = new Timer();
            showMessageTimer.Tick += showMessageTimer_Tick;
        }

        /// <summary>
        /// Initialise.
        /// </summary>
        /// <param name="manager"></param>
        public void Init(MultiProfileViewerManager manager)
        {
            this.manager = manager;
            GuiHelpers.CheckFormIconAndTabOrder(this, TabOrderManager.TabScheme.AcrossFirst);
            // Gives the map control the tree and its three node controls so it can show its layers
            // there. The final 0 is passed through as given.
            mapControl.Init(this.manager,
                _tree,
                _nodeCheckBox,
                _nodeStateIcon,
                _nodeTextBox,
                ResLibViewerStrings.ProfileView,
                0);

            // Registration happens before InitTools builds the tools on the same manager.
            this.manager.AddMapControl(mapControl);

            // The help button is hidden when no help topic exists for this form type.
            toolStripButton_Help.Available = HelpTopicProvider.ActiveHelp.HasHelpTopic(this.GetType());

            InitTools();
        }

        /// <summary>
        /// The MapControl instance.
        /// </summary>
        public MapControl MapControl { get { return mapControl; } }

        /// <summary>
        /// Runs once per ShowMessage. It clears the text and stops the timer so the tick does not
        /// repeat.
        /// </summary>
        void showMessageTimer_Tick(object sender, EventArgs e)
        {
            toolStripStatusLabelMessage.Text = string.Empty;
            showMessageTimer.Stop();
        }

        /// <summary>
        /// Show a message on the form.
        /// </summary>
        /// <param name="msg">The message.</param>
        public void ShowMessage(string msg)
        {
            // Defaults to showing the message for 2000 ms.
            ShowMessage(msg, 2000);
        }

        /// <summary>
        /// Show a timed message on the form.
        /// </summary>
        /// <param name="msg">The message</param>
        /// <param name="timeMs">Time in milliseconds.</param>
        public void ShowMessage(string msg, int timeMs)
        {
            // Stopping first restarts the countdown. A new message therefore gets its full time
            // instead of being cleared when the previous message's interval runs out.
            showMessageTimer.Stop();
            toolStripStatusLabelMessage.Text = msg;
            // Timer.Interval throws for values below 1, so the time is clamped. For example, 0 or
            // -500 becomes 1 ms, and the message clears almost at once.
            showMessageTimer.Interval = Math.Max(1, timeMs);
            showMessageTimer.Start();
        }

        /// <summary>
        /// Initialize tools.
        /// </summary>
        void InitTools()
        {
            // Each tool or command gets the manager and its toolbar button. The form keeps no
            // reference to most of them; only the extent commands and undo/redo are stored in
            // fields.
            PanTool panTool = new PanTool(manager, false, toolStripButton_Pan, null);
            // The pan tool is also registered for the instant-pan special key.
            manager.SetOtherTool(panTool, manager.SpecialKeyControls.InstantPan);
            ZoomInTool zoomInTool = new ZoomInTool(manager, false, toolStripButton_ZoomIn, null);
            ZoomOutTool zoomOutTool = new ZoomOutTool(manager, false, toolStripButton_ZoomOut, null);
            lastExtentCommand = new LastExtentCommand(manager, false, toolStripButton_lastExtent, null);
            nextExtentCommand = new NextExtentCommand(manager, false, toolStripButton_nextExtent, null);
            zoomToFullExtentCommand = new ZoomToFullExtentCommand(manager, false, toolStripButton_FullExtent, null);

            // The export command also receives the export diagram string.
            ExportMapCommand exportMapCommand = new ExportMapCommand(manager, ResLibViewerStrings.ExportDiagram, false, toolStripButton_ExportDiagram, null);

            MultiProfileCenterMapAtTool multiProfileCenterMapAtTool = new MultiProfileCenterMapAtTool(manager, false, toolStripButton_CenterMap, null);

            GraphicsEditTool graphicsEditTool = new GraphicsEditTool(manager, 
                                                                     false,
                                                                     toolStripButton_EditGraphicsTool,
                                                                     null);

            GraphicsPointTool graphicsPointTool = new GraphicsPointTool(manager, false, toolStripButton_DrawPoint, null);
            GraphicsLineTool graphicsLineTool = new GraphicsLineTool(manager, false, toolStripButton_DrawLine, null);
            GraphicsRectangleTool graphicsRectangleTool = new GraphicsRectangleTool(manager, false, toolStripButton_DrawRectangle, null);
            GraphicsPolygonTool graphicsPolygonTool = new GraphicsPolygonTool(manager, false, toolStripButton_DrawPolygon, null);
            GraphicsEllipseTool graphicsEllipseTool = new GraphicsEllipseTool(manager, false, toolStripButton_DrawCircle, null);
            GraphicsLabelTool graphicsLabelTool = new GraphicsLabelTool(manager, false, toolStripButton_AddTextLabel, null);
            GraphicsImageTool graphicsImageTool = new GraphicsImageTool(manager, false, toolStripButton_AddImage, null);
            AddMultiProfileLegendTool addLegendTool = new AddMultiProfileLegendTool(manager, false, toolStripButton_AddLegend, null);

            AddMultiProfileVertexLabelsCommand addVertexLabelsCommand = new AddMultiProfileVertexLabelsCommand(manager, false, toolStripButton_AddVertexLabels, null);
            ShowGraphicsSymbologyPropertiesCommand showGraphicsSymbologyPropertiesCommand = new ShowGraphicsSymbologyPropertiesCommand(manager, false, toolStripButton_GraphicsSymbology, null);
            undoCommand = new UndoCommand(manager, false, toolStripButton_Undo, null);
            redoCommand = new RedoCommand(manager, false, toolStripButton_Redo, null);
        }
        #endregion

        /// <summary>
        /// Order matters. Main is told the map closed while the manager is still alive, the manager
        /// is disposed next, and base raises FormClosed last.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            mapControl.Main.OnMapClosed(mapControl);
            manager.Dispose();

            base.OnFormClosed(e);
        }

        protected override void OnResizeBegin(EventArgs e)
        {
            // Forwards the start of a window resize to the map control before the base handler
            // runs.
            mapControl.OnResizeBegin(e);
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            // Forwards the end of the resize to the map control, pairing with OnResizeBegin.
            mapControl.OnResizeEnd(e);
            base.OnResizeEnd(e);
        }


        private void toolStripButton_ShowTOC_Click(object sender, EventArgs e)
        {
            // The button has CheckOnClick set, so Checked already holds its new state when Click
            // fires. An unchecked button collapses the tree panel.
            splitContainer1.Panel1Collapsed = !toolStripButton_ShowTOC.Checked;
        }

        /// <summary>
        /// Show application settings form.
        /// </summary>
        void toolStripButton_Settings_Click(object sender, EventArgs e)
        {
            // Opens a property grid on the manager's multi-profile settings bag.
            PropertyGridForm frm = new PropertyGridForm(ResLibViewerStrings.MultiProfileSettings, true, new PropBag[] { manager.multiProfileSettings.PropBag });
            Form parentForm = this;
            // Shown on top of this form; no dialog result is awaited.
            GuiHelpers.ShowOnTopOf(frm, parentForm);
        }

        /// <summary>
        /// Show Create Profil Difference Form.
        /// </summary>
        void toolStripButton_Difference_Click(object sender, EventArgs e)
        {
            // Opens the profile difference dialog modally, passing the current exaggeration
            // setting.
            GuiHelpers.ShowDialogEx(new CreateProfileDifferenceForm(manager, manager.multiProfileSettings.Exaggeration), this);
        }

        void toolStripButton_Help_Click(object sender, EventArgs e)
        {
            HelpTopicProvider.ActiveHelp.ShowHelpTopic(this, this.GetType());
        }

        /// <summary>
        /// Show surface heights in a data grid view form.
        /// </summary>
        void toolStripButton_ShowHeights_Click(object sender, EventArgs e)
        {
            // The heights window is created against manager.heightsTable only when none exists or
            // the user has closed and disposed it.
            if (heightsForm is null || heightsForm.IsDisposed)
            {
                heightsForm = new DataGridViewForm(ResLibViewerStrings.Values, manager.heightsTable, true, false, false);
                GuiHelpers.ShowOnTopOf(heightsForm, this);
            }

            if (!heightsForm.Visible)
            {
                // Show(this) makes this form the owner. The Visible check avoids showing an
                // already visible window again.
                heightsForm.Show(this);
            }

            // A minimized heights window is restored so the click always brings it into view.
            if (heightsForm.WindowState == FormWindowState.Minimized)
            {
                heightsForm.WindowState = FormWindowState.Normal;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // disposing is true only for an explicit Dispose call. Only then are the designer's
            // managed components released.
            if( disposing )
            {
                if (components != null) 
				{
					components.Dispose();
				}
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Initialize the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultiProfileViewerForm));
            splitContainer1 = new SplitContainer();
            _tree = new TreeViewAdv();
            _nodeCheckBox = new NodeCheckBox();
            _nodeStateIcon = new NodeStateIcon();
            _nodeTextBox = new NodeTextBox();
            mapControl = new MapControl();
            toolStripPanel1 = new ToolStripPanel();
            myToolStrip1 = new ToolStripEx();
            toolStripButton_ShowTOC = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripButton_Pan = new ToolStripButton();
            toolStripButton_ZoomIn = new ToolStripButton();
            toolStripButton_ZoomOut = new ToolStripButton();
            toolStripButton_lastExtent = new ToolStripButton();
            toolStripButton_nextExtent = new ToolStripButton();
            toolStripButton_FullExtent = new ToolStripButton();
            toolStripSeparator7 = new ToolStripSeparator();
            toolStripButton_CenterMap = new ToolStripButton();
            toolStripSeparator6 = new ToolStripSeparator();
            toolStripButton_ShowHeights = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            toolStripButton_Difference = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            toolStripButton_ExportDiagram = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            toolStripButton_Settings = new ToolStripButton();
            toolStripSeparator5 = new ToolStripSeparator();
            toolStripButton_EditGraphicsTool = new ToolStripButton();
            toolStripButton_DrawPoint = new ToolStripButton();
            toolStripButton_DrawLine = new ToolStripButton();
            toolStripButton_DrawRectangle = new ToolStripButton();
            toolStripButton_DrawPolygon = new ToolStripButton();
            toolStripButton_DrawCircle = new ToolStripButton();
            toolStripButton_AddTextLabel = new ToolStripButton();
            toolStripButton_AddImage = new ToolStripButton();
            toolStripButton_AddLegend = new ToolStripButton();
            toolStripButton_AddVertexLabels = new ToolStripButton();
            toolStripSeparator9 = new ToolStripSeparator();
            toolStripButton_GraphicsSymbology = new ToolStripButton();
            toolStripSeparator10 = new ToolStripSeparator();
            toolStripButton_Undo = new ToolStripButton();
            toolStripButton_Redo = new ToolStripButton();
            toolStripSeparator8 = new ToolStripSeparator();
            toolStripButton_Help = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            toolStripStatusLabelXY = new ToolStripStatusLabel();
            toolStripStatusLabelZ = new ToolStripStatusLabel();
            toolStripStatusLabelProfileZ = new ToolStripStatusLabel();
            toolStripStatusLabelMessage = new ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            toolStripPanel1.SuspendLayout();
            myToolStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(splitContainer1, "splitContainer1");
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
            _nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisWord;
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
            myToolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButton_ShowTOC, toolStripSeparator1, toolStripButton_Pan, toolStripButton_ZoomIn, toolStripButton_ZoomOut, toolStripButton_lastExtent, toolStripButton_nextExtent, toolStripButton_FullExtent, toolStripSeparator7, toolStripButton_CenterMap, toolStripSeparator6, toolStripButton_ShowHeights, toolStripSeparator4, toolStripButton_Difference, toolStripSeparator3, toolStripButton_ExportDiagram, toolStripSeparator2, toolStripButton_Settings, toolStripSeparator5, toolStripButton_EditGraphicsTool, toolStripButton_DrawPoint, toolStripButton_DrawLine, toolStripButton_DrawRectangle, toolStripButton_DrawPolygon, toolStripButton_DrawCircle, toolStripButton_AddTextLabel, toolStripButton_AddImage, toolStripButton_AddLegend, toolStripButton_AddVertexLabels, toolStripSeparator9, toolStripButton_GraphicsSymbology, toolStripSeparator10, toolStripButton_Undo, toolStripButton_Redo, toolStripSeparator8, toolStripButton_Help });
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
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(toolStripSeparator7, "toolStripSeparator7");
            // 
            // toolStripButton_CenterMap
            // 
            toolStripButton_CenterMap.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_CenterMap.Image = ResLibViewerImages.zoom_region;
            resources.ApplyResources(toolStripButton_CenterMap, "toolStripButton_CenterMap");
            toolStripButton_CenterMap.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_CenterMap.Name = "toolStripButton_CenterMap";
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(toolStripSeparator6, "toolStripSeparator6");
            // 
            // toolStripButton_ShowHeights
            // 
            toolStripButton_ShowHeights.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ShowHeights.Image = ResLibViewerImages.table;
            resources.ApplyResources(toolStripButton_ShowHeights, "toolStripButton_ShowHeights");
            toolStripButton_ShowHeights.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ShowHeights.Name = "toolStripButton_ShowHeights";
            toolStripButton_ShowHeights.Click += toolStripButton_ShowHeights_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButton_Difference
            // 
            toolStripButton_Difference.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Difference.Image = ResLibViewerImages.ProfileDifference;
            resources.ApplyResources(toolStripButton_Difference, "toolStripButton_Difference");
            toolStripButton_Difference.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Difference.Name = "toolStripButton_Difference";
            toolStripButton_Difference.Click += toolStripButton_Difference_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_ExportDiagram
            // 
            toolStripButton_ExportDiagram.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_ExportDiagram.Image = ResLibViewerImages.snapshot;
            resources.ApplyResources(toolStripButton_ExportDiagram, "toolStripButton_ExportDiagram");
            toolStripButton_ExportDiagram.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_ExportDiagram.Name = "toolStripButton_ExportDiagram";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton_Settings
            // 
            toolStripButton_Settings.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Settings.Image = ResLibViewerImages.settings;
            resources.ApplyResources(toolStripButton_Settings, "toolStripButton_Settings");
            toolStripButton_Settings.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Settings.Name = "toolStripButton_Settings";
            toolStripButton_Settings.Click += toolStripButton_Settings_Click;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // toolStripButton_EditGraphicsTool
            // 
            toolStripButton_EditGraphicsTool.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_EditGraphicsTool.Image = ResLibViewerImages.GraphicsEditTool;
            resources.ApplyResources(toolStripButton_EditGraphicsTool, "toolStripButton_EditGraphicsTool");
            toolStripButton_EditGraphicsTool.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_EditGraphicsTool.Name = "toolStripButton_EditGraphicsTool";
            // 
            // toolStripButton_DrawPoint
            // 
            toolStripButton_DrawPoint.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_DrawPoint.Image = ResLibViewerImages.GraphicsPointTool;
            resources.ApplyResources(toolStripButton_DrawPoint, "toolStripButton_DrawPoint");
            toolStripButton_DrawPoint.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_DrawPoint.Name = "toolStripButton_DrawPoint";
            // 
            // toolStripButton_DrawLine
            // 
            toolStripButton_DrawLine.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_DrawLine.Image = ResLibViewerImages.GraphicsLineTool;
            resources.ApplyResources(toolStripButton_DrawLine, "toolStripButton_DrawLine");
            toolStripButton_DrawLine.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_DrawLine.Name = "toolStripButton_DrawLine";
            // 
            // toolStripButton_DrawRectangle
            // 
            toolStripButton_DrawRectangle.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_DrawRectangle.Image = ResLibViewerImages.GraphicsRectangleTool;
            resources.ApplyResources(toolStripButton_DrawRectangle, "toolStripButton_DrawRectangle");
            toolStripButton_DrawRectangle.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_DrawRectangle.Name = "toolStripButton_DrawRectangle";
            // 
            // toolStripButton_DrawPolygon
            // 
            toolStripButton_DrawPolygon.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_DrawPolygon.Image = ResLibViewerImages.GraphicsPolygonTool;
            resources.ApplyResources(toolStripButton_DrawPolygon, "toolStripButton_DrawPolygon");
            toolStripButton_DrawPolygon.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_DrawPolygon.Name = "toolStripButton_DrawPolygon";
            // 
            // toolStripButton_DrawCircle
            // 
            toolStripButton_DrawCircle.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_DrawCircle.Image = ResLibViewerImages.CircleTool;
            resources.ApplyResources(toolStripButton_DrawCircle, "toolStripButton_DrawCircle");
            toolStripButton_DrawCircle.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_DrawCircle.Name = "toolStripButton_DrawCircle";
            // 
            // toolStripButton_AddTextLabel
            // 
            toolStripButton_AddTextLabel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_AddTextLabel.Image = ResLibViewerImages.TextAdd;
            resources.ApplyResources(toolStripButton_AddTextLabel, "toolStripButton_AddTextLabel");
            toolStripButton_AddTextLabel.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_AddTextLabel.Name = "toolStripButton_AddTextLabel";
            // 
            // toolStripButton_AddImage
            // 
            toolStripButton_AddImage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_AddImage.Image = ResLibViewerImages.ImageAdd;
            resources.ApplyResources(toolStripButton_AddImage, "toolStripButton_AddImage");
            toolStripButton_AddImage.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_AddImage.Name = "toolStripButton_AddImage";
            // 
            // toolStripButton_AddLegend
            // 
            toolStripButton_AddLegend.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_AddLegend.Image = ResLibViewerImages.legend_add;
            resources.ApplyResources(toolStripButton_AddLegend, "toolStripButton_AddLegend");
            toolStripButton_AddLegend.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_AddLegend.Name = "toolStripButton_AddLegend";
            // 
            // toolStripButton_AddVertexLabels
            // 
            toolStripButton_AddVertexLabels.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_AddVertexLabels.Image = ResLibViewerImages.AddXY;
            resources.ApplyResources(toolStripButton_AddVertexLabels, "toolStripButton_AddVertexLabels");
            toolStripButton_AddVertexLabels.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_AddVertexLabels.Name = "toolStripButton_AddVertexLabels";
            // 
            // toolStripSeparator9
            // 
            toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(toolStripSeparator9, "toolStripSeparator9");
            // 
            // toolStripButton_GraphicsSymbology
            // 
            toolStripButton_GraphicsSymbology.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_GraphicsSymbology.Image = ResLibViewerImages.Symbology;
            resources.ApplyResources(toolStripButton_GraphicsSymbology, "toolStripButton_GraphicsSymbology");
            toolStripButton_GraphicsSymbology.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_GraphicsSymbology.Name = "toolStripButton_GraphicsSymbology";
            // 
            // toolStripSeparator10
            // 
            toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(toolStripSeparator10, "toolStripSeparator10");
            // 
            // toolStripButton_Undo
            // 
            toolStripButton_Undo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Undo.Image = ResLibViewerImages.Edit_undo;
            resources.ApplyResources(toolStripButton_Undo, "toolStripButton_Undo");
            toolStripButton_Undo.Name = "toolStripButton_Undo";
            // 
            // toolStripButton_Redo
            // 
            toolStripButton_Redo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Redo.Image = ResLibViewerImages.Edit_redo;
            resources.ApplyResources(toolStripButton_Redo, "toolStripButton_Redo");
            toolStripButton_Redo.Name = "toolStripButton_Redo";
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(toolStripSeparator8, "toolStripSeparator8");
            // 
            // toolStripButton_Help
            // 
            toolStripButton_Help.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton_Help.Image = ResLibViewerImages.help_unselected;
            resources.ApplyResources(toolStripButton_Help, "toolStripButton_Help");
            toolStripButton_Help.Margin = new Padding(1, 1, 1, 2);
            toolStripButton_Help.Name = "toolStripButton_Help";
            toolStripButton_Help.Click += toolStripButton_Help_Click;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabelXY, toolStripStatusLabelZ, toolStripStatusLabelProfileZ, toolStripStatusLabelMessage });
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
            // toolStripStatusLabelZ
            // 
            resources.ApplyResources(toolStripStatusLabelZ, "toolStripStatusLabelZ");
            toolStripStatusLabelZ.BorderSides = ToolStripStatusLabelBorderSides.Right;
            toolStripStatusLabelZ.Name = "toolStripStatusLabelZ";
            toolStripStatusLabelZ.Overflow = ToolStripItemOverflow.Never;
            // 
            // toolStripStatusLabelProfileZ
            // 
            toolStripStatusLabelProfileZ.BorderSides = ToolStripStatusLabelBorderSides.Right;
            resources.ApplyResources(toolStripStatusLabelProfileZ, "toolStripStatusLabelProfileZ");
            toolStripStatusLabelProfileZ.Name = "toolStripStatusLabelProfileZ";
            toolStripStatusLabelProfileZ.Overflow = ToolStripItemOverflow.Never;
            toolStripStatusLabelProfileZ.Spring = true;
            // 
            // toolStripStatusLabelMessage
            // 
            resources.ApplyResources(toolStripStatusLabelMessage, "toolStripStatusLabelMessage");
            toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
            toolStripStatusLabelMessage.Overflow = ToolStripItemOverflow.Never;
            // 
            // MultiProfileViewerForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(splitContainer1);
            Controls.Add(statusStrip1);
            Controls.Add(toolStripPanel1);
            Name = "MultiProfileViewerForm";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            toolStripPanel1.ResumeLayout(false);
            toolStripPanel1.PerformLayout();
            myToolStrip1.ResumeLayout(false);
            myToolStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
        #endregion
    }
}
