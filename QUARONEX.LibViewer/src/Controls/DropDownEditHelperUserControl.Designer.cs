namespace QUARONEX.LibViewer.Controls
{
    partial class DropDownEditHelperUserControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownEditHelperUserControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.buttonMoveDown = new System.Windows.Forms.Button();
            this.buttonMoveUp = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.checkBoxUseDisplayNames = new System.Windows.Forms.CheckBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.dataGridView_Picklist = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.ColumValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnCondition = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.checkBoxExclusive = new System.Windows.Forms.CheckBox();
            this.buttonPaste = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxAddExistingValues = new System.Windows.Forms.CheckBox();
            this.checkBoxAddViewToDisplayName = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Picklist)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonMoveDown
            // 
            resources.ApplyResources(this.buttonMoveDown, "buttonMoveDown");
            this.buttonMoveDown.Image = ResLibViewerImages.Down;
            this.buttonMoveDown.Name = "buttonMoveDown";
            this.toolTip1.SetToolTip(this.buttonMoveDown, resources.GetString("buttonMoveDown.ToolTip"));
            this.buttonMoveDown.UseVisualStyleBackColor = true;
            this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
            // 
            // buttonMoveUp
            // 
            resources.ApplyResources(this.buttonMoveUp, "buttonMoveUp");
            this.buttonMoveUp.Image = ResLibViewerImages.Up;
            this.buttonMoveUp.Name = "buttonMoveUp";
            this.toolTip1.SetToolTip(this.buttonMoveUp, resources.GetString("buttonMoveUp.ToolTip"));
            this.buttonMoveUp.UseVisualStyleBackColor = true;
            this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Image = ResLibViewerImages.delete;
            this.buttonDelete.Name = "buttonDelete";
            this.toolTip1.SetToolTip(this.buttonDelete, resources.GetString("buttonDelete.ToolTip"));
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // checkBoxUseDisplayNames
            // 
            resources.ApplyResources(this.checkBoxUseDisplayNames, "checkBoxUseDisplayNames");
            this.checkBoxUseDisplayNames.Checked = true;
            this.checkBoxUseDisplayNames.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseDisplayNames.Name = "checkBoxUseDisplayNames";
            this.checkBoxUseDisplayNames.UseVisualStyleBackColor = true;
            this.checkBoxUseDisplayNames.CheckedChanged += new System.EventHandler(this.checkBoxUseDisplayNames_CheckedChanged);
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
            // dataGridView_Picklist
            // 
            this.dataGridView_Picklist.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridView_Picklist.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridView_Picklist, "dataGridView_Picklist");
            this.dataGridView_Picklist.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView_Picklist.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView_Picklist.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView_Picklist.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_Picklist.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumValue,
            this.ColumnName,
            this.ColumnCondition});
            this.dataGridView_Picklist.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView_Picklist.Name = "dataGridView_Picklist";
            this.dataGridView_Picklist.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_Picklist_CellEndEdit);
            this.dataGridView_Picklist.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_Picklist_CellMouseDoubleClick);
            this.dataGridView_Picklist.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_Picklist_DataError);
            this.dataGridView_Picklist.SelectionChanged += new System.EventHandler(this.dataGridView_Picklist_SelectionChanged);
            // 
            // ColumValue
            // 
            this.ColumValue.FillWeight = 25F;
            resources.ApplyResources(this.ColumValue, "ColumValue");
            this.ColumValue.Name = "ColumValue";
            // 
            // ColumnName
            // 
            this.ColumnName.FillWeight = 50F;
            resources.ApplyResources(this.ColumnName, "ColumnName");
            this.ColumnName.Name = "ColumnName";
            // 
            // ColumnCondition
            // 
            resources.ApplyResources(this.ColumnCondition, "ColumnCondition");
            this.ColumnCondition.Name = "ColumnCondition";
            // 
            // checkBoxExclusive
            // 
            resources.ApplyResources(this.checkBoxExclusive, "checkBoxExclusive");
            this.checkBoxExclusive.Name = "checkBoxExclusive";
            this.checkBoxExclusive.UseVisualStyleBackColor = true;
            this.checkBoxExclusive.CheckedChanged += new System.EventHandler(this.checkBoxExclusive_CheckedChanged);
            // 
            // buttonPaste
            // 
            resources.ApplyResources(this.buttonPaste, "buttonPaste");
            this.buttonPaste.Image = ResLibViewerImages.clipboard;
            this.buttonPaste.Name = "buttonPaste";
            this.toolTip1.SetToolTip(this.buttonPaste, resources.GetString("buttonPaste.ToolTip"));
            this.buttonPaste.UseVisualStyleBackColor = true;
            this.buttonPaste.Click += new System.EventHandler(this.buttonPaste_Click);
            // 
            // checkBoxAddExistingValues
            // 
            resources.ApplyResources(this.checkBoxAddExistingValues, "checkBoxAddExistingValues");
            this.checkBoxAddExistingValues.Name = "checkBoxAddExistingValues";
            this.checkBoxAddExistingValues.UseVisualStyleBackColor = true;
            // 
            // checkBoxAddViewToDisplayName
            // 
            resources.ApplyResources(this.checkBoxAddViewToDisplayName, "checkBoxAddViewToDisplayName");
            this.checkBoxAddViewToDisplayName.Checked = true;
            this.checkBoxAddViewToDisplayName.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAddViewToDisplayName.Name = "checkBoxAddViewToDisplayName";
            this.checkBoxAddViewToDisplayName.UseVisualStyleBackColor = true;
            // 
            // DropDownEditHelperUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxAddViewToDisplayName);
            this.Controls.Add(this.checkBoxAddExistingValues);
            this.Controls.Add(this.buttonPaste);
            this.Controls.Add(this.checkBoxExclusive);
            this.Controls.Add(this.buttonMoveDown);
            this.Controls.Add(this.buttonMoveUp);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.checkBoxUseDisplayNames);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.dataGridView_Picklist);
            this.Name = "DropDownEditHelperUserControl";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_Picklist)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonMoveDown;
        private System.Windows.Forms.Button buttonMoveUp;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.CheckBox checkBoxUseDisplayNames;
        private System.Windows.Forms.Button btnShowHelp;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_Picklist;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnCondition;
        private System.Windows.Forms.CheckBox checkBoxExclusive;
        private System.Windows.Forms.Button buttonPaste;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox checkBoxAddExistingValues;
        private System.Windows.Forms.CheckBox checkBoxAddViewToDisplayName;
    }
}
