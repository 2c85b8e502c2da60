namespace QUARONEX.LibViewer.Forms;

partial class ColumnHelpersForm
{
    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnHelpersForm));
        dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
        col_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
        col_DataType = new System.Windows.Forms.DataGridViewTextBoxColumn();
        col_Helper = new System.Windows.Forms.DataGridViewTextBoxColumn();
        ColumnCanValidate = new System.Windows.Forms.DataGridViewTextBoxColumn();
        button_edit = new System.Windows.Forms.Button();
        button_export = new System.Windows.Forms.Button();
        button_import = new System.Windows.Forms.Button();
        btnShowHelp = new System.Windows.Forms.Button();
        button_close = new System.Windows.Forms.Button();
        checkBox_UseDisplayNames = new System.Windows.Forms.CheckBox();
        buttonValidate = new System.Windows.Forms.Button();
        toolTip1 = new System.Windows.Forms.ToolTip(components);
        buttonRemove = new System.Windows.Forms.Button();
        buttonApplyAutoValues = new System.Windows.Forms.Button();
        checkBoxAddValueToDisplayName = new System.Windows.Forms.CheckBox();
        ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
        SuspendLayout();
        // 
        // dataGridView1
        // 
        dataGridView1.AllowUserToAddRows = false;
        dataGridView1.AllowUserToResizeRows = false;
        resources.ApplyResources(dataGridView1, "dataGridView1");
        dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { col_Name, col_DataType, col_Helper, ColumnCanValidate });
        dataGridView1.Name = "dataGridView1";
        dataGridView1.RowHeadersVisible = false;
        dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        dataGridView1.CellMouseDoubleClick += dataGridView1_CellMouseDoubleClick;
        dataGridView1.SelectionChanged += dataGridView1_SelectionChanged;
        // 
        // col_Name
        // 
        col_Name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        col_Name.DataPropertyName = "Name";
        resources.ApplyResources(col_Name, "col_Name");
        col_Name.Name = "col_Name";
        col_Name.ReadOnly = true;
        // 
        // col_DataType
        // 
        col_DataType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        col_DataType.DataPropertyName = "DataType";
        col_DataType.FillWeight = 70F;
        resources.ApplyResources(col_DataType, "col_DataType");
        col_DataType.Name = "col_DataType";
        col_DataType.ReadOnly = true;
        // 
        // col_Helper
        // 
        col_Helper.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        col_Helper.DataPropertyName = "Helper";
        col_Helper.FillWeight = 200F;
        resources.ApplyResources(col_Helper, "col_Helper");
        col_Helper.Name = "col_Helper";
        col_Helper.ReadOnly = true;
        // 
        // ColumnCanValidate
        // 
        ColumnCanValidate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
        ColumnCanValidate.DataPropertyName = "CanValidate";
        resources.ApplyResources(ColumnCanValidate, "ColumnCanValidate");
        ColumnCanValidate.Name = "ColumnCanValidate";
        ColumnCanValidate.ReadOnly = true;
        // 
        // button_edit
        // 
        resources.ApplyResources(button_edit, "button_edit");
        button_edit.Image = ResLibViewerImages.settings;
        button_edit.Name = "button_edit";
        toolTip1.SetToolTip(button_edit, resources.GetString("button_edit.ToolTip"));
        button_edit.UseVisualStyleBackColor = true;
        button_edit.Click += button_edit_Click;
        // 
        // button_export
        // 
        resources.ApplyResources(button_export, "button_export");
        button_export.Image = ResLibViewerImages.export;
        button_export.Name = "button_export";
        toolTip1.SetToolTip(button_export, resources.GetString("button_export.ToolTip"));
        button_export.UseVisualStyleBackColor = true;
        button_export.Click += button_export_Click;
        // 
        // button_import
        // 
        resources.ApplyResources(button_import, "button_import");
        button_import.Image = ResLibViewerImages.import;
        button_import.Name = "button_import";
        toolTip1.SetToolTip(button_import, resources.GetString("button_import.ToolTip"));
        button_import.UseVisualStyleBackColor = true;
        button_import.Click += button_import_Click;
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
        // button_close
        // 
        resources.ApplyResources(button_close, "button_close");
        button_close.Name = "button_close";
        button_close.UseVisualStyleBackColor = true;
        button_close.Click += button_close_Click;
        // 
        // checkBox_UseDisplayNames
        // 
        resources.ApplyResources(checkBox_UseDisplayNames, "checkBox_UseDisplayNames");
        checkBox_UseDisplayNames.Name = "checkBox_UseDisplayNames";
        checkBox_UseDisplayNames.UseVisualStyleBackColor = true;
        checkBox_UseDisplayNames.CheckedChanged += checkBox_UseDisplayNames_CheckedChanged;
        // 
        // buttonValidate
        // 
        resources.ApplyResources(buttonValidate, "buttonValidate");
        buttonValidate.Image = ResLibViewerImages.check;
        buttonValidate.Name = "buttonValidate";
        toolTip1.SetToolTip(buttonValidate, resources.GetString("buttonValidate.ToolTip"));
        buttonValidate.UseVisualStyleBackColor = true;
        buttonValidate.Click += buttonValidate_Click;
        // 
        // buttonRemove
        // 
        resources.ApplyResources(buttonRemove, "buttonRemove");
        buttonRemove.Image = ResLibViewerImages.delete;
        buttonRemove.Name = "buttonRemove";
        toolTip1.SetToolTip(buttonRemove, resources.GetString("buttonRemove.ToolTip"));
        buttonRemove.UseVisualStyleBackColor = true;
        buttonRemove.Click += buttonRemove_Click;
        // 
        // buttonApplyAutoValues
        // 
        resources.ApplyResources(buttonApplyAutoValues, "buttonApplyAutoValues");
        buttonApplyAutoValues.Image = ResLibViewerImages.processing;
        buttonApplyAutoValues.Name = "buttonApplyAutoValues";
        toolTip1.SetToolTip(buttonApplyAutoValues, resources.GetString("buttonApplyAutoValues.ToolTip"));
        buttonApplyAutoValues.UseVisualStyleBackColor = true;
        buttonApplyAutoValues.Click += buttonApplyAutoValues_Click;
        // 
        // checkBoxAddValueToDisplayName
        // 
        resources.ApplyResources(checkBoxAddValueToDisplayName, "checkBoxAddValueToDisplayName");
        checkBoxAddValueToDisplayName.Name = "checkBoxAddValueToDisplayName";
        checkBoxAddValueToDisplayName.UseVisualStyleBackColor = true;
        checkBoxAddValueToDisplayName.CheckedChanged += checkBoxAddValueToDisplayName_CheckedChanged;
        // 
        // ColumnHelpersForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        Controls.Add(checkBoxAddValueToDisplayName);
        Controls.Add(buttonApplyAutoValues);
        Controls.Add(buttonRemove);
        Controls.Add(buttonValidate);
        Controls.Add(checkBox_UseDisplayNames);
        Controls.Add(btnShowHelp);
        Controls.Add(button_import);
        Controls.Add(button_export);
        Controls.Add(button_edit);
        Controls.Add(button_close);
        Controls.Add(dataGridView1);
        Name = "ColumnHelpersForm";
        ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;
    private System.Windows.Forms.Button button_edit;
    private System.Windows.Forms.Button button_export;
    private System.Windows.Forms.Button button_import;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_close;
    private System.Windows.Forms.CheckBox checkBox_UseDisplayNames;
    private System.Windows.Forms.Button buttonValidate;
    private System.Windows.Forms.DataGridViewTextBoxColumn col_Name;
    private System.Windows.Forms.DataGridViewTextBoxColumn col_DataType;
    private System.Windows.Forms.DataGridViewTextBoxColumn col_Helper;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCanValidate;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.Button buttonRemove;
    private System.Windows.Forms.Button buttonApplyAutoValues;
    private System.Windows.Forms.CheckBox checkBoxAddValueToDisplayName;
}
