namespace QUARONEX.LibViewer.Controls
{
    partial class LookUpTableEditHelperUserControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LookUpTableEditHelperUserControl));
            button_SelectTable = new System.Windows.Forms.Button();
            textBoxTable = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            labelValueField = new System.Windows.Forms.Label();
            labelDisplayNameField = new System.Windows.Forms.Label();
            comboBox1 = new System.Windows.Forms.ComboBox();
            comboBox2 = new System.Windows.Forms.ComboBox();
            btnShowHelp = new System.Windows.Forms.Button();
            checkBoxUseDisplayNames = new System.Windows.Forms.CheckBox();
            checkBoxAddViewToDisplayName = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // button_SelectTable
            // 
            resources.ApplyResources(button_SelectTable, "button_SelectTable");
            button_SelectTable.Image = ResLibViewerImages.select_layer_small;
            button_SelectTable.Name = "button_SelectTable";
            button_SelectTable.UseVisualStyleBackColor = true;
            button_SelectTable.Click += button_SelectTable_Click;
            // 
            // textBoxTable
            // 
            resources.ApplyResources(textBoxTable, "textBoxTable");
            textBoxTable.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            textBoxTable.Name = "textBoxTable";
            textBoxTable.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // labelValueField
            // 
            resources.ApplyResources(labelValueField, "labelValueField");
            labelValueField.Name = "labelValueField";
            // 
            // labelDisplayNameField
            // 
            resources.ApplyResources(labelDisplayNameField, "labelDisplayNameField");
            labelDisplayNameField.Name = "labelDisplayNameField";
            // 
            // comboBox1
            // 
            resources.ApplyResources(comboBox1, "comboBox1");
            comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Name = "comboBox1";
            // 
            // comboBox2
            // 
            resources.ApplyResources(comboBox2, "comboBox2");
            comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            comboBox2.FormattingEnabled = true;
            comboBox2.Name = "comboBox2";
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
            // checkBoxUseDisplayNames
            // 
            resources.ApplyResources(checkBoxUseDisplayNames, "checkBoxUseDisplayNames");
            checkBoxUseDisplayNames.Checked = true;
            checkBoxUseDisplayNames.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxUseDisplayNames.Name = "checkBoxUseDisplayNames";
            checkBoxUseDisplayNames.UseVisualStyleBackColor = true;
            checkBoxUseDisplayNames.CheckedChanged += checkBoxUseDisplayNames_CheckedChanged;
            // 
            // checkBoxAddViewToDisplayName
            // 
            resources.ApplyResources(checkBoxAddViewToDisplayName, "checkBoxAddViewToDisplayName");
            checkBoxAddViewToDisplayName.Checked = true;
            checkBoxAddViewToDisplayName.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxAddViewToDisplayName.Name = "checkBoxAddViewToDisplayName";
            checkBoxAddViewToDisplayName.UseVisualStyleBackColor = true;
            // 
            // LookUpTableEditHelperUserControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(checkBoxAddViewToDisplayName);
            Controls.Add(checkBoxUseDisplayNames);
            Controls.Add(btnShowHelp);
            Controls.Add(comboBox2);
            Controls.Add(comboBox1);
            Controls.Add(labelDisplayNameField);
            Controls.Add(labelValueField);
            Controls.Add(button_SelectTable);
            Controls.Add(textBoxTable);
            Controls.Add(label2);
            Name = "LookUpTableEditHelperUserControl";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button_SelectTable;
        private System.Windows.Forms.TextBox textBoxTable;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelValueField;
        private System.Windows.Forms.Label labelDisplayNameField;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBoxUseDisplayNames;
        private System.Windows.Forms.CheckBox checkBoxAddViewToDisplayName;
    }
}
