using QUARONEX.LibGo.WinForms.Controls;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
	partial class PointSymbol3DControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PointSymbol3DControl));
			this.splitContainer_outer = new System.Windows.Forms.SplitContainer();
			this.panel_symbols = new System.Windows.Forms.Panel();
			this.symbolListControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.SymbolListControl();
			this.splitContainer_inner = new System.Windows.Forms.SplitContainer();
			this.dataGridView_pointsymbols = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
			this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.button_addPointSymbol = new System.Windows.Forms.Button();
			this.button_deletePointSymbol = new System.Windows.Forms.Button();
			this.button_upPointSymbol = new System.Windows.Forms.Button();
			this.button_downPointSymbol = new System.Windows.Forms.Button();
			this.propertyGrid_PointSymbolProperties = new System.Windows.Forms.PropertyGrid();
			this.panel_preview = new System.Windows.Forms.Panel();
			this.panelPreview = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.previewViewerControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.PreviewViewerControl();
			this.textBoxSizeZ = new System.Windows.Forms.TextBox();
			this.textBoxSizeX = new System.Windows.Forms.TextBox();
			this.textBoxSizeY = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.checkBoxShowOrigin = new System.Windows.Forms.CheckBox();
			this.trackBarElevation = new System.Windows.Forms.TrackBar();
			this.label2 = new System.Windows.Forms.Label();
			this.trackBarAzimuth = new System.Windows.Forms.TrackBar();
			this.panelSave = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_Category = new System.Windows.Forms.TextBox();
			this.button_save = new System.Windows.Forms.Button();
			this.textBox_PointSymbolName = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.contextMenuStrip_Options = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem_Simple = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem_Model = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).BeginInit();
			this.splitContainer_outer.Panel1.SuspendLayout();
			this.splitContainer_outer.Panel2.SuspendLayout();
			this.splitContainer_outer.SuspendLayout();
			this.panel_symbols.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).BeginInit();
			this.splitContainer_inner.Panel1.SuspendLayout();
			this.splitContainer_inner.Panel2.SuspendLayout();
			this.splitContainer_inner.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_pointsymbols)).BeginInit();
			this.panel_preview.SuspendLayout();
			this.panelPreview.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarElevation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarAzimuth)).BeginInit();
			this.panelSave.SuspendLayout();
			this.contextMenuStrip_Options.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer_outer
			// 
			resources.ApplyResources(this.splitContainer_outer, "splitContainer_outer");
			this.splitContainer_outer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer_outer.Name = "splitContainer_outer";
			// 
			// splitContainer_outer.Panel1
			// 
			this.splitContainer_outer.Panel1.Controls.Add(this.panel_symbols);
			// 
			// splitContainer_outer.Panel2
			// 
			this.splitContainer_outer.Panel2.Controls.Add(this.splitContainer_inner);
			// 
			// panel_symbols
			// 
			this.panel_symbols.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_symbols.Controls.Add(this.symbolListControl1);
			resources.ApplyResources(this.panel_symbols, "panel_symbols");
			this.panel_symbols.Name = "panel_symbols";
			// 
			// symbolListControl1
			// 
			resources.ApplyResources(this.symbolListControl1, "symbolListControl1");
			this.symbolListControl1.Name = "symbolListControl1";
			// 
			// splitContainer_inner
			// 
			resources.ApplyResources(this.splitContainer_inner, "splitContainer_inner");
			this.splitContainer_inner.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer_inner.Name = "splitContainer_inner";
			// 
			// splitContainer_inner.Panel1
			// 
			this.splitContainer_inner.Panel1.Controls.Add(this.dataGridView_pointsymbols);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_addPointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_deletePointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_upPointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.button_downPointSymbol);
			this.splitContainer_inner.Panel1.Controls.Add(this.propertyGrid_PointSymbolProperties);
			// 
			// splitContainer_inner.Panel2
			// 
			this.splitContainer_inner.Panel2.Controls.Add(this.panel_preview);
			// 
			// dataGridView_pointsymbols
			// 
			this.dataGridView_pointsymbols.AllowUserToAddRows = false;
			this.dataGridView_pointsymbols.AllowUserToDeleteRows = false;
			this.dataGridView_pointsymbols.AllowUserToResizeColumns = false;
			this.dataGridView_pointsymbols.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView_pointsymbols, "dataGridView_pointsymbols");
			this.dataGridView_pointsymbols.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.dataGridView_pointsymbols.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.dataGridView_pointsymbols.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView_pointsymbols.ColumnHeadersVisible = false;
			this.dataGridView_pointsymbols.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnName});
			this.dataGridView_pointsymbols.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.dataGridView_pointsymbols.MultiSelect = false;
			this.dataGridView_pointsymbols.Name = "dataGridView_pointsymbols";
			this.dataGridView_pointsymbols.ReadOnly = true;
			this.dataGridView_pointsymbols.RowHeadersVisible = false;
			this.dataGridView_pointsymbols.RowTemplate.Height = 32;
			this.dataGridView_pointsymbols.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView_pointsymbols.SelectionChanged += new System.EventHandler(this.dataGridView_pointsymbols_SelectionChanged);
			// 
			// columnName
			// 
			this.columnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.columnName.DataPropertyName = "SymbolName";
			resources.ApplyResources(this.columnName, "columnName");
			this.columnName.Name = "columnName";
			this.columnName.ReadOnly = true;
			// 
			// button_addPointSymbol
			// 
			resources.ApplyResources(this.button_addPointSymbol, "button_addPointSymbol");
			this.button_addPointSymbol.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Plus;
			this.button_addPointSymbol.Name = "button_addPointSymbol";
			this.button_addPointSymbol.UseVisualStyleBackColor = true;
			this.button_addPointSymbol.Click += new System.EventHandler(this.button_addPointSymbol_Click);
			// 
			// button_deletePointSymbol
			// 
			resources.ApplyResources(this.button_deletePointSymbol, "button_deletePointSymbol");
			this.button_deletePointSymbol.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Minus;
			this.button_deletePointSymbol.Name = "button_deletePointSymbol";
			this.button_deletePointSymbol.UseVisualStyleBackColor = true;
			this.button_deletePointSymbol.Click += new System.EventHandler(this.button_deletePointSymbol_Click);
			// 
			// button_upPointSymbol
			// 
			resources.ApplyResources(this.button_upPointSymbol, "button_upPointSymbol");
			this.button_upPointSymbol.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Up;
			this.button_upPointSymbol.Name = "button_upPointSymbol";
			this.button_upPointSymbol.UseVisualStyleBackColor = true;
			this.button_upPointSymbol.Click += new System.EventHandler(this.button_upPointSymbol_Click);
			// 
			// button_downPointSymbol
			// 
			resources.ApplyResources(this.button_downPointSymbol, "button_downPointSymbol");
			this.button_downPointSymbol.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Down;
			this.button_downPointSymbol.Name = "button_downPointSymbol";
			this.button_downPointSymbol.UseVisualStyleBackColor = true;
			this.button_downPointSymbol.Click += new System.EventHandler(this.button_downPointSymbol_Click);
			// 
			// propertyGrid_PointSymbolProperties
			// 
			resources.ApplyResources(this.propertyGrid_PointSymbolProperties, "propertyGrid_PointSymbolProperties");
			this.propertyGrid_PointSymbolProperties.Name = "propertyGrid_PointSymbolProperties";
			this.propertyGrid_PointSymbolProperties.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			this.propertyGrid_PointSymbolProperties.ToolbarVisible = false;
			// 
			// panel_preview
			// 
			this.panel_preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel_preview.Controls.Add(this.panelPreview);
			this.panel_preview.Controls.Add(this.panelSave);
			resources.ApplyResources(this.panel_preview, "panel_preview");
			this.panel_preview.Name = "panel_preview";
			// 
			// panelPreview
			// 
			this.panelPreview.Controls.Add(this.panel1);
			this.panelPreview.Controls.Add(this.textBoxSizeZ);
			this.panelPreview.Controls.Add(this.textBoxSizeX);
			this.panelPreview.Controls.Add(this.textBoxSizeY);
			this.panelPreview.Controls.Add(this.label3);
			this.panelPreview.Controls.Add(this.checkBoxShowOrigin);
			this.panelPreview.Controls.Add(this.trackBarElevation);
			this.panelPreview.Controls.Add(this.label2);
			this.panelPreview.Controls.Add(this.trackBarAzimuth);
			resources.ApplyResources(this.panelPreview, "panelPreview");
			this.panelPreview.Name = "panelPreview";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.previewViewerControl1);
			this.panel1.Name = "panel1";
			// 
			// previewViewerControl1
			// 
			resources.ApplyResources(this.previewViewerControl1, "previewViewerControl1");
			this.previewViewerControl1.Name = "previewViewerControl1";
			this.previewViewerControl1.Previewer = null;
			// 
			// textBoxSizeZ
			// 
			resources.ApplyResources(this.textBoxSizeZ, "textBoxSizeZ");
			this.textBoxSizeZ.BackColor = System.Drawing.Color.Fuchsia;
			this.textBoxSizeZ.Name = "textBoxSizeZ";
			this.textBoxSizeZ.ReadOnly = true;
			// 
			// textBoxSizeX
			// 
			resources.ApplyResources(this.textBoxSizeX, "textBoxSizeX");
			this.textBoxSizeX.BackColor = System.Drawing.Color.Yellow;
			this.textBoxSizeX.Name = "textBoxSizeX";
			this.textBoxSizeX.ReadOnly = true;
			// 
			// textBoxSizeY
			// 
			resources.ApplyResources(this.textBoxSizeY, "textBoxSizeY");
			this.textBoxSizeY.BackColor = System.Drawing.Color.Cyan;
			this.textBoxSizeY.Name = "textBoxSizeY";
			this.textBoxSizeY.ReadOnly = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// checkBoxShowOrigin
			// 
			resources.ApplyResources(this.checkBoxShowOrigin, "checkBoxShowOrigin");
			this.checkBoxShowOrigin.Checked = true;
			this.checkBoxShowOrigin.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxShowOrigin.Name = "checkBoxShowOrigin";
			this.checkBoxShowOrigin.UseVisualStyleBackColor = true;
			this.checkBoxShowOrigin.CheckedChanged += new System.EventHandler(this.checkBoxShowOrigin_CheckedChanged);
			// 
			// trackBarElevation
			// 
			resources.ApplyResources(this.trackBarElevation, "trackBarElevation");
			this.trackBarElevation.LargeChange = 15;
			this.trackBarElevation.Maximum = 90;
			this.trackBarElevation.Minimum = -90;
			this.trackBarElevation.Name = "trackBarElevation";
			this.trackBarElevation.TickFrequency = 15;
			this.trackBarElevation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarElevation.Value = -45;
			this.trackBarElevation.Scroll += new System.EventHandler(this.trackBarElevation_Scroll);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// trackBarAzimuth
			// 
			resources.ApplyResources(this.trackBarAzimuth, "trackBarAzimuth");
			this.trackBarAzimuth.LargeChange = 15;
			this.trackBarAzimuth.Maximum = 180;
			this.trackBarAzimuth.Minimum = -180;
			this.trackBarAzimuth.Name = "trackBarAzimuth";
			this.trackBarAzimuth.TickFrequency = 15;
			this.trackBarAzimuth.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBarAzimuth.Scroll += new System.EventHandler(this.trackBarAzimuth_Scroll);
			// 
			// panelSave
			// 
			this.panelSave.Controls.Add(this.label1);
			this.panelSave.Controls.Add(this.textBox_Category);
			this.panelSave.Controls.Add(this.button_save);
			this.panelSave.Controls.Add(this.textBox_PointSymbolName);
			this.panelSave.Controls.Add(this.label4);
			resources.ApplyResources(this.panelSave, "panelSave");
			this.panelSave.Name = "panelSave";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textBox_Category
			// 
			resources.ApplyResources(this.textBox_Category, "textBox_Category");
			this.textBox_Category.Name = "textBox_Category";
			this.textBox_Category.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Category_Validating);
			// 
			// button_save
			// 
			resources.ApplyResources(this.button_save, "button_save");
			this.button_save.Name = "button_save";
			this.button_save.UseVisualStyleBackColor = true;
			this.button_save.Click += new System.EventHandler(this.button_Save_Click);
			// 
			// textBox_PointSymbolName
			// 
			resources.ApplyResources(this.textBox_PointSymbolName, "textBox_PointSymbolName");
			this.textBox_PointSymbolName.Name = "textBox_PointSymbolName";
			this.textBox_PointSymbolName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_PointSymbolName_Validating);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// contextMenuStrip_Options
			// 
			this.contextMenuStrip_Options.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Simple,
            this.toolStripMenuItem_Model});
			this.contextMenuStrip_Options.Name = "contextMenuStrip_Options";
			this.contextMenuStrip_Options.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			resources.ApplyResources(this.contextMenuStrip_Options, "contextMenuStrip_Options");
			// 
			// toolStripMenuItem_Simple
			// 
			this.toolStripMenuItem_Simple.Name = "toolStripMenuItem_Simple";
			resources.ApplyResources(this.toolStripMenuItem_Simple, "toolStripMenuItem_Simple");
			this.toolStripMenuItem_Simple.Click += new System.EventHandler(this.toolStripMenuItem_Simple_Click);
			// 
			// toolStripMenuItem_Model
			// 
			this.toolStripMenuItem_Model.Name = "toolStripMenuItem_Model";
			resources.ApplyResources(this.toolStripMenuItem_Model, "toolStripMenuItem_Model");
			this.toolStripMenuItem_Model.Click += new System.EventHandler(this.toolStripMenuItem_Symbol_Click);
			// 
			// PointSymbol3DControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.splitContainer_outer);
			this.Name = "PointSymbol3DControl";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.PointSymbolControl_Load);
			this.splitContainer_outer.Panel1.ResumeLayout(false);
			this.splitContainer_outer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).EndInit();
			this.splitContainer_outer.ResumeLayout(false);
			this.panel_symbols.ResumeLayout(false);
			this.splitContainer_inner.Panel1.ResumeLayout(false);
			this.splitContainer_inner.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).EndInit();
			this.splitContainer_inner.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView_pointsymbols)).EndInit();
			this.panel_preview.ResumeLayout(false);
			this.panelPreview.ResumeLayout(false);
			this.panelPreview.PerformLayout();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackBarElevation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBarAzimuth)).EndInit();
			this.panelSave.ResumeLayout(false);
			this.panelSave.PerformLayout();
			this.contextMenuStrip_Options.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button button_downPointSymbol;
		private System.Windows.Forms.Button button_upPointSymbol;
		private System.Windows.Forms.Button button_deletePointSymbol;
		private System.Windows.Forms.Button button_addPointSymbol;
		private System.Windows.Forms.PropertyGrid propertyGrid_PointSymbolProperties;
		private DoubleBufferedDataGridView dataGridView_pointsymbols;
		private System.Windows.Forms.Button button_save;
		private System.Windows.Forms.TextBox textBox_PointSymbolName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Options;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Model;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem_Simple;
		private System.Windows.Forms.SplitContainer splitContainer_outer;
		private System.Windows.Forms.SplitContainer splitContainer_inner;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel_preview;
		private System.Windows.Forms.Panel panel_symbols;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkBoxShowOrigin;
		private System.Windows.Forms.TrackBar trackBarElevation;
		private System.Windows.Forms.TrackBar trackBarAzimuth;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
		private System.Windows.Forms.TextBox textBoxSizeZ;
		private System.Windows.Forms.TextBox textBoxSizeX;
		private System.Windows.Forms.TextBox textBoxSizeY;
		private System.Windows.Forms.Panel panel1;
		private PreviewViewerControl previewViewerControl1;
		private SymbolListControl symbolListControl1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBox_Category;
		private System.Windows.Forms.Panel panelSave;
		private System.Windows.Forms.Panel panelPreview;
	}
}
