namespace QUARONEX.LibViewer.Forms
{
    partial class GetLayerExtentsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetLayerExtentsForm));
            this.button_start = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_SelectLayer1 = new System.Windows.Forms.Button();
            this.textBox_SelectedLayer1 = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_browse = new System.Windows.Forms.Button();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.checkBoxSelectedFeatures = new System.Windows.Forms.CheckBox();
            this.checkBoxFeatureExtents = new System.Windows.Forms.CheckBox();
            this.radioButtonOutputFile = new System.Windows.Forms.RadioButton();
            this.radioButtonAoiLayers = new System.Windows.Forms.RadioButton();
            this.checkBoxCombinedAoi = new System.Windows.Forms.CheckBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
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
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectLayer1
            // 
            resources.ApplyResources(this.button_SelectLayer1, "button_SelectLayer1");
            this.button_SelectLayer1.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.button_SelectLayer1.Name = "button_SelectLayer1";
            this.button_SelectLayer1.UseVisualStyleBackColor = true;
            this.button_SelectLayer1.Click += new System.EventHandler(this.button_SelectLayer1_Click);
            // 
            // textBox_SelectedLayer1
            // 
            resources.ApplyResources(this.textBox_SelectedLayer1, "textBox_SelectedLayer1");
            this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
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
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            // 
            // checkBoxSelectedFeatures
            // 
            resources.ApplyResources(this.checkBoxSelectedFeatures, "checkBoxSelectedFeatures");
            this.checkBoxSelectedFeatures.Name = "checkBoxSelectedFeatures";
            this.checkBoxSelectedFeatures.UseVisualStyleBackColor = true;
            // 
            // checkBoxFeatureExtents
            // 
            resources.ApplyResources(this.checkBoxFeatureExtents, "checkBoxFeatureExtents");
            this.checkBoxFeatureExtents.Name = "checkBoxFeatureExtents";
            this.checkBoxFeatureExtents.UseVisualStyleBackColor = true;
            this.checkBoxFeatureExtents.CheckedChanged += new System.EventHandler(this.checkedChanged);
            // 
            // radioButtonOutputFile
            // 
            resources.ApplyResources(this.radioButtonOutputFile, "radioButtonOutputFile");
            this.radioButtonOutputFile.Checked = true;
            this.radioButtonOutputFile.Name = "radioButtonOutputFile";
            this.radioButtonOutputFile.TabStop = true;
            this.radioButtonOutputFile.UseVisualStyleBackColor = true;
            this.radioButtonOutputFile.CheckedChanged += new System.EventHandler(this.checkedChanged);
            // 
            // radioButtonAoiLayers
            // 
            resources.ApplyResources(this.radioButtonAoiLayers, "radioButtonAoiLayers");
            this.radioButtonAoiLayers.Name = "radioButtonAoiLayers";
            this.radioButtonAoiLayers.UseVisualStyleBackColor = true;
            this.radioButtonAoiLayers.CheckedChanged += new System.EventHandler(this.checkedChanged);
            // 
            // checkBoxCombinedAoi
            // 
            resources.ApplyResources(this.checkBoxCombinedAoi, "checkBoxCombinedAoi");
            this.checkBoxCombinedAoi.Name = "checkBoxCombinedAoi";
            this.checkBoxCombinedAoi.UseVisualStyleBackColor = true;
            this.checkBoxCombinedAoi.CheckedChanged += new System.EventHandler(this.checkedChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            resources.GetString("comboBox1.Items"),
            resources.GetString("comboBox1.Items1"),
            resources.GetString("comboBox1.Items2"),
            resources.GetString("comboBox1.Items3")});
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // GetLayerExtentsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.checkBoxCombinedAoi);
            this.Controls.Add(this.radioButtonAoiLayers);
            this.Controls.Add(this.radioButtonOutputFile);
            this.Controls.Add(this.checkBoxFeatureExtents);
            this.Controls.Add(this.checkBoxSelectedFeatures);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.textBox_SelectedLayer1);
            this.Controls.Add(this.button_SelectLayer1);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetLayerExtentsForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_SelectLayer1;
        private System.Windows.Forms.TextBox textBox_SelectedLayer1;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.CheckBox checkBoxSelectedFeatures;
        private System.Windows.Forms.CheckBox checkBoxFeatureExtents;
        private System.Windows.Forms.RadioButton radioButtonOutputFile;
        private System.Windows.Forms.RadioButton radioButtonAoiLayers;
        private System.Windows.Forms.CheckBox checkBoxCombinedAoi;
        private System.Windows.Forms.ComboBox comboBox1;
    }
}
