using QUARONEX.LibGo.WinForms.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Controls
{
    partial class SubTypeDomainEditHelperUserControl
    {
        private IContainer components;
        private CheckBox checkBoxUseDisplayNames;
        private Button btnShowHelp;
        private DoubleBufferedDataGridView dataGridView_Picklist;
        private DataGridViewTextBoxColumn ColumValue;
        private DataGridViewTextBoxColumn ColumnName;
        private ComboBox comboBox1;
        private Label label1;
        private CheckBox checkBoxAddViewToDisplayName;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SubTypeDomainEditHelperUserControl));
            DataGridViewCellStyle alternatingCellStyle = new DataGridViewCellStyle();
            checkBoxUseDisplayNames = new CheckBox();
            btnShowHelp = new Button();
            dataGridView_Picklist = new DoubleBufferedDataGridView();
            ColumValue = new DataGridViewTextBoxColumn();
            ColumnName = new DataGridViewTextBoxColumn();
            comboBox1 = new ComboBox();
            label1 = new Label();
            checkBoxAddViewToDisplayName = new CheckBox();
            ((ISupportInitialize)dataGridView_Picklist).BeginInit();
            SuspendLayout();
            // 
            // checkBoxUseDisplayNames
            // 
            resources.ApplyResources(checkBoxUseDisplayNames, "checkBoxUseDisplayNames");
            checkBoxUseDisplayNames.Checked = true;
            checkBoxUseDisplayNames.CheckState = CheckState.Checked;
            checkBoxUseDisplayNames.Name = "checkBoxUseDisplayNames";
            checkBoxUseDisplayNames.UseVisualStyleBackColor = true;
            checkBoxUseDisplayNames.CheckedChanged += checkBoxUseDisplayNames_CheckedChanged;
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // dataGridView_Picklist
            // 
            dataGridView_Picklist.AllowUserToResizeRows = false;
            alternatingCellStyle.BackColor = Color.WhiteSmoke;
            dataGridView_Picklist.AlternatingRowsDefaultCellStyle = alternatingCellStyle;
            resources.ApplyResources(dataGridView_Picklist, "dataGridView_Picklist");
            dataGridView_Picklist.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView_Picklist.BackgroundColor = SystemColors.ControlLight;
            dataGridView_Picklist.BorderStyle = BorderStyle.Fixed3D;
            dataGridView_Picklist.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView_Picklist.Columns.AddRange(new DataGridViewColumn[] { ColumValue, ColumnName });
            dataGridView_Picklist.EditMode = DataGridViewEditMode.EditOnEnter;
            dataGridView_Picklist.Name = "dataGridView_Picklist";
            // 
            // ColumValue
            // 
            ColumValue.FillWeight = 25F;
            resources.ApplyResources(ColumValue, "ColumValue");
            ColumValue.Name = "ColumValue";
            // 
            // ColumnName
            // 
            ColumnName.FillWeight = 50F;
            resources.ApplyResources(ColumnName, "ColumnName");
            ColumnName.Name = "ColumnName";
            // 
            // comboBox1
            // 
            resources.ApplyResources(comboBox1, "comboBox1");
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Name = "comboBox1";
            comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // checkBoxAddViewToDisplayName
            // 
            resources.ApplyResources(checkBoxAddViewToDisplayName, "checkBoxAddViewToDisplayName");
            checkBoxAddViewToDisplayName.Checked = true;
            checkBoxAddViewToDisplayName.CheckState = CheckState.Checked;
            checkBoxAddViewToDisplayName.Name = "checkBoxAddViewToDisplayName";
            checkBoxAddViewToDisplayName.UseVisualStyleBackColor = true;
            // 
            // SubTypeDomainEditHelperUserControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(checkBoxAddViewToDisplayName);
            Controls.Add(label1);
            Controls.Add(comboBox1);
            Controls.Add(checkBoxUseDisplayNames);
            Controls.Add(btnShowHelp);
            Controls.Add(dataGridView_Picklist);
            Name = "SubTypeDomainEditHelperUserControl";
            ((ISupportInitialize)dataGridView_Picklist).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
