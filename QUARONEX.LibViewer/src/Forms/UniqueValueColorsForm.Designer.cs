namespace QUARONEX.LibViewer.Forms;

partial class UniqueValueColorsForm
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
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniqueValueColorsForm));
        tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        button_ApplyColorMap = new System.Windows.Forms.Button();
        comboBox_ColorMap = new System.Windows.Forms.ComboBox();
        panel1 = new System.Windows.Forms.Panel();
        button_recreate = new System.Windows.Forms.Button();
        button_editSelected = new System.Windows.Forms.Button();
        button_deleteSelected = new System.Windows.Forms.Button();
        btnShowHelp = new System.Windows.Forms.Button();
        dataGridView_classes = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
        colValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
        colColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
        tableLayoutPanel1.SuspendLayout();
        panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dataGridView_classes).BeginInit();
        SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
        tableLayoutPanel1.Controls.Add(button_ApplyColorMap, 2, 0);
        tableLayoutPanel1.Controls.Add(comboBox_ColorMap, 1, 0);
        tableLayoutPanel1.Controls.Add(panel1, 1, 1);
        tableLayoutPanel1.Controls.Add(button_editSelected, 1, 3);
        tableLayoutPanel1.Controls.Add(button_deleteSelected, 2, 3);
        tableLayoutPanel1.Controls.Add(btnShowHelp, 0, 3);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // button_ApplyColorMap
        // 
        resources.ApplyResources(button_ApplyColorMap, "button_ApplyColorMap");
        button_ApplyColorMap.Name = "button_ApplyColorMap";
        button_ApplyColorMap.UseVisualStyleBackColor = true;
        button_ApplyColorMap.Click += button_ApplyColorMap_Click;
        // 
        // comboBox_ColorMap
        // 
        comboBox_ColorMap.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        comboBox_ColorMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        comboBox_ColorMap.FormattingEnabled = true;
        resources.ApplyResources(comboBox_ColorMap, "comboBox_ColorMap");
        comboBox_ColorMap.Name = "comboBox_ColorMap";
        // 
        // panel1
        // 
        resources.ApplyResources(panel1, "panel1");
        panel1.Controls.Add(button_recreate);
        panel1.Name = "panel1";
        // 
        // 
        // 
        // button_recreate
        // 
        resources.ApplyResources(button_recreate, "button_recreate");
        button_recreate.Name = "button_recreate";
        button_recreate.UseVisualStyleBackColor = true;
        button_recreate.Click += button_recreate_Click;
        // 
        // button_editSelected
        // 
        resources.ApplyResources(button_editSelected, "button_editSelected");
        button_editSelected.Name = "button_editSelected";
        button_editSelected.UseVisualStyleBackColor = true;
        button_editSelected.Click += button_editSelected_Click;
        // 
        // button_deleteSelected
        // 
        resources.ApplyResources(button_deleteSelected, "button_deleteSelected");
        button_deleteSelected.Name = "button_deleteSelected";
        button_deleteSelected.UseVisualStyleBackColor = true;
        button_deleteSelected.Click += button_deleteSelected_Click;
        // 
        // 
        // 
        // btnShowHelp
        // 
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        // 
        // 
        // 
        // 
        // 
        // 
        // 
        // dataGridView_classes
        // 
        dataGridView_classes.AllowUserToAddRows = false;
        dataGridView_classes.AllowUserToDeleteRows = false;
        dataGridView_classes.AllowUserToResizeRows = false;
        resources.ApplyResources(dataGridView_classes, "dataGridView_classes");
        dataGridView_classes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridView_classes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { colValue, colName, colColor });
        dataGridView_classes.Name = "dataGridView_classes";
        dataGridView_classes.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
        dataGridView_classes.RowTemplate.Height = 36;
        dataGridView_classes.CellEndEdit += dataGridView_CellEndEdit;
        dataGridView_classes.CellMouseDoubleClick += dataGridView_classes_CellMouseDoubleClick;
        dataGridView_classes.CellPainting += dataGridView_CellPainting;
        dataGridView_classes.DataError += dataGridView_classes_DataError;
        dataGridView_classes.KeyDown += dataGridView_classes_KeyDown;
        // 
        // colValue
        // 
        colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        colValue.DataPropertyName = "Value";
        colValue.ReadOnly = true;
        resources.ApplyResources(colValue, "colValue");
        colValue.Name = "colValue";
        // 
        // colName
        // 
        colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        colName.DataPropertyName = "Name";
        resources.ApplyResources(colName, "colName");
        colName.Name = "colName";
        // 
        // colColor
        // 
        colColor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        colColor.DataPropertyName = "Color";
        colColor.FillWeight = 50F;
        resources.ApplyResources(colColor, "colColor");
        colColor.Name = "colColor";
        colColor.ReadOnly = true;
        // 
        // UniqueValueColorsForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        Controls.Add(dataGridView_classes);
        Controls.Add(tableLayoutPanel1);
        MinimizeBox = false;
        Name = "UniqueValueColorsForm";
        ShowIcon = false;
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dataGridView_classes).EndInit();
        ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.ComboBox comboBox_ColorMap;
    private System.Windows.Forms.Button button_ApplyColorMap;
    private System.Windows.Forms.Button button_deleteSelected;
    private System.Windows.Forms.Button button_recreate;
    private System.Windows.Forms.Button button_editSelected;
    private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_classes;
    private System.Windows.Forms.DataGridViewTextBoxColumn colValue;
    private System.Windows.Forms.DataGridViewTextBoxColumn colName;
    private System.Windows.Forms.DataGridViewTextBoxColumn colColor;
    private System.Windows.Forms.Button btnShowHelp;
}
