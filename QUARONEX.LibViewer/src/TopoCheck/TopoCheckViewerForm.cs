/*
 * A Windows Forms dialog that shows a map beside a three-state layer tree and, on confirmation,
 * records which layers the user fully checked. The constructor builds the controls and a
 * status-message timer. Init must then be called with a manager: it binds the map and tree to that
 * manager, creates the pan, zoom, extent and layer-select tools on their toolbar buttons, and
 * resets the extent queue. The OK handler rebuilds the manager's checked polygon layers and its
 * checked and unchecked name lists from the tree before closing with OK. Closing reports the map
 * closed and then disposes the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.Drawing.Vector;

using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;

namespace QUARONEX.LibViewer.TopoCheck;

public class TopoCheckViewerForm : Form
{
  /// <summary>
  /// Null until Init assigns it. The OK and close handlers use it without a null check.
  /// </summary>
  private TopoCheckViewerManager manager;
  /// <summary>
  /// These three commands are internal, so other code in the same assembly can reach them after
  /// InitTools creates them.
  /// </summary>
  internal LastExtentCommand lastExtentCommand;
  internal NextExtentCommand nextExtentCommand;
  internal ZoomToFullExtentCommand zoomToFullExtentCommand;
  /// <summary>
  /// A one-shot timer shared by ShowMessage and its Tick handler, which clears the message label.
  /// </summary>
  private readonly Timer showMessageTimer;

  private IContainer components;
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
  private Button button_OK;
  private ToolStripSeparator toolStripSeparator2;
  private ToolStripButton toolStripButton_Help;
  private ToolStripSeparator toolStripSeparator3;
  private ToolStripButton toolStripButton_LayerSelect;
  private StatusStrip statusStrip1;
  internal ToolStripStatusLabel toolStripStatusLabelXY;
  internal ToolStripStatusLabel toolStripStatusLabelMessage;
  private ToolStripStatusLabel toolStripStatusLabelProgress;

  public MapControl MapControl { get => mapControl; }

  public TopoCheckViewerForm()
  {
    InitializeComponent();

    this.FixDpiScalingIssues();
    // Replaces the designer's fixed 24x24 icon size after the DPI adjustment.
    myToolStrip1.ImageScalingSize = new Size(Symbology.DefaultIconSize, Symbology.DefaultIconSize);

    showMessageTimer = new Timer();
    showMessageTimer.Tick += showMessageTimer_Tick;
  }

  /// <summary>
  /// Must run before the form closes, since OnFormClosed uses manager and the map control set up
  /// here.
  /// </summary>
  public void Init(TopoCheckViewerManager manager)
  {
    this.manager = manager;

    this.CheckFormIconAndTabOrder(TabOrderManager.TabScheme.AcrossFirst);

    // The tree and its three node controls go to the map control, which reads layer check states
    // from that tree when OK is pressed.
    mapControl.Init(this.manager, _tree, _nodeCheckBox, _nodeStateIcon, _nodeTextBox, "MapViewer", 0);
    this.manager.AddMapControl(mapControl);

    InitTools();

    this.manager.ResetExtentQueue();

    // The Help button shows only when a help topic exists for this form's type.
    toolStripButton_Help.Available = HelpTopicProvider.ActiveHelp.HasHelpTopic(GetType());
  }

  protected override void OnShown(EventArgs e)
  {
    base.OnShown(e);
    // Gives the OK button keyboard focus once the dialog appears, so Enter or Space confirms it at
    // once.
    button_OK.Focus();
  }

  private void showMessageTimer_Tick(object sender, EventArgs e)
  {
    toolStripStatusLabelMessage.Text = string.Empty;
    // Stopping after the first tick makes each message clear only once.
    showMessageTimer.Stop();
  }

  /// <summary>
  /// For example, ShowMessage("Done", 3000) shows "Done" and clears it about 3 s later. Calling it
  /// again at 2 s restarts the wait, so the second message also stays about 3 s.
  /// </summary>
  public void ShowMessage(string msg, int timeMs)
  {
    // Stopping first restarts the countdown, so a timer still pending from an earlier message
    // cannot clear this one early.
    showMessageTimer.Stop();
    toolStripStatusLabelMessage.Text = msg;
    // Windows Forms rejects an Interval of zero or less, so a zero or negative time is raised to 1
    // ms and the message clears almost at once.
    showMessageTimer.Interval = Math.Max(1, timeMs);
    showMessageTimer.Start();
  }

  private void InitTools()
  {
    // The pan tool is also registered with the manager together with the InstantPan special key
    // control.
    manager.SetOtherTool(new PanTool(manager, false, toolStripButton_Pan, null), manager.SpecialKeyControls.InstantPan);
    new ZoomInTool(manager, false, toolStripButton_ZoomIn, null);
    new ZoomOutTool(manager, false, toolStripButton_ZoomOut, null);
    lastExtentCommand = new LastExtentCommand(manager, false, toolStripButton_lastExtent, null);
    nextExtentCommand = new NextExtentCommand(manager, false, toolStripButton_nextExtent, null);
    zoomToFullExtentCommand = new ZoomToFullExtentCommand(manager, false, toolStripButton_FullExtent, null);
    LayerSelectTool tool = new LayerSelectTool(manager, false, toolStripButton_LayerSelect, null);
    // Layer selection is the active tool when the dialog opens.
    tool.Activate();

    manager.SepVisManager.AddToolStrip(myToolStrip1);
  }

  protected override void OnFormClosed(FormClosedEventArgs e)
  {
    // The map is reported closed before the manager is disposed.
    mapControl.Main.OnMapClosed(mapControl);
    manager.Dispose();
    base.OnFormClosed(e);
  }

  protected override void OnResizeBegin(EventArgs e)
  {
    // Resize start and end go to the map control before the base form handles them.
    mapControl.OnResizeBegin(e);
    base.OnResizeBegin(e);
  }

  protected override void OnResizeEnd(EventArgs e)
  {
    mapControl.OnResizeEnd(e);
    base.OnResizeEnd(e);
  }

  private void toolStripButton_ShowTOC_Click(object sender, EventArgs e)
  {
    // The tree panel collapses when the button is unchecked; the button starts checked, so the
    // tree starts visible.
    splitContainer1.Panel1Collapsed = !toolStripButton_ShowTOC.Checked;
  }

  /// <summary>
  /// For example, data layer A fully checked and layer B partly checked give CheckedLayers = [A]
  /// and UnCheckedLayers = [B].
  /// </summary>
  private void button_OK_Click(object sender, EventArgs e)
  {
    // polylayer instances are reinitialised to allow checked layers update
    manager.CheckedPolyLayers.Clear();
    // Only fully checked polygon layers count; a partly checked node in the three-state tree is
    // left out.
    foreach (Layer.GraphicsElementLayer ly in manager.GraphicsElementLayers)
    {
      if (ly is PolygonLayer pl && mapControl.LayerNodeStates.IsFullyChecked(ly))
        manager.CheckedPolyLayers.Add(pl);
    }

    manager.CheckedLayers.Clear();
    manager.UnCheckedLayers.Clear();
    // Every data layer lands in exactly one of the two name lists. Both lists are cleared first so
    // repeated confirmations do not add duplicates.
    foreach (var ly in manager.DataLayers)
    {
      if (mapControl.LayerNodeStates.IsFullyChecked(ly))
        manager.CheckedLayers.Add(ly.Name);
      else
        manager.UnCheckedLayers.Add(ly.Name);
    }

    // Setting DialogResult before Close makes ShowDialog return OK to the caller.
    DialogResult = DialogResult.OK;
    Close();
  }

  private void toolStripButton_Help_Click(object sender, EventArgs e)
  {
    HelpTopicProvider.ActiveHelp.ShowHelpTopic(this, GetType());
  }

  /// <summary>
  /// Only the designer components are released here. The manager is disposed earlier, in
  /// OnFormClosed.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Designer-generated layout. FixedPanel.Panel1 keeps the tree's width fixed while the map panel
  /// takes up any resize. The check box column is bound to CheckState with ThreeState on, which
  /// allows the partly checked nodes that the OK handler leaves out.
  /// </summary>
  private void InitializeComponent()
  {
    ComponentResourceManager resources = new ComponentResourceManager(typeof(TopoCheckViewerForm));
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
    toolStripSeparator3 = new ToolStripSeparator();
    toolStripButton_LayerSelect = new ToolStripButton();
    toolStripSeparator2 = new ToolStripSeparator();
    toolStripButton_Help = new ToolStripButton();
    button_OK = new Button();
    statusStrip1 = new StatusStrip();
    toolStripStatusLabelXY = new ToolStripStatusLabel();
    toolStripStatusLabelMessage = new ToolStripStatusLabel();
    toolStripStatusLabelProgress = new ToolStripStatusLabel();
    ((ISupportInitialize)splitContainer1).BeginInit();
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
    _tree.BackColor = SystemColors.Window;
    resources.ApplyResources(_tree, "_tree");
    _tree.BorderStyle = BorderStyle.None;
    _tree.CurrentNode = null;
    _tree.Cursor = Cursors.Default;
    _tree.DefaultToolTipProvider = null;
    _tree.DisplayDraggingNodes = true;
    _tree.DragDropMarkColor = Color.Black;
    _tree.LineColor = SystemColors.ControlDark;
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
    _nodeTextBox.Trimming = StringTrimming.EllipsisCharacter;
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
    myToolStrip1.ImageScalingSize = new Size(24, 24);
    myToolStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripButton_ShowTOC,
            toolStripSeparator1,
            toolStripButton_Pan,
            toolStripButton_ZoomIn,
            toolStripButton_ZoomOut,
            toolStripButton_lastExtent,
            toolStripButton_nextExtent,
            toolStripButton_FullExtent,
            toolStripSeparator3,
            toolStripButton_LayerSelect,
            toolStripSeparator2,
            toolStripButton_Help});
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
    // toolStripButton_LayerSelect
    // 
    toolStripButton_LayerSelect.DisplayStyle = ToolStripItemDisplayStyle.Image;
    toolStripButton_LayerSelect.Image = ResLibViewerImages.layer_select;
    resources.ApplyResources(toolStripButton_LayerSelect, "toolStripButton_LayerSelect");
    toolStripButton_LayerSelect.Margin = new Padding(1, 1, 1, 2);
    toolStripButton_LayerSelect.Name = "toolStripButton_LayerSelect";
    // 
    // toolStripSeparator2
    // 
    toolStripSeparator2.Name = "toolStripSeparator2";
    resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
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
    // button_OK
    // 
    resources.ApplyResources(button_OK, "button_OK");
    button_OK.Name = "button_OK";
    button_OK.UseVisualStyleBackColor = true;
    button_OK.Click += button_OK_Click;
    // 
    // statusStrip1
    // 
    statusStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripStatusLabelXY,
            toolStripStatusLabelMessage,
            toolStripStatusLabelProgress});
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
    toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
    toolStripStatusLabelMessage.Overflow = ToolStripItemOverflow.Never;
    toolStripStatusLabelMessage.Spring = true;
    // 
    // toolStripStatusLabelProgress
    // 
    resources.ApplyResources(toolStripStatusLabelProgress, "toolStripStatusLabelProgress");
    toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
    // 
    // TopoCheckViewerForm
    // 
    resources.ApplyResources(this, "$this");
    AutoScaleMode = AutoScaleMode.Dpi;
    Controls.Add(button_OK);
    Controls.Add(splitContainer1);
    Controls.Add(statusStrip1);
    Controls.Add(toolStripPanel1);
    Name = "TopoCheckViewerForm";
    splitContainer1.Panel1.ResumeLayout(false);
    splitContainer1.Panel2.ResumeLayout(false);
    ((ISupportInitialize)splitContainer1).EndInit();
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
}
