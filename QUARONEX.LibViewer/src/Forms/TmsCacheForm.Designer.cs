namespace QUARONEX.LibViewer.Forms
{
    partial class TmsCacheForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TmsCacheForm));
            this.dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.button_remove = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_close = new System.Windows.Forms.Button();
            this.buttonValidate = new System.Windows.Forms.Button();
            this.checkBoxCountFiles = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.col_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Size = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.col_Name,
            this.col_Type,
            this.col_Size});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // button_remove
            // 
            resources.ApplyResources(this.button_remove, "button_remove");
            this.button_remove.Image = ResLibViewerImages.delete;
            this.button_remove.Name = "button_remove";
            this.toolTip1.SetToolTip(this.button_remove, resources.GetString("button_remove.ToolTip"));
            this.button_remove.UseVisualStyleBackColor = true;
            this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_close
            // 
            resources.ApplyResources(this.button_close, "button_close");
            this.button_close.Name = "button_close";
            this.button_close.UseVisualStyleBackColor = true;
            this.button_close.Click += new System.EventHandler(this.button_close_Click);
            // 
            // buttonValidate
            // 
            resources.ApplyResources(this.buttonValidate, "buttonValidate");
            this.buttonValidate.Image = ResLibViewerImages.import;
            this.buttonValidate.Name = "buttonValidate";
            this.toolTip1.SetToolTip(this.buttonValidate, resources.GetString("buttonValidate.ToolTip"));
            this.buttonValidate.UseVisualStyleBackColor = true;
            this.buttonValidate.Click += new System.EventHandler(this.buttonValidate_Click);
            // 
            // checkBoxCountFiles
            // 
            resources.ApplyResources(this.checkBoxCountFiles, "checkBoxCountFiles");
            this.checkBoxCountFiles.Name = "checkBoxCountFiles";
            this.checkBoxCountFiles.UseVisualStyleBackColor = true;
            this.checkBoxCountFiles.CheckedChanged += new System.EventHandler(this.checkBoxCountFiles_CheckedChanged);
            // 
            // col_Name
            // 
            this.col_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Name.DataPropertyName = "Name";
            resources.ApplyResources(this.col_Name, "col_Name");
            this.col_Name.Name = "col_Name";
            this.col_Name.ReadOnly = true;
            // 
            // col_Type
            // 
            this.col_Type.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Type.DataPropertyName = "Type";
            this.col_Type.FillWeight = 50F;
            resources.ApplyResources(this.col_Type, "col_Type");
            this.col_Type.Name = "col_Type";
            this.col_Type.ReadOnly = true;
            // 
            // col_Size
            // 
            this.col_Size.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Size.DataPropertyName = "Size";
            this.col_Size.FillWeight = 50F;
            resources.ApplyResources(this.col_Size, "col_Size");
            this.col_Size.Name = "col_Size";
            // 
            // TmsCacheForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxCountFiles);
            this.Controls.Add(this.buttonValidate);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_remove);
            this.Controls.Add(this.dataGridView1);
            this.Name = "TmsCacheForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;
        private System.Windows.Forms.Button button_remove;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_close;
        private System.Windows.Forms.Button buttonValidate;
        private System.Windows.Forms.CheckBox checkBoxCountFiles;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Type;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Size;
    }
}
