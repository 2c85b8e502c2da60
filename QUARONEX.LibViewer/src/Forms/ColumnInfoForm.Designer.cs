namespace QUARONEX.LibViewer.Forms
{
    partial class ColumnInfoForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnInfoForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.button_add = new System.Windows.Forms.Button();
            this.button_edit = new System.Windows.Forms.Button();
            this.button_remove = new System.Windows.Forms.Button();
            this.button_export = new System.Windows.Forms.Button();
            this.button_import = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_close = new System.Windows.Forms.Button();
            this.checkBox_UseDisplayNames = new System.Windows.Forms.CheckBox();
            this.buttonValidate = new System.Windows.Forms.Button();
            this.col_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_DataType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Helper = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.col_Locked = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCanValidate = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            this.col_DataType,
            this.col_Helper,
            this.col_Locked,
            this.ColumnCanValidate});
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDoubleClick);
            this.dataGridView1.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            // 
            // button_add
            // 
            resources.ApplyResources(this.button_add, "button_add");
            this.button_add.Image = ResLibViewerImages.add;
            this.button_add.Name = "button_add";
            this.button_add.UseVisualStyleBackColor = true;
            this.button_add.Click += new System.EventHandler(this.button_add_Click);
            // 
            // button_edit
            // 
            resources.ApplyResources(this.button_edit, "button_edit");
            this.button_edit.Image = ResLibViewerImages.table;
            this.button_edit.Name = "button_edit";
            this.button_edit.UseVisualStyleBackColor = true;
            this.button_edit.Click += new System.EventHandler(this.button_edit_Click);
            // 
            // button_remove
            // 
            resources.ApplyResources(this.button_remove, "button_remove");
            this.button_remove.Image = ResLibViewerImages.Minus;
            this.button_remove.Name = "button_remove";
            this.button_remove.UseVisualStyleBackColor = true;
            this.button_remove.Click += new System.EventHandler(this.button_remove_Click);
            // 
            // button_export
            // 
            resources.ApplyResources(this.button_export, "button_export");
            this.button_export.Name = "button_export";
            this.button_export.UseVisualStyleBackColor = true;
            this.button_export.Click += new System.EventHandler(this.button_export_Click);
            // 
            // button_import
            // 
            resources.ApplyResources(this.button_import, "button_import");
            this.button_import.Name = "button_import";
            this.button_import.UseVisualStyleBackColor = true;
            this.button_import.Click += new System.EventHandler(this.button_import_Click);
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
            // checkBox_UseDisplayNames
            // 
            resources.ApplyResources(this.checkBox_UseDisplayNames, "checkBox_UseDisplayNames");
            this.checkBox_UseDisplayNames.Name = "checkBox_UseDisplayNames";
            this.checkBox_UseDisplayNames.UseVisualStyleBackColor = true;
            this.checkBox_UseDisplayNames.CheckedChanged += new System.EventHandler(this.checkBox_UseDisplayNames_CheckedChanged);
            // 
            // buttonValidate
            // 
            resources.ApplyResources(this.buttonValidate, "buttonValidate");
            this.buttonValidate.Image = ResLibViewerImages.check;
            this.buttonValidate.Name = "buttonValidate";
            this.buttonValidate.UseVisualStyleBackColor = true;
            this.buttonValidate.Click += new System.EventHandler(this.buttonValidate_Click);
            // 
            // col_Name
            // 
            this.col_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Name.DataPropertyName = "Name";
            resources.ApplyResources(this.col_Name, "col_Name");
            this.col_Name.Name = "col_Name";
            this.col_Name.ReadOnly = true;
            // 
            // col_DataType
            // 
            this.col_DataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_DataType.DataPropertyName = "DataType";
            this.col_DataType.FillWeight = 70F;
            resources.ApplyResources(this.col_DataType, "col_DataType");
            this.col_DataType.Name = "col_DataType";
            this.col_DataType.ReadOnly = true;
            // 
            // col_Helper
            // 
            this.col_Helper.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.col_Helper.DataPropertyName = "Helper";
            resources.ApplyResources(this.col_Helper, "col_Helper");
            this.col_Helper.Name = "col_Helper";
            this.col_Helper.ReadOnly = true;
            // 
            // col_Locked
            // 
            this.col_Locked.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.col_Locked.DataPropertyName = "LockedStr";
            resources.ApplyResources(this.col_Locked, "col_Locked");
            this.col_Locked.Name = "col_Locked";
            this.col_Locked.ReadOnly = true;
            // 
            // ColumnCanValidate
            // 
            this.ColumnCanValidate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.ColumnCanValidate.DataPropertyName = "CanValidate";
            resources.ApplyResources(this.ColumnCanValidate, "ColumnCanValidate");
            this.ColumnCanValidate.Name = "ColumnCanValidate";
            this.ColumnCanValidate.ReadOnly = true;
            // 
            // ColumnInfoForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonValidate);
            this.Controls.Add(this.checkBox_UseDisplayNames);
            this.Controls.Add(this.button_close);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_import);
            this.Controls.Add(this.button_export);
            this.Controls.Add(this.button_remove);
            this.Controls.Add(this.button_edit);
            this.Controls.Add(this.button_add);
            this.Controls.Add(this.dataGridView1);
            this.Name = "ColumnInfoForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button button_add;
        private System.Windows.Forms.Button button_edit;
        private System.Windows.Forms.Button button_remove;
        private System.Windows.Forms.Button button_export;
        private System.Windows.Forms.Button button_import;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_close;
        private System.Windows.Forms.CheckBox checkBox_UseDisplayNames;
        private System.Windows.Forms.Button buttonValidate;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Name;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_DataType;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Helper;
        private System.Windows.Forms.DataGridViewTextBoxColumn col_Locked;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCanValidate;
    }
}
