using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    partial class SplitRasterBandsForm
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplitRasterBandsForm));
            button_start = new Button();
            btnShowHelp = new Button();
            button_SelectRaster = new Button();
            textBox_Raster = new TextBox();
            label2 = new Label();
            button_BbrowseOutput = new Button();
            label4 = new Label();
            textBox_folder = new TextBox();
            radioButton_Tif = new RadioButton();
            radioButton_img = new RadioButton();
            button_cancel = new Button();
            SuspendLayout();
            // 
            // button_start
            // 
            resources.ApplyResources(button_start, "button_start");
            button_start.Name = "button_start";
            button_start.UseVisualStyleBackColor = true;
            button_start.Click += new System.EventHandler(button_start_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;
            // 
            // button_SelectRaster
            // 
            button_SelectRaster.Image = ResLibViewerImages.select_layer_small;
            resources.ApplyResources(button_SelectRaster, "button_SelectRaster");
            button_SelectRaster.Name = "button_SelectRaster";
            button_SelectRaster.UseVisualStyleBackColor = true;
            button_SelectRaster.Click += new System.EventHandler(button_SelectRaster_Click);
            // 
            // textBox_Raster
            // 
            textBox_Raster.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(textBox_Raster, "textBox_Raster");
            textBox_Raster.Name = "textBox_Raster";
            textBox_Raster.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // button_BbrowseOutput
            // 
            resources.ApplyResources(button_BbrowseOutput, "button_BbrowseOutput");
            button_BbrowseOutput.Name = "button_BbrowseOutput";
            button_BbrowseOutput.UseVisualStyleBackColor = true;
            button_BbrowseOutput.Click += new System.EventHandler(button_BbrowseOutput_Click);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // textBox_folder
            // 
            resources.ApplyResources(textBox_folder, "textBox_folder");
            textBox_folder.Name = "textBox_folder";
            // 
            // radioButton_Tif
            // 
            radioButton_Tif.Checked = true;
            resources.ApplyResources(radioButton_Tif, "radioButton_Tif");
            radioButton_Tif.Name = "radioButton_Tif";
            radioButton_Tif.TabStop = true;
            radioButton_Tif.UseVisualStyleBackColor = true;
            // 
            // radioButton_img
            // 
            resources.ApplyResources(radioButton_img, "radioButton_img");
            radioButton_img.Name = "radioButton_img";
            radioButton_img.TabStop = true;
            radioButton_img.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(button_cancel, "button_cancel");
            button_cancel.Name = "button_cancel";
            button_cancel.UseVisualStyleBackColor = true;
            button_cancel.Click += new System.EventHandler(button_cancel_Click);
            // 
            // SplitRasterBandsForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(button_cancel);
            Controls.Add(radioButton_img);
            Controls.Add(radioButton_Tif);
            Controls.Add(button_BbrowseOutput);
            Controls.Add(label4);
            Controls.Add(textBox_folder);
            Controls.Add(button_SelectRaster);
            Controls.Add(textBox_Raster);
            Controls.Add(label2);
            Controls.Add(btnShowHelp);
            Controls.Add(button_start);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RasterBandSplittingForm";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Button button_start;
        private Button btnShowHelp;
        private Button button_SelectRaster;
        private TextBox textBox_Raster;
        private Label label2;
        private Button button_BbrowseOutput;
        private Label label4;
        private TextBox textBox_folder;
        private RadioButton radioButton_Tif;
        private RadioButton radioButton_img;
        private Button button_cancel;
    }
}
