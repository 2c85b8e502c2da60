namespace QUARONEX.LibViewer.Forms
{
    partial class FieldCalculatorForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FieldCalculatorForm));
            this.comboBox_field = new System.Windows.Forms.ComboBox();
            this.comboBox_Operation = new System.Windows.Forms.ComboBox();
            this.comboBox_OtherField = new System.Windows.Forms.ComboBox();
            this.textBox_value = new System.Windows.Forms.TextBox();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.label_Help = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBox_field
            // 
            this.comboBox_field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_field.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_field, "comboBox_field");
            this.comboBox_field.Name = "comboBox_field";
            this.comboBox_field.DropDown += new System.EventHandler(this.comboBox_field_DropDown);
            this.comboBox_field.SelectedIndexChanged += new System.EventHandler(this.comboBox_field_SelectedIndexChanged);
            // 
            // comboBox_Operation
            // 
            this.comboBox_Operation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Operation.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_Operation, "comboBox_Operation");
            this.comboBox_Operation.Name = "comboBox_Operation";
            this.comboBox_Operation.DropDown += new System.EventHandler(this.comboBox_Operation_DropDown);
            this.comboBox_Operation.SelectedIndexChanged += new System.EventHandler(this.comboBox_Operation_SelectedIndexChanged);
            // 
            // comboBox_OtherField
            // 
            this.comboBox_OtherField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_OtherField.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_OtherField, "comboBox_OtherField");
            this.comboBox_OtherField.Name = "comboBox_OtherField";
            this.comboBox_OtherField.DropDown += new System.EventHandler(this.comboBox_OtherField_DropDown);
            // 
            // textBox_value
            // 
            resources.ApplyResources(this.textBox_value, "textBox_value");
            this.textBox_value.Name = "textBox_value";
            this.textBox_value.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.textBox_value_MouseDoubleClick);
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // button_ok
            // 
            resources.ApplyResources(this.button_ok, "button_ok");
            this.button_ok.Name = "button_ok";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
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
            // label_Help
            // 
            resources.ApplyResources(this.label_Help, "label_Help");
            this.label_Help.Name = "label_Help";
            this.label_Help.Click += new System.EventHandler(this.label_Help_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // FieldCalculatorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.label_Help);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.textBox_value);
            this.Controls.Add(this.comboBox_OtherField);
            this.Controls.Add(this.comboBox_Operation);
            this.Controls.Add(this.comboBox_field);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FieldCalculatorForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox comboBox_field;
        private System.Windows.Forms.ComboBox comboBox_Operation;
        private System.Windows.Forms.ComboBox comboBox_OtherField;
        private System.Windows.Forms.TextBox textBox_value;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Label label_Help;
        private System.Windows.Forms.Button button_cancel;
    }
}
