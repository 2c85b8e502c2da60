namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    partial class LineSymbolControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineSymbolControl));
            this.splitContainer_outer = new System.Windows.Forms.SplitContainer();
            this.panel_symbols = new System.Windows.Forms.Panel();
            this.symbolListControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.SymbolListControl();
            this.splitContainer_inner = new System.Windows.Forms.SplitContainer();
            this.dataGridView_lines = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.col_Image = new System.Windows.Forms.DataGridViewImageColumn();
            this.propertyGrid_LineProperties = new System.Windows.Forms.PropertyGrid();
            this.button_downLine = new System.Windows.Forms.Button();
            this.button_addLine = new System.Windows.Forms.Button();
            this.button_upLine = new System.Windows.Forms.Button();
            this.button_deleteLine = new System.Windows.Forms.Button();
            this.panel_preview = new System.Windows.Forms.Panel();
            this.panelSave = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_Category = new System.Windows.Forms.TextBox();
            this.textBox_lineName = new System.Windows.Forms.TextBox();
            this.button_save = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox_LinePreview = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).BeginInit();
            this.splitContainer_outer.Panel1.SuspendLayout();
            this.splitContainer_outer.Panel2.SuspendLayout();
            this.splitContainer_outer.SuspendLayout();
            this.panel_symbols.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).BeginInit();
            this.splitContainer_inner.Panel1.SuspendLayout();
            this.splitContainer_inner.Panel2.SuspendLayout();
            this.splitContainer_inner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_lines)).BeginInit();
            this.panel_preview.SuspendLayout();
            this.panelSave.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_LinePreview)).BeginInit();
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
            this.splitContainer_outer.TabStop = false;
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
            this.splitContainer_inner.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer_inner.Name = "splitContainer_inner";
            // 
            // splitContainer_inner.Panel1
            // 
            this.splitContainer_inner.Panel1.Controls.Add(this.dataGridView_lines);
            this.splitContainer_inner.Panel1.Controls.Add(this.propertyGrid_LineProperties);
            this.splitContainer_inner.Panel1.Controls.Add(this.button_downLine);
            this.splitContainer_inner.Panel1.Controls.Add(this.button_addLine);
            this.splitContainer_inner.Panel1.Controls.Add(this.button_upLine);
            this.splitContainer_inner.Panel1.Controls.Add(this.button_deleteLine);
            // 
            // splitContainer_inner.Panel2
            // 
            this.splitContainer_inner.Panel2.Controls.Add(this.panel_preview);
            this.splitContainer_inner.TabStop = false;
            // 
            // dataGridView_lines
            // 
            this.dataGridView_lines.AllowUserToAddRows = false;
            this.dataGridView_lines.AllowUserToDeleteRows = false;
            this.dataGridView_lines.AllowUserToResizeColumns = false;
            this.dataGridView_lines.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView_lines, "dataGridView_lines");
            this.dataGridView_lines.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView_lines.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView_lines.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_lines.ColumnHeadersVisible = false;
            this.dataGridView_lines.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Image});
            this.dataGridView_lines.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView_lines.MultiSelect = false;
            this.dataGridView_lines.Name = "dataGridView_lines";
            this.dataGridView_lines.ReadOnly = true;
            this.dataGridView_lines.RowHeadersVisible = false;
            this.dataGridView_lines.RowTemplate.Height = 32;
            this.dataGridView_lines.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_lines.SelectionChanged += new System.EventHandler(this.dataGridView_lines_SelectionChanged);
            // 
            // col_Image
            // 
            this.col_Image.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Image.DataPropertyName = "Preview";
            resources.ApplyResources(this.col_Image, "col_Image");
            this.col_Image.Name = "col_Image";
            this.col_Image.ReadOnly = true;
            // 
            // propertyGrid_LineProperties
            // 
            resources.ApplyResources(this.propertyGrid_LineProperties, "propertyGrid_LineProperties");
            this.propertyGrid_LineProperties.Name = "propertyGrid_LineProperties";
            this.propertyGrid_LineProperties.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid_LineProperties.ToolbarVisible = false;
            // 
            // button_downLine
            // 
            resources.ApplyResources(this.button_downLine, "button_downLine");
            this.button_downLine.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Down;
            this.button_downLine.Name = "button_downLine";
            this.button_downLine.UseVisualStyleBackColor = true;
            this.button_downLine.Click += new System.EventHandler(this.button_downLine_Click);
            // 
            // button_addLine
            // 
            resources.ApplyResources(this.button_addLine, "button_addLine");
            this.button_addLine.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Plus;
            this.button_addLine.Name = "button_addLine";
            this.button_addLine.UseVisualStyleBackColor = true;
            this.button_addLine.Click += new System.EventHandler(this.button_addLine_Click);
            // 
            // button_upLine
            // 
            resources.ApplyResources(this.button_upLine, "button_upLine");
            this.button_upLine.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Up;
            this.button_upLine.Name = "button_upLine";
            this.button_upLine.UseVisualStyleBackColor = true;
            this.button_upLine.Click += new System.EventHandler(this.button_upLine_Click);
            // 
            // button_deleteLine
            // 
            resources.ApplyResources(this.button_deleteLine, "button_deleteLine");
            this.button_deleteLine.Image = global::QUARONEX.LibGo.Drawing.Vector.ResLibGoDrawingVectorImages.Minus;
            this.button_deleteLine.Name = "button_deleteLine";
            this.button_deleteLine.UseVisualStyleBackColor = true;
            this.button_deleteLine.Click += new System.EventHandler(this.button_deleteLine_Click);
            // 
            // panel_preview
            // 
            this.panel_preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_preview.Controls.Add(this.panelSave);
            this.panel_preview.Controls.Add(this.pictureBox_LinePreview);
            this.panel_preview.Controls.Add(this.label2);
            resources.ApplyResources(this.panel_preview, "panel_preview");
            this.panel_preview.Name = "panel_preview";
            // 
            // panelSave
            // 
            this.panelSave.Controls.Add(this.label1);
            this.panelSave.Controls.Add(this.textBox_Category);
            this.panelSave.Controls.Add(this.textBox_lineName);
            this.panelSave.Controls.Add(this.button_save);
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
            // textBox_lineName
            // 
            resources.ApplyResources(this.textBox_lineName, "textBox_lineName");
            this.textBox_lineName.Name = "textBox_lineName";
            this.textBox_lineName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_lineName_Validating);
            // 
            // button_save
            // 
            resources.ApplyResources(this.button_save, "button_save");
            this.button_save.Name = "button_save";
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pictureBox_LinePreview
            // 
            resources.ApplyResources(this.pictureBox_LinePreview, "pictureBox_LinePreview");
            this.pictureBox_LinePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox_LinePreview.Name = "pictureBox_LinePreview";
            this.pictureBox_LinePreview.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // LineSymbolControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.splitContainer_outer);
            this.Name = "LineSymbolControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.LineSymbolControl_Load);
            this.splitContainer_outer.Panel1.ResumeLayout(false);
            this.splitContainer_outer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).EndInit();
            this.splitContainer_outer.ResumeLayout(false);
            this.panel_symbols.ResumeLayout(false);
            this.splitContainer_inner.Panel1.ResumeLayout(false);
            this.splitContainer_inner.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).EndInit();
            this.splitContainer_inner.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_lines)).EndInit();
            this.panel_preview.ResumeLayout(false);
            this.panel_preview.PerformLayout();
            this.panelSave.ResumeLayout(false);
            this.panelSave.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_LinePreview)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button button_downLine;
        private System.Windows.Forms.Button button_upLine;
        private System.Windows.Forms.Button button_deleteLine;
        private System.Windows.Forms.Button button_addLine;
        private System.Windows.Forms.PropertyGrid propertyGrid_LineProperties;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_lines;
        private System.Windows.Forms.DataGridViewImageColumn col_Image;
        private System.Windows.Forms.PictureBox pictureBox_LinePreview;
        private System.Windows.Forms.Button button_save;
        private System.Windows.Forms.TextBox textBox_lineName;
        private System.Windows.Forms.SplitContainer splitContainer_outer;
        private System.Windows.Forms.SplitContainer splitContainer_inner;
        private System.Windows.Forms.Panel panel_preview;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel_symbols;
        private SymbolListControl symbolListControl1;
        private System.Windows.Forms.TextBox textBox_Category;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelSave;
    }
}
