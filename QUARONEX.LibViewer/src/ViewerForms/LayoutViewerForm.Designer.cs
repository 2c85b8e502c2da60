namespace QUARONEX.LibViewer.ViewerForms;

partial class LayoutViewerForm
{
	/// <summary>
	/// Erforderliche Designervariable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Verwendete Ressourcen bereinigen.
	/// </summary>
	/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Vom Windows Form-Designer generierter Code

	/// <summary>
	/// Erforderliche Methode für die Designerunterstützung.
	/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
	/// </summary>
	private void InitializeComponent()
	{
		var resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutViewerForm));
		this.splitContainer1 = new System.Windows.Forms.SplitContainer();
		this._tree = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv();
		this._nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
		this._nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
		this._nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
		this.myToolStrip_Print = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
		this.toolStripButton_OpenPrintTemplate = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_Save = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_SaveAs = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_PageSetup = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripSplitButton_print = new QUARONEX.LibGo.WinForms.Controls.CustomToolStripSplitButton();
		this.toolStripButton_Print = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripButton_ExportPrint = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripButton_PosterPrint = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripButton_BatchPrintFeatureClass = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripMenuItemBatchPrintLayers = new System.Windows.Forms.ToolStripMenuItem();
		this.myToolStrip_Main = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
		this.toolStripButton_ShowTOC = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_Pan = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_ZoomIn = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_ZoomOut = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_lastExtent = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_nextExtent = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_FullExtent = new System.Windows.Forms.ToolStripButton();
		this.toolStripComboBox_pageScale = new System.Windows.Forms.ToolStripComboBox();
		this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_MapControlLayer = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_ZoomInMapControlLayer = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_ZoomOutMapControlLayer = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_Undo = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_Redo = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButtonSelectFeatures = new System.Windows.Forms.ToolStripButton();
		this.toolStripButtonClearFeatureSelection = new System.Windows.Forms.ToolStripButton();
		this.myToolStrip_Graphics = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
		this.toolStripButton_EditGraphicsTool = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_rotate = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_DrawPoint = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_DrawLine = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_DrawRectangle = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_DrawPolygon = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_DrawCircle = new System.Windows.Forms.ToolStripButton();
		this.customToolStripSplitButton_Labels = new QUARONEX.LibGo.WinForms.Controls.CustomToolStripSplitButton();
		this.toolStripButton_AddTextLabel = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripButton_AddTextBlock = new System.Windows.Forms.ToolStripMenuItem();
		this.customToolStripSplitButton_FeatureAttribute = new QUARONEX.LibGo.WinForms.Controls.CustomToolStripSplitButton();
		this.toolStripButton_AddFeatureAttributeLayer = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripButton_AddFeatureAttributeBlock = new System.Windows.Forms.ToolStripMenuItem();
		this.toolStripButton_AddImage = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_AddMap = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_AddLegend = new System.Windows.Forms.ToolStripButton();
		this.toolStripButton_AddNorthArrow = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_AddGrid = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_GraphicsSymbology = new System.Windows.Forms.ToolStripButton();
		this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
		this.toolStripButton_Help = new System.Windows.Forms.ToolStripButton();
		this.toolStripPanel_Top = new System.Windows.Forms.ToolStripPanel();
		this.toolStripPanel_Bottom = new System.Windows.Forms.ToolStripPanel();
		this.mapControl = new QUARONEX.LibViewer.MapControl();
		this.statusStrip1 = new System.Windows.Forms.StatusStrip();
		this.toolStripStatusLabelXY = new System.Windows.Forms.ToolStripStatusLabel();
		this.toolStripStatusLabelPageInfo = new System.Windows.Forms.ToolStripStatusLabel();
		this.toolStripStatusLabelMessage = new System.Windows.Forms.ToolStripStatusLabel();
		this.toolStripStatusLabelRenderTime = new System.Windows.Forms.ToolStripStatusLabel();
		this.toolStripStatusLabelProgress = new System.Windows.Forms.ToolStripStatusLabel();
		((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
		this.splitContainer1.Panel1.SuspendLayout();
		this.splitContainer1.Panel2.SuspendLayout();
		this.splitContainer1.SuspendLayout();
		this.myToolStrip_Print.SuspendLayout();
		this.myToolStrip_Main.SuspendLayout();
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
		this._tree.Cursor = System.Windows.Forms.Cursors.Default;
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
		((QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.InteractiveControl)(this._nodeCheckBox)).EditEnabled = true;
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
		((QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.InteractiveControl)(this._nodeTextBox)).EditEnabled = true;
		this._nodeTextBox.IncrementalSearchEnabled = true;
		this._nodeTextBox.LeftMargin = 3;
		this._nodeTextBox.ParentColumn = null;
		this._nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
		// 
		// myToolStrip_Print
		// 
		resources.ApplyResources(this.myToolStrip_Print, "myToolStrip_Print");
		this.myToolStrip_Print.ImageScalingSize = new System.Drawing.Size(24, 24);
		this.myToolStrip_Print.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_OpenPrintTemplate,
			this.toolStripButton_Save,
			this.toolStripButton_SaveAs,
			this.toolStripSeparator6,
			this.toolStripButton_PageSetup,
			this.toolStripSeparator5,
			this.toolStripSplitButton_print});
		this.myToolStrip_Print.Name = "myToolStrip_Print";
		// 
		// toolStripButton_OpenPrintTemplate
		// 
		this.toolStripButton_OpenPrintTemplate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_OpenPrintTemplate.Image = ResLibViewerImages.Folder;
		resources.ApplyResources(this.toolStripButton_OpenPrintTemplate, "toolStripButton_OpenPrintTemplate");
		this.toolStripButton_OpenPrintTemplate.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_OpenPrintTemplate.Name = "toolStripButton_OpenPrintTemplate";
		this.toolStripButton_OpenPrintTemplate.Click += new System.EventHandler(this.toolStripButton_OpenPrintTemplate_Click);
		// 
		// toolStripButton_Save
		// 
		this.toolStripButton_Save.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_Save.Image = ResLibViewerImages.Save;
		resources.ApplyResources(this.toolStripButton_Save, "toolStripButton_Save");
		this.toolStripButton_Save.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_Save.Name = "toolStripButton_Save";
		this.toolStripButton_Save.Click += new System.EventHandler(this.toolStripButton_Save_Click);
		// 
		// toolStripButton_SaveAs
		// 
		this.toolStripButton_SaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_SaveAs.Image = ResLibViewerImages.save_as;
		resources.ApplyResources(this.toolStripButton_SaveAs, "toolStripButton_SaveAs");
		this.toolStripButton_SaveAs.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_SaveAs.Name = "toolStripButton_SaveAs";
		this.toolStripButton_SaveAs.Click += new System.EventHandler(this.toolStripButton_SaveAs_Click);
		// 
		// toolStripSeparator6
		// 
		this.toolStripSeparator6.Name = "toolStripSeparator6";
		resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
		// 
		// toolStripButton_PageSetup
		// 
		this.toolStripButton_PageSetup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_PageSetup.Image = ResLibViewerImages.Control_PrintDialog;
		resources.ApplyResources(this.toolStripButton_PageSetup, "toolStripButton_PageSetup");
		this.toolStripButton_PageSetup.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_PageSetup.Name = "toolStripButton_PageSetup";
		this.toolStripButton_PageSetup.Click += new System.EventHandler(this.toolStripButton_PageSetup_Click);
		// 
		// toolStripSeparator5
		// 
		this.toolStripSeparator5.Name = "toolStripSeparator5";
		resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
		// 
		// toolStripSplitButton_print
		// 
		this.toolStripSplitButton_print.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripSplitButton_print.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_Print,
			this.toolStripButton_ExportPrint,
			this.toolStripButton_PosterPrint,
			this.toolStripButton_BatchPrintFeatureClass,
			this.toolStripMenuItemBatchPrintLayers});
		this.toolStripSplitButton_print.Image = ResLibViewerImages.transparent;
		resources.ApplyResources(this.toolStripSplitButton_print, "toolStripSplitButton_print");
		this.toolStripSplitButton_print.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripSplitButton_print.Name = "toolStripSplitButton_print";
		this.toolStripSplitButton_print.SelectedToolStripItem = null;
		this.toolStripSplitButton_print.SelectedToolStripItemName = null;
		// 
		// toolStripButton_Print
		// 
		this.toolStripButton_Print.Image = ResLibViewerImages.Print;
		resources.ApplyResources(this.toolStripButton_Print, "toolStripButton_Print");
		this.toolStripButton_Print.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_Print.Name = "toolStripButton_Print";
		// 
		// toolStripButton_ExportPrint
		// 
		this.toolStripButton_ExportPrint.Image = ResLibViewerImages.print_to_file;
		resources.ApplyResources(this.toolStripButton_ExportPrint, "toolStripButton_ExportPrint");
		this.toolStripButton_ExportPrint.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_ExportPrint.Name = "toolStripButton_ExportPrint";
		// 
		// toolStripButton_PosterPrint
		// 
		this.toolStripButton_PosterPrint.Image = ResLibViewerImages.PosterPrint;
		resources.ApplyResources(this.toolStripButton_PosterPrint, "toolStripButton_PosterPrint");
		this.toolStripButton_PosterPrint.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_PosterPrint.Name = "toolStripButton_PosterPrint";
		// 
		// toolStripButton_BatchPrintFeatureClass
		// 
		this.toolStripButton_BatchPrintFeatureClass.Image = ResLibViewerImages.FeatureClassBatchPrint;
		resources.ApplyResources(this.toolStripButton_BatchPrintFeatureClass, "toolStripButton_BatchPrintFeatureClass");
		this.toolStripButton_BatchPrintFeatureClass.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_BatchPrintFeatureClass.Name = "toolStripButton_BatchPrintFeatureClass";
		// 
		// toolStripMenuItemBatchPrintLayers
		// 
		this.toolStripMenuItemBatchPrintLayers.Image = ResLibViewerImages.BatchPrintLayers;
		resources.ApplyResources(this.toolStripMenuItemBatchPrintLayers, "toolStripMenuItemBatchPrintLayers");
		this.toolStripMenuItemBatchPrintLayers.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripMenuItemBatchPrintLayers.Name = "toolStripMenuItemBatchPrintLayers";
		// 
		// myToolStrip_Main
		// 
		resources.ApplyResources(this.myToolStrip_Main, "myToolStrip_Main");
		this.myToolStrip_Main.ImageScalingSize = new System.Drawing.Size(24, 24);
		this.myToolStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_ShowTOC,
			this.toolStripSeparator1,
			this.toolStripButton_Pan,
			this.toolStripButton_ZoomIn,
			this.toolStripButton_ZoomOut,
			this.toolStripButton_lastExtent,
			this.toolStripButton_nextExtent,
			this.toolStripButton_FullExtent,
			this.toolStripComboBox_pageScale,
			this.toolStripSeparator2,
			this.toolStripButton_MapControlLayer,
			this.toolStripButton_ZoomInMapControlLayer,
			this.toolStripButton_ZoomOutMapControlLayer,
			this.toolStripSeparator3,
			this.toolStripButton_Undo,
			this.toolStripButton_Redo,
			this.toolStripSeparator11,
			this.toolStripButtonSelectFeatures,
			this.toolStripButtonClearFeatureSelection});
		this.myToolStrip_Main.Name = "myToolStrip_Main";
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
		// toolStripComboBox_pageScale
		// 
		resources.ApplyResources(this.toolStripComboBox_pageScale, "toolStripComboBox_pageScale");
		this.toolStripComboBox_pageScale.DropDownWidth = 60;
		this.toolStripComboBox_pageScale.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripComboBox_pageScale.Name = "toolStripComboBox_pageScale";
		// 
		// toolStripSeparator2
		// 
		this.toolStripSeparator2.Name = "toolStripSeparator2";
		resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
		// 
		// toolStripButton_MapControlLayer
		// 
		this.toolStripButton_MapControlLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_MapControlLayer.Image = ResLibViewerImages.MapControlPan;
		resources.ApplyResources(this.toolStripButton_MapControlLayer, "toolStripButton_MapControlLayer");
		this.toolStripButton_MapControlLayer.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_MapControlLayer.Name = "toolStripButton_MapControlLayer";
		// 
		// toolStripButton_ZoomInMapControlLayer
		// 
		this.toolStripButton_ZoomInMapControlLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_ZoomInMapControlLayer.Image = ResLibViewerImages.MapControlZoomIn;
		resources.ApplyResources(this.toolStripButton_ZoomInMapControlLayer, "toolStripButton_ZoomInMapControlLayer");
		this.toolStripButton_ZoomInMapControlLayer.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_ZoomInMapControlLayer.Name = "toolStripButton_ZoomInMapControlLayer";
		// 
		// toolStripButton_ZoomOutMapControlLayer
		// 
		this.toolStripButton_ZoomOutMapControlLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_ZoomOutMapControlLayer.Image = ResLibViewerImages.MapControlZoomOut;
		resources.ApplyResources(this.toolStripButton_ZoomOutMapControlLayer, "toolStripButton_ZoomOutMapControlLayer");
		this.toolStripButton_ZoomOutMapControlLayer.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_ZoomOutMapControlLayer.Name = "toolStripButton_ZoomOutMapControlLayer";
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
		// toolStripSeparator11
		// 
		this.toolStripSeparator11.Name = "toolStripSeparator11";
		resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
		// 
		// toolStripButtonSelectFeatures
		// 
		this.toolStripButtonSelectFeatures.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonSelectFeatures.Image = ResLibViewerImages.SelectFeature;
		resources.ApplyResources(this.toolStripButtonSelectFeatures, "toolStripButtonSelectFeatures");
		this.toolStripButtonSelectFeatures.Name = "toolStripButtonSelectFeatures";
		// 
		// toolStripButtonClearFeatureSelection
		// 
		this.toolStripButtonClearFeatureSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButtonClearFeatureSelection.Image = ResLibViewerImages.UnselectFeatures;
		resources.ApplyResources(this.toolStripButtonClearFeatureSelection, "toolStripButtonClearFeatureSelection");
		this.toolStripButtonClearFeatureSelection.Name = "toolStripButtonClearFeatureSelection";
		// 
		// myToolStrip_Graphics
		// 
		resources.ApplyResources(this.myToolStrip_Graphics, "myToolStrip_Graphics");
		this.myToolStrip_Graphics.ImageScalingSize = new System.Drawing.Size(24, 24);
		this.myToolStrip_Graphics.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_EditGraphicsTool,
			this.toolStripSeparator4,
			this.toolStripButton_rotate,
			this.toolStripSeparator7,
			this.toolStripButton_DrawPoint,
			this.toolStripButton_DrawLine,
			this.toolStripButton_DrawRectangle,
			this.toolStripButton_DrawPolygon,
			this.toolStripButton_DrawCircle,
			this.customToolStripSplitButton_Labels,
			this.customToolStripSplitButton_FeatureAttribute,
			this.toolStripButton_AddImage,
			this.toolStripButton_AddMap,
			this.toolStripButton_AddLegend,
			this.toolStripButton_AddNorthArrow,
			this.toolStripSeparator10,
			this.toolStripButton_AddGrid,
			this.toolStripSeparator8,
			this.toolStripButton_GraphicsSymbology,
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
		// toolStripSeparator4
		// 
		this.toolStripSeparator4.Name = "toolStripSeparator4";
		resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
		// 
		// toolStripButton_rotate
		// 
		this.toolStripButton_rotate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_rotate.Image = ResLibViewerImages.rotate;
		resources.ApplyResources(this.toolStripButton_rotate, "toolStripButton_rotate");
		this.toolStripButton_rotate.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_rotate.Name = "toolStripButton_rotate";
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
		// customToolStripSplitButton_Labels
		// 
		this.customToolStripSplitButton_Labels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.customToolStripSplitButton_Labels.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_AddTextLabel,
			this.toolStripButton_AddTextBlock});
		this.customToolStripSplitButton_Labels.Image = ResLibViewerImages.transparent;
		resources.ApplyResources(this.customToolStripSplitButton_Labels, "customToolStripSplitButton_Labels");
		this.customToolStripSplitButton_Labels.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.customToolStripSplitButton_Labels.Name = "customToolStripSplitButton_Labels";
		this.customToolStripSplitButton_Labels.SelectedToolStripItem = null;
		this.customToolStripSplitButton_Labels.SelectedToolStripItemName = null;
		// 
		// toolStripButton_AddTextLabel
		// 
		this.toolStripButton_AddTextLabel.Image = ResLibViewerImages.TextAdd;
		resources.ApplyResources(this.toolStripButton_AddTextLabel, "toolStripButton_AddTextLabel");
		this.toolStripButton_AddTextLabel.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddTextLabel.Name = "toolStripButton_AddTextLabel";
		// 
		// toolStripButton_AddTextBlock
		// 
		this.toolStripButton_AddTextBlock.Image = ResLibViewerImages.TextBlockAdd;
		resources.ApplyResources(this.toolStripButton_AddTextBlock, "toolStripButton_AddTextBlock");
		this.toolStripButton_AddTextBlock.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddTextBlock.Name = "toolStripButton_AddTextBlock";
		// 
		// customToolStripSplitButton_FeatureAttribute
		// 
		this.customToolStripSplitButton_FeatureAttribute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.customToolStripSplitButton_FeatureAttribute.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButton_AddFeatureAttributeLayer,
			this.toolStripButton_AddFeatureAttributeBlock});
		this.customToolStripSplitButton_FeatureAttribute.Image = ResLibViewerImages.transparent;
		resources.ApplyResources(this.customToolStripSplitButton_FeatureAttribute, "customToolStripSplitButton_FeatureAttribute");
		this.customToolStripSplitButton_FeatureAttribute.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.customToolStripSplitButton_FeatureAttribute.Name = "customToolStripSplitButton_FeatureAttribute";
		this.customToolStripSplitButton_FeatureAttribute.SelectedToolStripItem = null;
		this.customToolStripSplitButton_FeatureAttribute.SelectedToolStripItemName = null;
		// 
		// toolStripButton_AddFeatureAttributeLayer
		// 
		this.toolStripButton_AddFeatureAttributeLayer.Image = ResLibViewerImages.AddFeatureAttributeLayer;
		resources.ApplyResources(this.toolStripButton_AddFeatureAttributeLayer, "toolStripButton_AddFeatureAttributeLayer");
		this.toolStripButton_AddFeatureAttributeLayer.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddFeatureAttributeLayer.Name = "toolStripButton_AddFeatureAttributeLayer";
		// 
		// toolStripButton_AddFeatureAttributeBlock
		// 
		this.toolStripButton_AddFeatureAttributeBlock.Image = ResLibViewerImages.FeatureAttributeBlockAdd;
		resources.ApplyResources(this.toolStripButton_AddFeatureAttributeBlock, "toolStripButton_AddFeatureAttributeBlock");
		this.toolStripButton_AddFeatureAttributeBlock.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddFeatureAttributeBlock.Name = "toolStripButton_AddFeatureAttributeBlock";
		// 
		// toolStripButton_AddImage
		// 
		this.toolStripButton_AddImage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_AddImage.Image = ResLibViewerImages.ImageAdd;
		resources.ApplyResources(this.toolStripButton_AddImage, "toolStripButton_AddImage");
		this.toolStripButton_AddImage.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddImage.Name = "toolStripButton_AddImage";
		// 
		// toolStripButton_AddMap
		// 
		this.toolStripButton_AddMap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_AddMap.Image = ResLibViewerImages.MapAdd;
		resources.ApplyResources(this.toolStripButton_AddMap, "toolStripButton_AddMap");
		this.toolStripButton_AddMap.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddMap.Name = "toolStripButton_AddMap";
		// 
		// toolStripButton_AddLegend
		// 
		this.toolStripButton_AddLegend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_AddLegend.Image = ResLibViewerImages.legend_add;
		resources.ApplyResources(this.toolStripButton_AddLegend, "toolStripButton_AddLegend");
		this.toolStripButton_AddLegend.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddLegend.Name = "toolStripButton_AddLegend";
		// 
		// toolStripButton_AddNorthArrow
		// 
		this.toolStripButton_AddNorthArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_AddNorthArrow.Image = ResLibViewerImages.north_arrow_add;
		resources.ApplyResources(this.toolStripButton_AddNorthArrow, "toolStripButton_AddNorthArrow");
		this.toolStripButton_AddNorthArrow.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddNorthArrow.Name = "toolStripButton_AddNorthArrow";
		// 
		// toolStripSeparator10
		// 
		this.toolStripSeparator10.Name = "toolStripSeparator10";
		resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
		// 
		// toolStripButton_AddGrid
		// 
		this.toolStripButton_AddGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		this.toolStripButton_AddGrid.Image = ResLibViewerImages.Add_Grid;
		resources.ApplyResources(this.toolStripButton_AddGrid, "toolStripButton_AddGrid");
		this.toolStripButton_AddGrid.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
		this.toolStripButton_AddGrid.Name = "toolStripButton_AddGrid";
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
		// toolStripPanel_Top
		// 
		resources.ApplyResources(this.toolStripPanel_Top, "toolStripPanel_Top");
		this.toolStripPanel_Top.Name = "toolStripPanel_Top";
		this.toolStripPanel_Top.Orientation = System.Windows.Forms.Orientation.Horizontal;
		this.toolStripPanel_Top.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
		this.toolStripPanel_Top.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		// 
		// toolStripPanel_Bottom
		// 
		resources.ApplyResources(this.toolStripPanel_Bottom, "toolStripPanel_Bottom");
		this.toolStripPanel_Bottom.Name = "toolStripPanel_Bottom";
		this.toolStripPanel_Bottom.Orientation = System.Windows.Forms.Orientation.Horizontal;
		this.toolStripPanel_Bottom.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
		this.toolStripPanel_Bottom.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
		// 
		// mapControl
		// 
		this.mapControl.AllowDrop = true;
		resources.ApplyResources(this.mapControl, "mapControl");
		this.mapControl.Name = "mapControl";
		this.mapControl.ShowGrid = false;
		// 
		// statusStrip1
		// 
		this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabelXY,
			this.toolStripStatusLabelPageInfo,
			this.toolStripStatusLabelMessage,
			this.toolStripStatusLabelRenderTime,
			this.toolStripStatusLabelProgress});
		resources.ApplyResources(this.statusStrip1, "statusStrip1");
		this.statusStrip1.Name = "statusStrip1";
		this.statusStrip1.ShowItemToolTips = true;
		// 
		// toolStripStatusLabelXY
		// 
		resources.ApplyResources(this.toolStripStatusLabelXY, "toolStripStatusLabelXY");
		this.toolStripStatusLabelXY.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.None | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
		this.toolStripStatusLabelXY.Name = "toolStripStatusLabelXY";
		// 
		// toolStripStatusLabelPageInfo
		// 
		this.toolStripStatusLabelPageInfo.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.None | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
		this.toolStripStatusLabelPageInfo.Name = "toolStripStatusLabelPageInfo";
		resources.ApplyResources(this.toolStripStatusLabelPageInfo, "toolStripStatusLabelPageInfo");
		// 
		// toolStripStatusLabelMessage
		// 
		this.toolStripStatusLabelMessage.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.None | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
		this.toolStripStatusLabelMessage.Name = "toolStripStatusLabelMessage";
		resources.ApplyResources(this.toolStripStatusLabelMessage, "toolStripStatusLabelMessage");
		this.toolStripStatusLabelMessage.Spring = true;
		// 
		// toolStripStatusLabelRenderTime
		// 
		resources.ApplyResources(this.toolStripStatusLabelRenderTime, "toolStripStatusLabelRenderTime");
		this.toolStripStatusLabelRenderTime.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.None | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
		this.toolStripStatusLabelRenderTime.Name = "toolStripStatusLabelRenderTime";
		// 
		// toolStripStatusLabelProgress
		// 
		resources.ApplyResources(this.toolStripStatusLabelProgress, "toolStripStatusLabelProgress");
		this.toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
		// 
		// LayoutViewerForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.Controls.Add(this.myToolStrip_Main);
		this.Controls.Add(this.myToolStrip_Print);
		this.Controls.Add(this.myToolStrip_Graphics);
		this.Controls.Add(this.splitContainer1);
		this.Controls.Add(this.toolStripPanel_Bottom);
		this.Controls.Add(this.toolStripPanel_Top);
		this.Controls.Add(this.statusStrip1);
		this.Name = "LayoutViewerForm";
		this.splitContainer1.Panel1.ResumeLayout(false);
		this.splitContainer1.Panel2.ResumeLayout(false);
		((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
		this.splitContainer1.ResumeLayout(false);
		this.myToolStrip_Print.ResumeLayout(false);
		this.myToolStrip_Print.PerformLayout();
		this.myToolStrip_Main.ResumeLayout(false);
		this.myToolStrip_Main.PerformLayout();
		this.myToolStrip_Graphics.ResumeLayout(false);
		this.myToolStrip_Graphics.PerformLayout();
		this.statusStrip1.ResumeLayout(false);
		this.statusStrip1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
		

	#endregion

	private System.Windows.Forms.SplitContainer splitContainer1;
	private MapControl mapControl;
	private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip_Main;
	private System.Windows.Forms.ToolStripButton toolStripButton_Pan;
	private System.Windows.Forms.ToolStripButton toolStripButton_ZoomIn;
	private System.Windows.Forms.ToolStripButton toolStripButton_ZoomOut;
	private System.Windows.Forms.ToolStripButton toolStripButton_lastExtent;
	private System.Windows.Forms.ToolStripButton toolStripButton_nextExtent;
	private System.Windows.Forms.ToolStripButton toolStripButton_FullExtent;
	private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip_Graphics;
	private System.Windows.Forms.ToolStripButton toolStripButton_EditGraphicsTool;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
	private System.Windows.Forms.ToolStripButton toolStripButton_DrawPoint;
	private System.Windows.Forms.ToolStripButton toolStripButton_DrawLine;
	private System.Windows.Forms.ToolStripButton toolStripButton_DrawRectangle;
	private System.Windows.Forms.ToolStripButton toolStripButton_DrawPolygon;
	private System.Windows.Forms.ToolStripButton toolStripButton_DrawCircle;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_AddTextLabel;
	private System.Windows.Forms.ToolStripButton toolStripButton_AddImage;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
	private System.Windows.Forms.ToolStripButton toolStripButton_GraphicsSymbology;
	private System.Windows.Forms.ToolStripButton toolStripButton_ShowTOC;
	private System.Windows.Forms.ToolStripButton toolStripButton_ZoomInMapControlLayer;
	private System.Windows.Forms.ToolStripButton toolStripButton_ZoomOutMapControlLayer;
	private System.Windows.Forms.ToolStripButton toolStripButton_MapControlLayer;
	private System.Windows.Forms.ToolStripPanel toolStripPanel_Top;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
	private System.Windows.Forms.ToolStripButton toolStripButton_AddMap;
	private QUARONEX.LibGo.WinForms.Controls.ToolStripEx myToolStrip_Print;
	private System.Windows.Forms.ToolStripButton toolStripButton_PageSetup;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_Print;
	private System.Windows.Forms.ToolStripButton toolStripButton_Save;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
	private LibGo.WinForms.TreeViewAdv.TreeViewAdv _tree;
	private LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox _nodeCheckBox;
	private LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon _nodeStateIcon;
	private LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBox;
	private System.Windows.Forms.ToolStripButton toolStripButton_AddLegend;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_AddTextBlock;
	private System.Windows.Forms.ToolStripPanel toolStripPanel_Bottom;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_ExportPrint;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_AddFeatureAttributeLayer;
	private System.Windows.Forms.ToolStripButton toolStripButton_AddGrid;
	private System.Windows.Forms.ToolStripButton toolStripButton_OpenPrintTemplate;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_BatchPrintFeatureClass;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_PosterPrint;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
	private System.Windows.Forms.ToolStripButton toolStripButton_Help;
	private System.Windows.Forms.ToolStripButton toolStripButton_AddNorthArrow;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
	private System.Windows.Forms.ToolStripMenuItem toolStripButton_AddFeatureAttributeBlock;
	private System.Windows.Forms.ToolStripButton toolStripButton_SaveAs;
	private LibGo.WinForms.Controls.CustomToolStripSplitButton toolStripSplitButton_print;
	private LibGo.WinForms.Controls.CustomToolStripSplitButton customToolStripSplitButton_Labels;
	private LibGo.WinForms.Controls.CustomToolStripSplitButton customToolStripSplitButton_FeatureAttribute;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
	private System.Windows.Forms.ToolStripButton toolStripButton_rotate;
	private System.Windows.Forms.ToolStripComboBox toolStripComboBox_pageScale;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
	private System.Windows.Forms.ToolStripButton toolStripButton_Undo;
	private System.Windows.Forms.ToolStripButton toolStripButton_Redo;
	private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBatchPrintLayers;
	private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
	private System.Windows.Forms.ToolStripButton toolStripButtonSelectFeatures;
	private System.Windows.Forms.ToolStripButton toolStripButtonClearFeatureSelection;
	private System.Windows.Forms.StatusStrip statusStrip1;
	internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelXY;
	internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelPageInfo;
	internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelMessage;
	internal System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelRenderTime;
	private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelProgress;
}
