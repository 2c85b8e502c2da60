namespace QUARONEX.LibViewer.Forms
{
    partial class UniqueValueSymbolsForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniqueValueSymbolsForm));
            this.dataGridView_classes = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.Class = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.button_ApplyColorMap = new System.Windows.Forms.Button();
            this.comboBox_ColorMap = new System.Windows.Forms.ComboBox();
            this.buttonReload = new System.Windows.Forms.Button();
            this.buttonImport = new System.Windows.Forms.Button();
            this.buttonExport = new System.Windows.Forms.Button();
            this.buttonAddNew = new System.Windows.Forms.Button();
            this.button_deleteSelected = new System.Windows.Forms.Button();
            this.button_editSelected = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_classes)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView_classes
            // 
            this.dataGridView_classes.AllowUserToAddRows = false;
            this.dataGridView_classes.AllowUserToDeleteRows = false;
            this.dataGridView_classes.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView_classes, "dataGridView_classes");
            this.dataGridView_classes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_classes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Class,
            this.colName});
            this.dataGridView_classes.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView_classes.Name = "dataGridView_classes";
            this.dataGridView_classes.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView_classes.RowTemplate.Height = 36;
            this.dataGridView_classes.TabStop = false;
            this.dataGridView_classes.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_classes_CellEndEdit);
            this.dataGridView_classes.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_classes_CellMouseDoubleClick);
            this.dataGridView_classes.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_classes_CellPainting);
            this.dataGridView_classes.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_classes_CellValidating);
            this.dataGridView_classes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_classes_KeyDown);
            // 
            // Class
            // 
            this.Class.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Class.DataPropertyName = "Value";
            resources.ApplyResources(this.Class, "Class");
            this.Class.Name = "Class";
            // 
            // colName
            // 
            this.colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colName.DataPropertyName = "Name";
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.button_ApplyColorMap, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.comboBox_ColorMap, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonReload, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.buttonImport, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.buttonExport, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.buttonAddNew, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.button_deleteSelected, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.button_editSelected, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.btnShowHelp, 0, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // button_ApplyColorMap
            // 
            resources.ApplyResources(this.button_ApplyColorMap, "button_ApplyColorMap");
            this.button_ApplyColorMap.Name = "button_ApplyColorMap";
            this.button_ApplyColorMap.UseVisualStyleBackColor = true;
            this.button_ApplyColorMap.Click += new System.EventHandler(this.button_ApplyColorMap_Click);
            // 
            // comboBox_ColorMap
            // 
            this.comboBox_ColorMap.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox_ColorMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ColorMap.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_ColorMap, "comboBox_ColorMap");
            this.comboBox_ColorMap.Name = "comboBox_ColorMap";
            // 
            // buttonReload
            // 
            resources.ApplyResources(this.buttonReload, "buttonReload");
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.UseVisualStyleBackColor = true;
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // buttonImport
            // 
            resources.ApplyResources(this.buttonImport, "buttonImport");
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonExport
            // 
            resources.ApplyResources(this.buttonExport, "buttonExport");
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
            // 
            // buttonAddNew
            // 
            resources.ApplyResources(this.buttonAddNew, "buttonAddNew");
            this.buttonAddNew.Name = "buttonAddNew";
            this.buttonAddNew.UseVisualStyleBackColor = true;
            this.buttonAddNew.Click += new System.EventHandler(this.buttonAddNew_Click);
            // 
            // button_deleteSelected
            // 
            resources.ApplyResources(this.button_deleteSelected, "button_deleteSelected");
            this.button_deleteSelected.Name = "button_deleteSelected";
            this.button_deleteSelected.UseVisualStyleBackColor = true;
            this.button_deleteSelected.Click += new System.EventHandler(this.button_deleteSelected_Click);
            // 
            // button_editSelected
            // 
            resources.ApplyResources(this.button_editSelected, "button_editSelected");
            this.button_editSelected.Name = "button_editSelected";
            this.button_editSelected.UseVisualStyleBackColor = true;
            this.button_editSelected.Click += new System.EventHandler(this.button_editSelected_Click);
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
            // UniqueValueSymbolsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView_classes);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UniqueValueSymbolsForm";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_classes)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_classes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button button_ApplyColorMap;
        private System.Windows.Forms.ComboBox comboBox_ColorMap;
        private System.Windows.Forms.Button buttonReload;
        private System.Windows.Forms.Button button_deleteSelected;
        private System.Windows.Forms.Button buttonImport;
        private System.Windows.Forms.Button buttonExport;
        private System.Windows.Forms.Button button_editSelected;
        private System.Windows.Forms.Button buttonAddNew;
        private System.Windows.Forms.DataGridViewTextBoxColumn Class;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.Button btnShowHelp;
    }
}
