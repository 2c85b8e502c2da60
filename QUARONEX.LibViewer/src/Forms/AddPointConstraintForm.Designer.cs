namespace QUARONEX.LibViewer.Forms
{
    using QUARONEX.LibGo.WinForms.Helpers;

    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    partial class AddPointConstraintForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        { 
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPointConstraintForm));
            textBox_x = new TextBox();
            button_ok = new Button();
            textBox_y = new TextBox();
            label1 = new Label();
            label2 = new Label();
            btnShowHelp = new System.Windows.Forms.Button();
            this.radioButtonLengthAngle = new System.Windows.Forms.RadioButton();
            this.radioButtonPosition = new System.Windows.Forms.RadioButton();
            this.panel_position = new System.Windows.Forms.Panel();
            this.panel_LengthAngle = new System.Windows.Forms.Panel();
            this.checkBox_relative = new System.Windows.Forms.CheckBox();
            this.textBox_length = new System.Windows.Forms.TextBox();
            this.textBox_angle = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelPosition = new System.Windows.Forms.Label();
            this.panel_position.SuspendLayout();
            this.panel_LengthAngle.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox_x
            // 
            resources.ApplyResources(this.textBox_x, "textBox_x");
            this.textBox_x.Name = "textBox_x";
            // 
            // button_ok
            // 
            resources.ApplyResources(this.button_ok, "button_ok");
            this.button_ok.Name = "button_ok";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // textBox_y
            // 
            resources.ApplyResources(this.textBox_y, "textBox_y");
            this.textBox_y.Name = "textBox_y";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // radioButtonLengthAngle
            // 
            resources.ApplyResources(this.radioButtonLengthAngle, "radioButtonLengthAngle");
            this.radioButtonLengthAngle.Name = "radioButtonLengthAngle";
            this.radioButtonLengthAngle.TabStop = true;
            this.radioButtonLengthAngle.UseVisualStyleBackColor = true;
            this.radioButtonLengthAngle.CheckedChanged += new System.EventHandler(this.radioButtonLengthAngle_CheckedChanged);
            // 
            // radioButtonPosition
            // 
            resources.ApplyResources(this.radioButtonPosition, "radioButtonPosition");
            this.radioButtonPosition.Name = "radioButtonPosition";
            this.radioButtonPosition.TabStop = true;
            this.radioButtonPosition.UseVisualStyleBackColor = true;
            this.radioButtonPosition.CheckedChanged += new System.EventHandler(this.radioButtonLengthAngle_CheckedChanged);
            // 
            // panel_position
            // 
            this.panel_position.Controls.Add(this.textBox_x);
            this.panel_position.Controls.Add(this.textBox_y);
            this.panel_position.Controls.Add(this.label1);
            this.panel_position.Controls.Add(this.label2);
            resources.ApplyResources(this.panel_position, "panel_position");
            this.panel_position.Name = "panel_position";
            // 
            // panel_LengthAngle
            // 
            this.panel_LengthAngle.Controls.Add(this.checkBox_relative);
            this.panel_LengthAngle.Controls.Add(this.textBox_length);
            this.panel_LengthAngle.Controls.Add(this.textBox_angle);
            this.panel_LengthAngle.Controls.Add(this.label4);
            this.panel_LengthAngle.Controls.Add(this.label5);
            resources.ApplyResources(this.panel_LengthAngle, "panel_LengthAngle");
            this.panel_LengthAngle.Name = "panel_LengthAngle";
            // 
            // checkBox_relative
            // 
            resources.ApplyResources(this.checkBox_relative, "checkBox_relative");
            this.checkBox_relative.Name = "checkBox_relative";
            this.checkBox_relative.UseVisualStyleBackColor = true;
            // 
            // textBox_length
            // 
            resources.ApplyResources(this.textBox_length, "textBox_length");
            this.textBox_length.Name = "textBox_length";
            // 
            // textBox_angle
            // 
            resources.ApplyResources(this.textBox_angle, "textBox_angle");
            this.textBox_angle.Name = "textBox_angle";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // labelPosition
            // 
            resources.ApplyResources(this.labelPosition, "labelPosition");
            this.labelPosition.Name = "labelPosition";
            // 
            // AddPointConstraintForm
            // 
            this.AcceptButton = this.button_ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.radioButtonPosition);
            this.Controls.Add(this.radioButtonLengthAngle);
            this.Controls.Add(btnShowHelp);
            this.Controls.Add(button_ok);
            this.Controls.Add(this.panel_LengthAngle);
            this.Controls.Add(this.panel_position);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddPointConstraintForm";
            this.panel_position.ResumeLayout(false);
            this.panel_position.PerformLayout();
            this.panel_LengthAngle.ResumeLayout(false);
            this.panel_LengthAngle.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Label label1;
        private TextBox textBox_y;
        private TextBox textBox_x;
        private Button button_ok;
        private Label label2;
        private Button btnShowHelp;
        private RadioButton radioButtonLengthAngle;
        private RadioButton radioButtonPosition;
        private Panel panel_position;
        private Panel panel_LengthAngle;
        private Label label5;
        private CheckBox checkBox_relative;
        private TextBox textBox_length;
        private TextBox textBox_angle;
        private Label label4;
        private Label labelPosition;
    }
}
