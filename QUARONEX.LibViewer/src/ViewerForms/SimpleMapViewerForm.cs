/*
 * Hosts a map view beside a layer tree in a split container, with a toolbar of navigation tools
 * and a status bar for messages. The constructor builds the controls, and Init must then be called
 * with a MapViewerManager. Init binds the map control and tree to the manager, registers the map,
 * attaches the pan, zoom and extent tools to their buttons, and resets the extent queue.
 * ShowMessage puts text in the status bar, and a timer clears it later. Closing the form calls
 * OnMapClosed on the map control's Main object and disposes the manager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.ViewerForms
{
	/// <summary>
	/// A simple form hosting a map control with a layer tree and navigation tools.
	/// </summary>
    public class SimpleMapViewerForm : Form
    {
        public MapControl MapControl { get { return mapControl; } }
		
		/// <summary>
		/// Assigned in Init. InitTools and OnFormClosed use it, and OnFormClosed disposes it.
		/// </summary>
		MapViewerManager manager;

        /// <summary>
        /// These are internal, so other code in the assembly can see them. The pan and zoom tools
        /// below are created without keeping a reference.
        /// </summary>
        internal LastExtentCommand lastExtentCommand;
        internal NextExtentCommand nextExtentCommand;
        internal ZoomToFullExtentCommand zoomToFullExtentCommand;

        /// <summary>
        /// A single timer is restarted for each message, so a new message replaces the countdown of
        /// the previous one.
        /// </summary>
        readonly Timer showMessageTimer;
        string helpTopic = null;

        private IContainer components = null;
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
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripButton toolStripButton_Help;
        private StatusStrip statusStrip1;
        internal ToolStripStatusLabel toolStripStatusLabelXY;
        internal ToolStripStatusLabel toolStripStatusLabelMessage;
        private ToolStripStatusLabel toolStripStatusLabelProgress;

        public SimpleMapViewerForm()
                : base()
        {
            this.InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            // Replaces the 24x24 size set in InitializeComponent with Symbology.DefaultIconSize,
            // after the DPI fix has run.
            this.myToolStrip1.ImageScalingSize = new System.Drawing.Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);

            this.showMessageTimer = new Timer();
            this.showMessageTimer.Tick += new EventHandler(this.showMessageTimer_Tick);
        }

		/// <summary>
		/// Initial setup to be called after the MapViewerManager is created.
		/// </summary>
        public void Init(MapViewerManager manager, string helpTopic = null, bool disableToc = false)
        {
            this.manager = manager;
            this.helpTopic = helpTopic;
            GuiHelpers.CheckFormIconAndTabOrder(this);
			
			mapControl.Init(this.manager, _tree, _nodeCheckBox, _nodeStateIcon, _nodeTextBox, 
			                "MapViewer", 0);
			this.manager.AddMapControl(mapControl);

            // Collapses the tree panel and hides both its toggle button and the separator after
            // it, so the tree cannot be reopened from the toolbar.
            if (disableToc)
            {
                this.splitContainer1.Panel1Collapsed = true;
                this.toolStripButton_ShowTOC.Visible = false;
                this.toolStripSeparator1.Visible = false;
			}

            // Tools are created only after the map control is registered with the manager, and the
            // extent queue is reset after that.
            this.InitTools();
            this.manager.ResetExtentQueue();

            // The Help button shows only when the active provider has the topic. A null helpTopic
            // is passed through unchanged.
            this.toolStripButton_Help.Available = HelpTopicProvider.ActiveHelp.HasHelpTopic(helpTopic);
        }

        public void AddToolStripItem(ToolStripItem item)
        {
            // Count - 2 puts the item just before toolStripSeparator9 and the help button. With
            // the 10 designer items it lands at index 8, and later inserts also go before those
            // two items. This depends on the separator and help button staying last.
            this.myToolStrip1.Items.Insert(this.myToolStrip1.Items.Count - 2, item);  // Inserted before the trailing separator and help button
        }

        #region Message and Tooltip Functions
        /// <summary>
        /// Stopping here makes each ShowMessage clear its text exactly once.
        /// </summary>
        void showMessageTimer_Tick(object sender, EventArgs e)
        {
            this.toolStripStatusLabelMessage.Text = string.Empty;
            this.showMessageTimer.Stop();
        }

        public void ShowMessage(string msg, int timeMs)
        {
            // Stopping first makes the countdown restart at full length. Math.Max keeps the
            // interval at least 1, since Timer rejects smaller values, so a timeMs of 0 becomes 1
            // ms.
            this.showMessageTimer.Stop();
            this.toolStripStatusLabelMessage.Text = msg;
            this.showMessageTimer.Interval = Math.Max(1, timeMs);
            this.showMessageTimer.Start();
        }
        #endregion

        private void InitTools()
        {
            // The pan tool is also given to SetOtherTool together with the InstantPan key control.
            manager.SetOtherTool(new PanTool(manager, false, this.toolStripButton_Pan, null),
                                        manager.SpecialKeyControls.InstantPan);
            new ZoomInTool(manager, false, this.toolStripButton_ZoomIn, null);
            new ZoomOutTool(manager, false, this.toolStripButton_ZoomOut, null);

            this.lastExtentCommand = new LastExtentCommand(manager, false, this.toolStripButton_lastExtent, null);
            this.nextExtentCommand = new NextExtentCommand(manager, false, this.toolStripButton_nextExtent, null);
            this.zoomToFullExtentCommand = new ZoomToFullExtentCommand(manager, false, this.toolStripButton_FullExtent, null);

            manager.SepVisManager.AddToolStrip(this.myToolStrip1);
        }

        #region Event Handling

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The map control's owner is told about the close before the manager is disposed, and
            // base then raises FormClosed.
            mapControl.Main.OnMapClosed(mapControl);
            manager.Dispose();
            base.OnFormClosed(e);
        }
        protected override void OnResizeBegin(EventArgs e)
        {
            // The map control hears about the resize before the form's own ResizeBegin event
            // fires.
            mapControl.OnResizeBegin(e);
            base.OnResizeBegin(e);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            mapControl.OnResizeEnd(e);
            base.OnResizeEnd(e);
        }
        #endregion

        private void toolStripButton_ShowTOC_Click(object sender, EventArgs e)
        {
            // With CheckOnClick, Checked is already flipped when Click fires. Unchecked collapses
            // the tree panel and checked shows it.
            splitContainer1.Panel1Collapsed = !this.toolStripButton_ShowTOC.Checked;
        }

        private void toolStripButton_Help_Click(object sender, EventArgs e)
        {
            HelpTopicProvider.ActiveHelp.ShowHelpTopic(this, helpTopic);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The tree sits in Panel1, which keeps its width when the form resizes, and the map fills
        /// Panel2. The tree's node controls read each node's CheckState, NodeIcon and Name.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SimpleMapViewerForm));
            this.splitContainer1 = new SplitContainer();
            this._tree = new TreeViewAdv();
            this._nodeCheckBox = new NodeCheckBox();
            this._nodeStateIcon = new NodeStateIcon();
            this._nodeTextBox = new NodeTextBox();
            this.mapControl = new MapControl();
            this.myToolStrip1 = new ToolStripEx();
            this.toolStripButton_ShowTOC = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripButton_Pan = new ToolStripButton();
            this.toolStripButton_ZoomIn = new ToolStripButton();
            this.toolStripButton_ZoomOut = new ToolStripButton();
            this.toolStripButton_lastExtent = new ToolStripButton();
            this.toolStripButton_nextExtent = new ToolStripButton();
            this.toolStripButton_FullExtent = new ToolStripButton();
            this.toolStripSeparator9 = new ToolStripSeparator();
            this.toolStripButton_Help = new ToolStripButton();
            this.toolStripPanel1 = new ToolStripPanel();
            this.statusStrip1 = new StatusStrip();
            this.toolStripStatusLabelXY = new ToolStripStatusLabel();
            this.toolStripStatusLabelMessage = new ToolStripStatusLabel();
            this.toolStripStatusLabelProgress = new ToolStripStatusLabel();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.myToolStrip1.SuspendLayout();
            this.toolStripPanel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this._tree);
            this.splitContainer1.Panel2.Controls.Add(this.mapControl);
            // 
            // _tree
            // 
            this._tree.AllowDrop = true;
            this._tree.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this._tree, "_tree");
            this._tree.BorderStyle = BorderStyle.None;
            this._tree.CurrentNode = null;
            this._tree.Cursor = Cursors.Default;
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
            this._tree.SelectionMode = TreeSelectionMode.Multi;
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
            this._nodeStateIcon.ScaleMode = ImageScaleMode.Clip;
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
            this.myToolStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripButton_ShowTOC,
            this.toolStripSeparator1,
            this.toolStripButton_Pan,
            this.toolStripButton_ZoomIn,
            this.toolStripButton_ZoomOut,
            this.toolStripButton_lastExtent,
            this.toolStripButton_nextExtent,
            this.toolStripButton_FullExtent,
            this.toolStripSeparator9,
            this.toolStripButton_Help});
            this.myToolStrip1.Name = "myToolStrip1";
            // 
            // toolStripButton_ShowTOC
            // 
            this.toolStripButton_ShowTOC.Checked = true;
            this.toolStripButton_ShowTOC.CheckOnClick = true;
            this.toolStripButton_ShowTOC.CheckState = CheckState.Checked;
            this.toolStripButton_ShowTOC.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ShowTOC.Image = ResLibViewerImages.toggle_TOC;
            resources.ApplyResources(this.toolStripButton_ShowTOC, "toolStripButton_ShowTOC");
            this.toolStripButton_ShowTOC.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_ShowTOC.Name = "toolStripButton_ShowTOC";
            this.toolStripButton_ShowTOC.Click += new EventHandler(this.toolStripButton_ShowTOC_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton_Pan
            // 
            this.toolStripButton_Pan.CheckOnClick = true;
            this.toolStripButton_Pan.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Pan.Image = ResLibViewerImages.Pan;
            resources.ApplyResources(this.toolStripButton_Pan, "toolStripButton_Pan");
            this.toolStripButton_Pan.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_Pan.Name = "toolStripButton_Pan";
            // 
            // toolStripButton_ZoomIn
            // 
            this.toolStripButton_ZoomIn.CheckOnClick = true;
            this.toolStripButton_ZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ZoomIn.Image = ResLibViewerImages.ZoomIn;
            resources.ApplyResources(this.toolStripButton_ZoomIn, "toolStripButton_ZoomIn");
            this.toolStripButton_ZoomIn.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_ZoomIn.Name = "toolStripButton_ZoomIn";
            // 
            // toolStripButton_ZoomOut
            // 
            this.toolStripButton_ZoomOut.CheckOnClick = true;
            this.toolStripButton_ZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_ZoomOut.Image = ResLibViewerImages.ZoomOut;
            resources.ApplyResources(this.toolStripButton_ZoomOut, "toolStripButton_ZoomOut");
            this.toolStripButton_ZoomOut.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_ZoomOut.Name = "toolStripButton_ZoomOut";
            // 
            // toolStripButton_lastExtent
            // 
            this.toolStripButton_lastExtent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_lastExtent.Image = ResLibViewerImages.ZoomBack;
            resources.ApplyResources(this.toolStripButton_lastExtent, "toolStripButton_lastExtent");
            this.toolStripButton_lastExtent.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_lastExtent.Name = "toolStripButton_lastExtent";
            // 
            // toolStripButton_nextExtent
            // 
            this.toolStripButton_nextExtent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_nextExtent.Image = ResLibViewerImages.ZoomForward;
            resources.ApplyResources(this.toolStripButton_nextExtent, "toolStripButton_nextExtent");
            this.toolStripButton_nextExtent.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_nextExtent.Name = "toolStripButton_nextExtent";
            // 
            // toolStripButton_FullExtent
            // 
            this.toolStripButton_FullExtent.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_FullExtent.Image = ResLibViewerImages.FullExtent;
            resources.ApplyResources(this.toolStripButton_FullExtent, "toolStripButton_FullExtent");
            this.toolStripButton_FullExtent.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_FullExtent.Name = "toolStripButton_FullExtent";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // toolStripButton_Help
            // 
            this.toolStripButton_Help.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Help.Image = ResLibViewerImages.help_unselected;
            resources.ApplyResources(this.toolStripButton_Help, "toolStripButton_Help");
            this.toolStripButton_Help.Margin = new Padding(1, 1, 1, 2);
            this.toolStripButton_Help.Name = "toolStripButton_Help";
            this.toolStripButton_Help.Click += new EventHandler(this.toolStripButton_Help_Click);
            // 
            // toolStripPanel1
            // 
            this.toolStripPanel1.Controls.Add(this.myToolStrip1);
            resources.ApplyResources(this.toolStripPanel1, "toolStripPanel1");
            this.toolStripPanel1.Name = "toolStripPanel1";
            this.toolStripPanel1.Orientation = Orientation.Horizontal;
            this.toolStripPanel1.RenderMode = ToolStripRenderMode.System;
            this.toolStripPanel1.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] {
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
            this.toolStripStatusLabelXY.BorderSides = ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelXY.Name = "toolStripStatusLabelXY";
            this.toolStripStatusLabelXY.Overflow = ToolStripItemOverflow.Never;
            // 
            // toolStripStatusLabelMessage
            // 
            resources.ApplyResources(this.toolStripStatusLabelMessage, "toolStripStatusLabelMessage");
            this.toolStripStatusLabelMessage.BorderSides = ToolStripStatusLabelBorderSides.Right;
            this.toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
            this.toolStripStatusLabelMessage.Overflow = ToolStripItemOverflow.Never;
            this.toolStripStatusLabelMessage.Spring = true;
            // 
            // toolStripStatusLabelProgress
            // 
            resources.ApplyResources(this.toolStripStatusLabelProgress, "toolStripStatusLabelProgress");
            this.toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
            // 
            // SimpleMapViewerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStripPanel1);
            this.Name = "SimpleMapViewerForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.myToolStrip1.ResumeLayout(false);
            this.myToolStrip1.PerformLayout();
            this.toolStripPanel1.ResumeLayout(false);
            this.toolStripPanel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
