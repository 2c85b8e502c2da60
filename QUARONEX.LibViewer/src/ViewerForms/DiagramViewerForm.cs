/*
 * Hosts a diagram viewer: a layer tree and a map control in a split container, two tool strips and
 * a status bar. The constructor builds the controls, fixes DPI and icon sizes, and prepares a
 * message timer. Init then gives the form its manager, sets up the map control, binds each tool
 * and command to its button, registers both strips and resets extent history. Because the closing
 * handlers and the width buttons read the manager without a null check, Init must run before the
 * form is used or closed. On close, the manager sees the closing args first, and after closing,
 * the map is reported closed and the manager is disposed.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.ViewerForms
{
    /// <summary>
    /// Viewer window with a layer tree on the left and a map control on the right. It needs Init
    /// after construction before the tools, commands and manager can be used.
    /// </summary>
    public class DiagramViewerForm : Form
    {
        /// <summary>
        /// Set only by Init. InitTools, the width buttons and both closing handlers read it, and
        /// OnFormClosed disposes it.
        /// </summary>
        private MapViewerManager manager;
        /// <summary>
        /// Created once in the constructor and reused for every status message.
        /// </summary>
        readonly Timer showMessageTimer;
        /// <summary>
        /// Kept from Init for the Help button and may be null.
        /// </summary>
        string helpTopic;

        /// <summary>
        /// Returns the same designer-created control as the private field, so outside code can
        /// reach the map control.
        /// </summary>
        public MapControl MapControl => mapControl;
        /// <summary>
        /// Stays null until Init runs InitTools.
        /// </summary>
        public UndoCommand undoCommand;
        /// <summary>
        /// Like undoCommand, this stays null until Init runs InitTools.
        /// </summary>
        public RedoCommand redoCommand;
        /// <summary>
        /// Stays null until Init runs InitTools.
        /// </summary>
        internal LastExtentCommand lastExtentCommand;
        /// <summary>
        /// Both extent-history commands are stored in fields. Being internal, they are reachable
        /// from the rest of the assembly.
        /// </summary>
        internal NextExtentCommand nextExtentCommand;
        /// <summary>
        /// Also assigned only in InitTools.
        /// </summary>
        internal ZoomToFullExtentCommand zoomToFullExtentCommand;

        public DiagramViewerForm()
        {
            // Must run first, because every later line in the constructor touches controls it
            // creates.
            InitializeComponent();
            // Runs on the finished control tree, before the icon sizes below replace the
            // designer's values.
            GuiHelpers.FixDpiScalingIssues(this);
            // Replaces the designer's fixed 24×24 with the shared icon size, after the DPI fix has
            // run.
            myToolStrip1.ImageScalingSize = new System.Drawing.Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
            myToolStrip_Graphics.ImageScalingSize = new System.Drawing.Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);
            // The handler is wired once here, and ShowMessage sets Interval for each message.
            showMessageTimer = new Timer();
            showMessageTimer.Tick += new EventHandler(showMessageTimer_Tick);
        }

        /// <summary>
        /// Initializes the form with the given DiagramViewerManager and help topic, configuring map controls and tools.
        /// Sets icon and tab order, adds map control, and conditionally enables help button.
        /// </summary>
        public void Init(DiagramViewerManager manager, string helpTopic = null)
        {
            // The manager must be set before mapControl.Init and InitTools, both of which read it.
            this.manager = manager;
            this.helpTopic = helpTopic;
            // Sets the form icon and a left-to-right, top-to-bottom tab order over the controls
            // the designer built.
            GuiHelpers.CheckFormIconAndTabOrder(this, TabOrderManager.TabScheme.LeftRightTopBottom);
            // Passes the layer tree and its three node controls from the left panel, plus the
            // "MapViewer" and 0 arguments as they stand.
            mapControl.Init(this.manager, _tree, _nodeCheckBox, _nodeStateIcon, _nodeTextBox, "MapViewer", 0);
            // Registers the map control with the manager only after the control's own Init has
            // run.
            this.manager.AddMapControl(mapControl);

            // The help button shows only when the active help provider has this topic; a null
            // topic goes through the same check.
            toolStripButton_Help.Available = HelpTopicProvider.ActiveHelp.HasHelpTopic(helpTopic);

            // Follows mapControl.Init because InitTools calls mapControl.Main and binds every tool
            // to this manager.
            InitTools();
            // Runs last, so extent history starts from the state after the map and tools are set
            // up.
            this.manager.ResetExtentQueue();
        }

        /// <summary>
        /// Clears the status message when the interval set by ShowMessage runs out.
        /// </summary>
        private void showMessageTimer_Tick(object sender, EventArgs e)
        {
            toolStripStatusLabelMessage.Text = string.Empty;
            // One-shot: the timer stops after clearing the label and only ShowMessage starts it
            // again.
            showMessageTimer.Stop();
        }

        /// <summary>
        /// Shows msg in the status message label for about timeMs milliseconds. A later call
        /// replaces both the text and the countdown. Example: ShowMessage("a", 3000) followed 1 s
        /// later by ShowMessage("b", 500) clears "b" 500 ms after the second call.
        /// </summary>
        public void ShowMessage(string msg, int timeMs)
        {
            // Stopping first restarts the countdown, so a new message gets its full time even if
            // an older one was still showing.
            showMessageTimer.Stop();
            toolStripStatusLabelMessage.Text = msg;
            // WinForms Timer rejects an Interval of zero or less, so timeMs of 0 or a negative
            // value is clamped to 1 ms and the message clears almost at once.
            showMessageTimer.Interval = Math.Max(1, timeMs);
            showMessageTimer.Start();
        }

        /// <summary>
        /// Creates every tool and command and binds each one to its toolbar button with the same
        /// manager. Only pan, the extent commands, undo and redo are also kept as references.
        /// </summary>
        private void InitTools()
        {
            // initiate tools
            PanTool pt = new PanTool(manager, false, toolStripButton_Pan, null);
            // Pan is also bound to the InstantPan special key, so it can be used without selecting
            // its button.
            mapControl.Main.SetOtherTool(pt, manager.SpecialKeyControls.InstantPan);
            // Only the manager and button are passed in; no reference to the tool is kept here.
            new ZoomInTool(manager, false, toolStripButton_ZoomIn, null);
            new ZoomOutTool(manager, false, toolStripButton_ZoomOut, null);
            // Back and forward over the manager's extent history, which Init resets after this
            // method returns.
            lastExtentCommand = new LastExtentCommand(manager, false, toolStripButton_lastExtent, null);
            nextExtentCommand = new NextExtentCommand(manager, false, toolStripButton_nextExtent, null);
            zoomToFullExtentCommand = new ZoomToFullExtentCommand(manager, false, toolStripButton_FullExtent, null);
            // Identify is the last tool on the main strip.
            new IdentifyTool(manager, false, toolStripButton_Identify, null);

            // save diagram 
            new ExportMapCommand(manager,
                ResLibViewerStrings.ExportDiagram, false, toolStripButton_ExportDiagram, null);

            #region Initiate Graphic Tools
            // From here on, the tools belong to the graphics strip, starting with the edit tool
            // and then one drawing tool per shape, text or image button.
            new GraphicsEditTool(manager, false, toolStripButton_EditGraphicsTool, null);
            new GraphicsPointTool(manager, false, toolStripButton_DrawPoint, null);
            new GraphicsLineTool(manager, false, toolStripButton_DrawLine, null);
            new GraphicsRectangleTool(manager, false, toolStripButton_DrawRectangle, null);
            new GraphicsPolygonTool(manager, false, toolStripButton_DrawPolygon, null);
            new GraphicsEllipseTool(manager, false, toolStripButton_DrawCircle, null);
            new GraphicsLabelTool(manager, false, toolStripButton_AddTextLabel, null);
            new GraphicsImageTool(manager, false, toolStripButton_AddImage, null);
            new ShowGraphicsSymbologyPropertiesCommand(manager, false, toolStripButton_GraphicsSymbology, null);
            // Undo and redo are kept in public fields so code outside the form can reach them
            // after Init.
            undoCommand = new UndoCommand(manager, false, toolStripButton_Undo, null);
            redoCommand = new RedoCommand(manager, false, toolStripButton_Redo, null);
            #endregion

            // Both strips are registered after every tool and command has been bound to its
            // button.
            manager.SepVisManager.AddToolStrip(myToolStrip1);
            manager.SepVisManager.AddToolStrip(myToolStrip_Graphics);
        }

        // form events
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The manager receives the event args before base raises FormClosing to other
            // subscribers.
            manager.OnClosing(e);
            // base runs after the manager, so FormClosing subscribers see any change the manager
            // made to e.
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Main is told the map is closed while the manager is still alive; the manager is
            // disposed only afterwards.
            mapControl.Main.OnMapClosed(mapControl);
            // Disposed here, after OnFormClosed has begun, so nothing later in this form may use
            // the manager.
            manager.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The map control learns of a resize before base raises ResizeBegin to subscribers.
        /// </summary>
        protected override void OnResizeBegin(System.EventArgs e)
        {
            mapControl.OnResizeBegin(e);
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            // Paired with OnResizeBegin, so the map control sees both ends of a user resize.
            mapControl.OnResizeEnd(e);
            base.OnResizeEnd(e);
        }

        /// <summary>
        /// Toggles the visibility of the table of contents (TOC) panel based on the toggle button's checked state.
        /// </summary>
        private void toolStripButton_ShowTOC_Click(object sender, EventArgs e)
        {
            // A checked button shows the layer tree, and unchecking collapses its panel.
            splitContainer1.Panel1Collapsed = !toolStripButton_ShowTOC.Checked;
        }

        /// <summary>
        /// Shows the topic stored by Init. Init hides this button when the help provider lacks that
        /// topic.
        /// </summary>
        private void toolStripButton_Help_Click(object sender, EventArgs e)
        {
            HelpTopicProvider.ActiveHelp.ShowHelpTopic(this, helpTopic);
        }

        private void toolStripButton_decWidth_Click(object sender, EventArgs e)
        {
            // Doubles the ratio before rounding, so 0.75 becomes 1.5. The zoom below refits the
            // whole diagram under the new ratio.
            mapControl.CellSizeRatio = MiscHelpers.GetNicerNumber(mapControl.CellSizeRatio * 2, 1);
            // Refits the whole diagram so the new ratio is applied to the full extent at once.
            manager.ZoomToFullExtent(mapControl);
        }

        private void toolStripButton_incWidth_Click(object sender, EventArgs e)
        {
            // Halves the ratio before rounding, so 3 becomes 1.5.
            mapControl.CellSizeRatio = MiscHelpers.GetNicerNumber(mapControl.CellSizeRatio / 2, 1);
            // Same refit as the decrease button, so the two buttons undo each other before
            // rounding.
            manager.ZoomToFullExtent(mapControl);
        }

        /// <summary>
        /// Sets the map control's cell size ratio to maintain the full extent's aspect ratio and refreshes the map view.
        /// </summary>
        private void toolStripButton_defWidth_Click(object sender, EventArgs e)
        {
            // Uses the root layer's extent, so the ratio reflects every layer in the diagram.
            var ext = manager.RootLayer.GetMapExtent();
            // Sets the ratio from the diagram's width:height divided by the control's
            // width:height. Example: an extent of 200×100 gives 2; in an 800×400 control that is 2
            // / 800 × 400 = 1, and in a 400×400 control it is 2. GetNicerNumber then rounds the
            // result.
            MapControl.CellSizeRatio = MiscHelpers.GetNicerNumber((ext.Width / ext.Height) / MapControl.MapControlWidth * MapControl.MapControlHeight, 1);
            // Refits after the ratio is set, as the other two width buttons do.
            manager.ZoomToFullExtent(mapControl);
        }

        /// <summary>
        /// Hides the toolbar buttons for adjusting the map's axis ratio (width increase, decrease, or default).
        /// </summary>
        public void DisableAxisRatioChanges()
        {
            // Hides all three ratio buttons together, so no partial set of them stays visible.
            toolStripButton_decWidth.Available = toolStripButton_incWidth.Available = toolStripButton_defWidth.Available = false;
        }

        // form designer
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. The tree sits in the fixed left panel and the map in the right.
        /// The main strip holds navigation, width, identify and export buttons, and the graphics
        /// strip holds drawing, symbology, undo/redo and help. Both strips' 24×24 ImageScalingSize
        /// is overwritten in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagramViewerForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._tree = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv();
            this._nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
            this._nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            this._nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this.mapControl = new MapControl();
            this.myToolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton_ShowTOC = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Pan = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_ZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_ZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_lastExtent = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_nextExtent = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_FullExtent = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_decWidth = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_incWidth = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_defWidth = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Identify = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_ExportDiagram = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanel1 = new System.Windows.Forms.ToolStripPanel();
            this.myToolStrip_Graphics = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton_EditGraphicsTool = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_DrawPoint = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DrawLine = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DrawRectangle = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DrawPolygon = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DrawCircle = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_AddTextLabel = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_AddImage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_GraphicsSymbology = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Undo = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Redo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Help = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelXY = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelProgress = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.myToolStrip1.SuspendLayout();
            this.toolStripPanel1.SuspendLayout();
            this.myToolStrip_Graphics.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._tree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.mapControl);
            // 
            // _tree
            // 
            this._tree.AllowDrop = true;
            this._tree.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this._tree, "_tree");
            this._tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tree.CurrentNode = null;
            this._tree.DefaultToolTipProvider = null;
            this._tree.DisplayDraggingNodes = true;
            this._tree.DragDropMarkColor = System.Drawing.Color.Black;
            this._tree.LineColor = System.Drawing.SystemColors.ControlDark;
            this._tree.Name = "_tree";
            this._tree.NodeControls.Add(this._nodeCheckBox);
            this._tree.NodeControls.Add(this._nodeStateIcon);
            this._tree.NodeControls.Add(this._nodeTextBox);
            this._tree.RowHeight = 24;
            this._tree.SelectedNode = null;
            this._tree.SelectionMode = QUARONEX.LibGo.WinForms.TreeViewAdv.TreeSelectionMode.Multi;
            this._tree.ShiftFirstNode = true;
            // 
            // _nodeCheckBox
            // 
            this._nodeCheckBox.DataPropertyName = "CheckState";
            this._nodeCheckBox.EditEnabled = true;
            this._nodeCheckBox.LeftMargin = 0;
            this._nodeCheckBox.ParentColumn = null;
            this._nodeCheckBox.ThreeState = true;
            // 
            // _nodeStateIcon
            // 
            this._nodeStateIcon.DataPropertyName = "NodeIcon";
            this._nodeStateIcon.LeftMargin = 1;
            this._nodeStateIcon.ParentColumn = null;
            this._nodeStateIcon.ScaleMode = QUARONEX.LibGo.WinForms.TreeViewAdv.ImageScaleMode.Clip;
            // 
            // _nodeTextBox
            // 
            this._nodeTextBox.DataPropertyName = "Name";
            this._nodeTextBox.EditEnabled = true;
            this._nodeTextBox.IncrementalSearchEnabled = true;
            this._nodeTextBox.LeftMargin = 3;
            this._nodeTextBox.ParentColumn = null;
            this._nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // mapControl
            // 
            this.mapControl.AllowDrop = true;
            resources.ApplyResources(this.mapControl, "mapControl");
            this.mapControl.Name = "mapControl";
            this.mapControl.ShowGrid = false;
            // 
            // myToolStrip1
            // 
            resources.ApplyResources(this.myToolStrip1, "myToolStrip1");
            this.myToolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.myToolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_ShowTOC,
            this.toolStripSeparator1,
            this.toolStripButton_Pan,
            this.toolStripButton_ZoomIn,
            this.toolStripButton_ZoomOut,
            this.toolStripButton_lastExtent,
            this.toolStripButton_nextExtent,
            this.toolStripButton_FullExtent,
            this.toolStripSeparator5,
            this.toolStripButton_decWidth,
            this.toolStripButton_incWidth,
            this.toolStripButton_defWidth,
            this.toolStripSeparator4,
            this.toolStripButton_Identify,
            this.toolStripSeparator2,
            this.toolStripButton_ExportDiagram});
            this.myToolStrip1.Name = "myToolStrip1";
            // 
            // toolStripButton_ShowTOC
            // 
            this.toolStripButton_ShowTOC.Checked = true;
            this.toolStripButton_ShowTOC.CheckOnClick = true;
            this.toolStripButton_ShowTOC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton_ShowTOC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ShowTOC.Image = ResLibViewerImages.toggle_TOC;
            resources.ApplyResources(this.toolStripButton_ShowTOC, "toolStripButton_ShowTOC");
            this.toolStripButton_ShowTOC.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_ShowTOC.Name = "toolStripButton_ShowTOC";
            this.toolStripButton_ShowTOC.Click += new System.EventHandler(this.toolStripButton_ShowTOC_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton_Pan
            // 
            this.toolStripButton_Pan.CheckOnClick = true;
            this.toolStripButton_Pan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Pan.Image = ResLibViewerImages.Pan;
            resources.ApplyResources(this.toolStripButton_Pan, "toolStripButton_Pan");
            this.toolStripButton_Pan.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_Pan.Name = "toolStripButton_Pan";
            // 
            // toolStripButton_ZoomIn
            // 
            this.toolStripButton_ZoomIn.CheckOnClick = true;
            this.toolStripButton_ZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ZoomIn.Image = ResLibViewerImages.ZoomIn;
            resources.ApplyResources(this.toolStripButton_ZoomIn, "toolStripButton_ZoomIn");
            this.toolStripButton_ZoomIn.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_ZoomIn.Name = "toolStripButton_ZoomIn";
            // 
            // toolStripButton_ZoomOut
            // 
            this.toolStripButton_ZoomOut.CheckOnClick = true;
            this.toolStripButton_ZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ZoomOut.Image = ResLibViewerImages.ZoomOut;
            resources.ApplyResources(this.toolStripButton_ZoomOut, "toolStripButton_ZoomOut");
            this.toolStripButton_ZoomOut.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_ZoomOut.Name = "toolStripButton_ZoomOut";
            // 
            // toolStripButton_lastExtent
            // 
            this.toolStripButton_lastExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_lastExtent.Image = ResLibViewerImages.ZoomBack;
            resources.ApplyResources(this.toolStripButton_lastExtent, "toolStripButton_lastExtent");
            this.toolStripButton_lastExtent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_lastExtent.Name = "toolStripButton_lastExtent";
            // 
            // toolStripButton_nextExtent
            // 
            this.toolStripButton_nextExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_nextExtent.Image = ResLibViewerImages.ZoomForward;
            resources.ApplyResources(this.toolStripButton_nextExtent, "toolStripButton_nextExtent");
            this.toolStripButton_nextExtent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_nextExtent.Name = "toolStripButton_nextExtent";
            // 
            // toolStripButton_FullExtent
            // 
            this.toolStripButton_FullExtent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_FullExtent.Image = ResLibViewerImages.FullExtent;
            resources.ApplyResources(this.toolStripButton_FullExtent, "toolStripButton_FullExtent");
            this.toolStripButton_FullExtent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_FullExtent.Name = "toolStripButton_FullExtent";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // toolStripButton_decWidth
            // 
            this.toolStripButton_decWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_decWidth.Image = ResLibViewerImages.DecreaseWidth;
            resources.ApplyResources(this.toolStripButton_decWidth, "toolStripButton_decWidth");
            this.toolStripButton_decWidth.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_decWidth.Name = "toolStripButton_decWidth";
            this.toolStripButton_decWidth.Click += new System.EventHandler(this.toolStripButton_decWidth_Click);
            // 
            // toolStripButton_incWidth
            // 
            this.toolStripButton_incWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_incWidth.Image = ResLibViewerImages.IncreaseWidth;
            resources.ApplyResources(this.toolStripButton_incWidth, "toolStripButton_incWidth");
            this.toolStripButton_incWidth.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_incWidth.Name = "toolStripButton_incWidth";
            this.toolStripButton_incWidth.Click += new System.EventHandler(this.toolStripButton_incWidth_Click);
            // 
            // toolStripButton_defWidth
            // 
            this.toolStripButton_defWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_defWidth.Image = ResLibViewerImages.DefineWidth;
            resources.ApplyResources(this.toolStripButton_defWidth, "toolStripButton_defWidth");
            this.toolStripButton_defWidth.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_defWidth.Name = "toolStripButton_defWidth";
            this.toolStripButton_defWidth.Click += new System.EventHandler(this.toolStripButton_defWidth_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButton_Identify
            // 
            this.toolStripButton_Identify.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Identify.Image = ResLibViewerImages.Info;
            resources.ApplyResources(this.toolStripButton_Identify, "toolStripButton_Identify");
            this.toolStripButton_Identify.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_Identify.Name = "toolStripButton_Identify";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton_ExportDiagram
            // 
            this.toolStripButton_ExportDiagram.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ExportDiagram.Image = ResLibViewerImages.snapshot;
            resources.ApplyResources(this.toolStripButton_ExportDiagram, "toolStripButton_ExportDiagram");
            this.toolStripButton_ExportDiagram.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_ExportDiagram.Name = "toolStripButton_ExportDiagram";
            // 
            // toolStripPanel1
            // 
            this.toolStripPanel1.Controls.Add(this.myToolStrip1);
            this.toolStripPanel1.Controls.Add(this.myToolStrip_Graphics);
            resources.ApplyResources(this.toolStripPanel1, "toolStripPanel1");
            this.toolStripPanel1.Name = "toolStripPanel1";
            this.toolStripPanel1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.toolStripPanel1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripPanel1.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // myToolStrip_Graphics
            // 
            resources.ApplyResources(this.myToolStrip_Graphics, "myToolStrip_Graphics");
            this.myToolStrip_Graphics.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.myToolStrip_Graphics.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_EditGraphicsTool,
            this.toolStripSeparator7,
            this.toolStripButton_DrawPoint,
            this.toolStripButton_DrawLine,
            this.toolStripButton_DrawRectangle,
            this.toolStripButton_DrawPolygon,
            this.toolStripButton_DrawCircle,
            this.toolStripButton_AddTextLabel,
            this.toolStripButton_AddImage,
            this.toolStripSeparator8,
            this.toolStripButton_GraphicsSymbology,
            this.toolStripSeparator3,
            this.toolStripButton_Undo,
            this.toolStripButton_Redo,
            this.toolStripSeparator9,
            this.toolStripButton_Help});
            this.myToolStrip_Graphics.Name = "myToolStrip_Graphics";
            // 
            // toolStripButton_EditGraphicsTool
            // 
            this.toolStripButton_EditGraphicsTool.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_EditGraphicsTool.Image = ResLibViewerImages.GraphicsEditTool;
            resources.ApplyResources(this.toolStripButton_EditGraphicsTool, "toolStripButton_EditGraphicsTool");
            this.toolStripButton_EditGraphicsTool.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_EditGraphicsTool.Name = "toolStripButton_EditGraphicsTool";
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // toolStripButton_DrawPoint
            // 
            this.toolStripButton_DrawPoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_DrawPoint.Image = ResLibViewerImages.GraphicsPointTool;
            resources.ApplyResources(this.toolStripButton_DrawPoint, "toolStripButton_DrawPoint");
            this.toolStripButton_DrawPoint.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_DrawPoint.Name = "toolStripButton_DrawPoint";
            // 
            // toolStripButton_DrawLine
            // 
            this.toolStripButton_DrawLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_DrawLine.Image = ResLibViewerImages.GraphicsLineTool;
            resources.ApplyResources(this.toolStripButton_DrawLine, "toolStripButton_DrawLine");
            this.toolStripButton_DrawLine.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_DrawLine.Name = "toolStripButton_DrawLine";
            // 
            // toolStripButton_DrawRectangle
            // 
            this.toolStripButton_DrawRectangle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_DrawRectangle.Image = ResLibViewerImages.GraphicsRectangleTool;
            resources.ApplyResources(this.toolStripButton_DrawRectangle, "toolStripButton_DrawRectangle");
            this.toolStripButton_DrawRectangle.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_DrawRectangle.Name = "toolStripButton_DrawRectangle";
            // 
            // toolStripButton_DrawPolygon
            // 
            this.toolStripButton_DrawPolygon.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_DrawPolygon.Image = ResLibViewerImages.GraphicsPolygonTool;
            resources.ApplyResources(this.toolStripButton_DrawPolygon, "toolStripButton_DrawPolygon");
            this.toolStripButton_DrawPolygon.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_DrawPolygon.Name = "toolStripButton_DrawPolygon";
            // 
            // toolStripButton_DrawCircle
            // 
            this.toolStripButton_DrawCircle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_DrawCircle.Image = ResLibViewerImages.CircleTool;
            resources.ApplyResources(this.toolStripButton_DrawCircle, "toolStripButton_DrawCircle");
            this.toolStripButton_DrawCircle.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_DrawCircle.Name = "toolStripButton_DrawCircle";
            // 
            // toolStripButton_AddTextLabel
            // 
            this.toolStripButton_AddTextLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_AddTextLabel.Image = ResLibViewerImages.TextAdd;
            resources.ApplyResources(this.toolStripButton_AddTextLabel, "toolStripButton_AddTextLabel");
            this.toolStripButton_AddTextLabel.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_AddTextLabel.Name = "toolStripButton_AddTextLabel";
            // 
            // toolStripButton_AddImage
            // 
            this.toolStripButton_AddImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_AddImage.Image = ResLibViewerImages.ImageAdd;
            resources.ApplyResources(this.toolStripButton_AddImage, "toolStripButton_AddImage");
            this.toolStripButton_AddImage.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_AddImage.Name = "toolStripButton_AddImage";
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // toolStripButton_GraphicsSymbology
            // 
            this.toolStripButton_GraphicsSymbology.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_GraphicsSymbology.Image = ResLibViewerImages.Symbology;
            resources.ApplyResources(this.toolStripButton_GraphicsSymbology, "toolStripButton_GraphicsSymbology");
            this.toolStripButton_GraphicsSymbology.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_GraphicsSymbology.Name = "toolStripButton_GraphicsSymbology";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButton_Undo
            // 
            this.toolStripButton_Undo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Undo.Image = ResLibViewerImages.Edit_undo;
            resources.ApplyResources(this.toolStripButton_Undo, "toolStripButton_Undo");
            this.toolStripButton_Undo.Name = "toolStripButton_Undo";
            // 
            // toolStripButton_Redo
            // 
            this.toolStripButton_Redo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Redo.Image = ResLibViewerImages.Edit_redo;
            resources.ApplyResources(this.toolStripButton_Redo, "toolStripButton_Redo");
            this.toolStripButton_Redo.Name = "toolStripButton_Redo";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // toolStripButton_Help
            // 
            this.toolStripButton_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Help.Image = ResLibViewerImages.help_unselected;
            resources.ApplyResources(this.toolStripButton_Help, "toolStripButton_Help");
            this.toolStripButton_Help.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_Help.Name = "toolStripButton_Help";
            this.toolStripButton_Help.Click += new System.EventHandler(this.toolStripButton_Help_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelXY,
            this.toolStripStatusLabelMessage,
            this.toolStripStatusLabelProgress});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // toolStripStatusLabelXY
            // 
            resources.ApplyResources(this.toolStripStatusLabelXY, "toolStripStatusLabelXY");
            this.toolStripStatusLabelXY.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelXY.Name = "toolStripStatusLabelXY";
            this.toolStripStatusLabelXY.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            // 
            // toolStripStatusLabelMessage
            // 
            resources.ApplyResources(this.toolStripStatusLabelMessage, "toolStripStatusLabelMessage");
            this.toolStripStatusLabelMessage.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
            this.toolStripStatusLabelMessage.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripStatusLabelMessage.Spring = true;
            // 
            // toolStripStatusLabelProgress
            // 
            resources.ApplyResources(this.toolStripStatusLabelProgress, "toolStripStatusLabelProgress");
            this.toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
            // 
            // DiagramViewerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStripPanel1);
            this.Name = "DiagramViewerForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.myToolStrip1.ResumeLayout(false);
            this.myToolStrip1.PerformLayout();
            this.toolStripPanel1.ResumeLayout(false);
            this.toolStripPanel1.PerformLayout();
            this.myToolStrip_Graphics.ResumeLayout(false);
            this.myToolStrip_Graphics.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        /// <summary>
        /// Docked by resources in splitContainer1's right panel, which takes any change in window
        /// width because Panel1 is the fixed panel.
        /// </summary>
        private MapControl mapControl;
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton_Pan;
        private System.Windows.Forms.ToolStripButton toolStripButton_ZoomIn;
        private System.Windows.Forms.ToolStripButton toolStripButton_ZoomOut;
        private System.Windows.Forms.ToolStripButton toolStripButton_lastExtent;
        private System.Windows.Forms.ToolStripButton toolStripButton_nextExtent;
        private System.Windows.Forms.ToolStripButton toolStripButton_FullExtent;
        private System.Windows.Forms.ToolStripButton toolStripButton_ShowTOC;
        private System.Windows.Forms.ToolStripPanel toolStripPanel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Multi-select layer tree whose rows bind to CheckState, NodeIcon and Name through its
        /// three node controls.
        /// </summary>
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv _tree;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox _nodeCheckBox;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon _nodeStateIcon;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButton_ExportDiagram;
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip_Graphics;
        private System.Windows.Forms.ToolStripButton toolStripButton_EditGraphicsTool;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton toolStripButton_DrawPoint;
        private System.Windows.Forms.ToolStripButton toolStripButton_DrawLine;
        private System.Windows.Forms.ToolStripButton toolStripButton_DrawRectangle;
        private System.Windows.Forms.ToolStripButton toolStripButton_DrawPolygon;
        private System.Windows.Forms.ToolStripButton toolStripButton_DrawCircle;
        private System.Windows.Forms.ToolStripButton toolStripButton_AddTextLabel;
        private System.Windows.Forms.ToolStripButton toolStripButton_AddImage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton toolStripButton_GraphicsSymbology;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton_Undo;
        private System.Windows.Forms.ToolStripButton toolStripButton_Redo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripButton toolStripButton_Help;
        private System.Windows.Forms.ToolStripButton toolStripButton_Identify;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.StatusStrip statusStrip1;
        /// <summary>
        /// Both labels are internal so other code in the assembly can write to them. The message
        /// label springs to fill the free width of the status strip.
        /// </summary>
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelXY;
        internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelMessage;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelProgress;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        /// <summary>
        /// These three buttons change CellSizeRatio, and DisableAxisRatioChanges hides them
        /// together.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButton_decWidth;
        private System.Windows.Forms.ToolStripButton toolStripButton_incWidth;
        private System.Windows.Forms.ToolStripButton toolStripButton_defWidth;
    }
}
