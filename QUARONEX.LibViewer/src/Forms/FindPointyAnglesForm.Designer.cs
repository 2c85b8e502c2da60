namespace QUARONEX.LibViewer.Forms
{
    partial class FindPointyAnglesForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindPointyAnglesForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_SelectLayer1 = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer1 = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.textBoxAngle = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button_browse = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.radioButtonConscutive = new System.Windows.Forms.RadioButton();
            this.radioButton_SameLayer = new System.Windows.Forms.RadioButton();
            this.radioButton_All = new System.Windows.Forms.RadioButton();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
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
            this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer1
            // 
            resources.ApplyResources(this.button_SelectLayer1, "button_SelectLayer1");
            this.button_SelectLayer1.Image = ResLibViewerImages.select_layer_small;
            this.button_SelectLayer1.Name = "button_SelectLayer1";
            this.button_SelectLayer1.UseVisualStyleBackColor = true;
            this.button_SelectLayer1.Click += new System.EventHandler(this.button_SelectLayer1_Click);
            // 
            // textBox_SelectedLayer1
            // 
            resources.ApplyResources(this.textBox_SelectedLayer1, "textBox_SelectedLayer1");
            this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
            this.textBox_SelectedLayer1.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // textBoxAngle
            // 
            resources.ApplyResources(this.textBoxAngle, "textBoxAngle");
            this.textBoxAngle.Name = "textBoxAngle";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // radioButtonConscutive
            // 
            resources.ApplyResources(this.radioButtonConscutive, "radioButtonConscutive");
            this.radioButtonConscutive.Checked = true;
            this.radioButtonConscutive.Name = "radioButtonConscutive";
            this.radioButtonConscutive.TabStop = true;
            this.radioButtonConscutive.UseVisualStyleBackColor = true;
            // 
            // radioButton_SameLayer
            // 
            resources.ApplyResources(this.radioButton_SameLayer, "radioButton_SameLayer");
            this.radioButton_SameLayer.Name = "radioButton_SameLayer";
            this.radioButton_SameLayer.UseVisualStyleBackColor = true;
            // 
            // radioButton_All
            // 
            resources.ApplyResources(this.radioButton_All, "radioButton_All");
            this.radioButton_All.Name = "radioButton_All";
            this.radioButton_All.UseVisualStyleBackColor = true;
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            // 
            // FindPointyAnglesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.radioButton_All);
            this.Controls.Add(this.radioButton_SameLayer);
            this.Controls.Add(this.radioButtonConscutive);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxAngle);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.textBox_SelectedLayer1);
            this.Controls.Add(this.button_SelectLayer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindPointyAnglesForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectLayer1;
        private System.Windows.Forms.TextBox textBox_SelectedLayer1;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.TextBox textBoxAngle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton radioButtonConscutive;
        private System.Windows.Forms.RadioButton radioButton_SameLayer;
        private System.Windows.Forms.RadioButton radioButton_All;
        private System.Windows.Forms.CheckBox checkBox_selected;
    }
}
