namespace QUARONEX.LibViewer.Forms
{
    partial class DissolveForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DissolveForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer = new System.Windows.Forms.TextBox();
            this.label_dissolveFields = new System.Windows.Forms.Label();
            this.labelStatsFields = new System.Windows.Forms.Label();
            this.button_AddStatisticsField = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox_Output = new System.Windows.Forms.TextBox();
            this.button_BrowseOutput = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBox_PreventMultiParts = new System.Windows.Forms.CheckBox();
            this.button_RemoveStatisticsField = new System.Windows.Forms.Button();
            this.dataGridViewStatsFields = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.Column_Field = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Operation = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.button_inv = new System.Windows.Forms.Button();
            this.button_none = new System.Windows.Forms.Button();
            this.button_all = new System.Windows.Forms.Button();
            this.checkedListBoxDissolveFields = new QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.checkBoxAddOperationName = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewStatsFields)).BeginInit();
            this.SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // textBox_SelectedLayer
            // 
            resources.ApplyResources(this.textBox_SelectedLayer, "textBox_SelectedLayer");
            this.textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
            this.textBox_SelectedLayer.ReadOnly = true;
            // 
            // label_dissolveFields
            // 
            resources.ApplyResources(this.label_dissolveFields, "label_dissolveFields");
            this.label_dissolveFields.Name = "label_dissolveFields";
            // 
            // labelStatsFields
            // 
            resources.ApplyResources(this.labelStatsFields, "labelStatsFields");
            this.labelStatsFields.Name = "labelStatsFields";
            // 
            // button_AddStatisticsField
            // 
            resources.ApplyResources(this.button_AddStatisticsField, "button_AddStatisticsField");
            this.button_AddStatisticsField.Name = "button_AddStatisticsField";
            this.button_AddStatisticsField.UseVisualStyleBackColor = true;
            this.button_AddStatisticsField.Click += new System.EventHandler(this.button_AddStatisticsField_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBox_Output
            // 
            resources.ApplyResources(this.textBox_Output, "textBox_Output");
            this.textBox_Output.Name = "textBox_Output";
            // 
            // button_BrowseOutput
            // 
            resources.ApplyResources(this.button_BrowseOutput, "button_BrowseOutput");
            this.button_BrowseOutput.Name = "button_BrowseOutput";
            this.button_BrowseOutput.UseVisualStyleBackColor = true;
            this.button_BrowseOutput.Click += new System.EventHandler(this.button_BrowseOutput_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // checkBox_PreventMultiParts
            // 
            resources.ApplyResources(this.checkBox_PreventMultiParts, "checkBox_PreventMultiParts");
            this.checkBox_PreventMultiParts.Checked = true;
            this.checkBox_PreventMultiParts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_PreventMultiParts.Name = "checkBox_PreventMultiParts";
            this.checkBox_PreventMultiParts.UseVisualStyleBackColor = true;
            // 
            // button_RemoveStatisticsField
            // 
            resources.ApplyResources(this.button_RemoveStatisticsField, "button_RemoveStatisticsField");
            this.button_RemoveStatisticsField.Name = "button_RemoveStatisticsField";
            this.button_RemoveStatisticsField.UseVisualStyleBackColor = true;
            this.button_RemoveStatisticsField.Click += new System.EventHandler(this.button_RemoveStatisticsField_Click);
            // 
            // dataGridViewStatsFields
            // 
            this.dataGridViewStatsFields.AllowUserToAddRows = false;
            this.dataGridViewStatsFields.AllowUserToOrderColumns = true;
            this.dataGridViewStatsFields.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridViewStatsFields, "dataGridViewStatsFields");
            this.dataGridViewStatsFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewStatsFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Field,
            this.Column_Operation});
            this.dataGridViewStatsFields.Name = "dataGridViewStatsFields";
            this.dataGridViewStatsFields.RowHeadersVisible = false;
            this.dataGridViewStatsFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // Column_Field
            // 
            this.Column_Field.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column_Field, "Column_Field");
            this.Column_Field.Name = "Column_Field";
            this.Column_Field.ReadOnly = true;
            // 
            // Column_Operation
            // 
            this.Column_Operation.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column_Operation, "Column_Operation");
            this.Column_Operation.Name = "Column_Operation";
            // 
            // button_inv
            // 
            resources.ApplyResources(this.button_inv, "button_inv");
            this.button_inv.Name = "button_inv";
            this.button_inv.UseVisualStyleBackColor = true;
            this.button_inv.Click += new System.EventHandler(this.button_inv_Click);
            // 
            // button_none
            // 
            resources.ApplyResources(this.button_none, "button_none");
            this.button_none.Name = "button_none";
            this.button_none.UseVisualStyleBackColor = true;
            this.button_none.Click += new System.EventHandler(this.button_none_Click);
            // 
            // button_all
            // 
            resources.ApplyResources(this.button_all, "button_all");
            this.button_all.Name = "button_all";
            this.button_all.UseVisualStyleBackColor = true;
            this.button_all.Click += new System.EventHandler(this.button_all_Click);
            // 
            // checkedListBoxDissolveFields
            // 
            resources.ApplyResources(this.checkedListBoxDissolveFields, "checkedListBoxDissolveFields");
            this.checkedListBoxDissolveFields.CheckOnClick = true;
            this.checkedListBoxDissolveFields.FormattingEnabled = true;
            this.checkedListBoxDissolveFields.Name = "checkedListBoxDissolveFields";
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // checkBoxAddOperationName
            // 
            resources.ApplyResources(this.checkBoxAddOperationName, "checkBoxAddOperationName");
            this.checkBoxAddOperationName.Name = "checkBoxAddOperationName";
            this.checkBoxAddOperationName.UseVisualStyleBackColor = true;
            // 
            // DissolveForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxAddOperationName);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.button_inv);
            this.Controls.Add(this.button_none);
            this.Controls.Add(this.button_all);
            this.Controls.Add(this.checkedListBoxDissolveFields);
            this.Controls.Add(this.dataGridViewStatsFields);
            this.Controls.Add(this.button_RemoveStatisticsField);
            this.Controls.Add(this.checkBox_PreventMultiParts);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_BrowseOutput);
            this.Controls.Add(this.textBox_Output);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_AddStatisticsField);
            this.Controls.Add(this.labelStatsFields);
            this.Controls.Add(this.label_dissolveFields);
            this.Controls.Add(this.textBox_SelectedLayer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DissolveForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewStatsFields)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_SelectedLayer;
        private System.Windows.Forms.Label label_dissolveFields;
        private System.Windows.Forms.Label labelStatsFields;
        private System.Windows.Forms.Button button_AddStatisticsField;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_Output;
        private System.Windows.Forms.Button button_BrowseOutput;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBox_PreventMultiParts;
        private System.Windows.Forms.Button button_RemoveStatisticsField;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridViewStatsFields;
        private System.Windows.Forms.Button button_inv;
        private System.Windows.Forms.Button button_none;
        private System.Windows.Forms.Button button_all;
        private QUARONEX.LibGo.WinForms.Controls.CheckedListBoxEx checkedListBoxDissolveFields;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.CheckBox checkBoxAddOperationName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_Field;
        private System.Windows.Forms.DataGridViewComboBoxColumn Column_Operation;
    }
}
