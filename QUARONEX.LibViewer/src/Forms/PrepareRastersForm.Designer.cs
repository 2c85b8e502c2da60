using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    partial class PrepareRastersForm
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
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(PrepareRastersForm));

            this.button_Load = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_filter = new System.Windows.Forms.TextBox();
            this.button_browse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_folder = new System.Windows.Forms.TextBox();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBox_Stats = new System.Windows.Forms.CheckBox();
            this.checkBox_Hist = new System.Windows.Forms.CheckBox();
            this.checkBox_Pyramids = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbResampleType = new System.Windows.Forms.ComboBox();
            this.checkBox_recompute = new System.Windows.Forms.CheckBox();
            this.checkBoxRenderingOptions = new System.Windows.Forms.CheckBox();
            this.textBox_SelectedSymLayer = new System.Windows.Forms.TextBox();
            this.button_SelectSymLayer = new System.Windows.Forms.Button();
            this.checkBox_Compress = new System.Windows.Forms.CheckBox();
            this.checkBox_skipFirstLevel = new System.Windows.Forms.CheckBox();
            this.checkBox_RRD = new System.Windows.Forms.CheckBox();
            this.extentControl1 = new QUARONEX.LibViewer.Controls.ExtentControl();
            this.checkBoxPreferInternalPyramids = new System.Windows.Forms.CheckBox();
            this.textBoxMinPyrSize = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.radioButtonSymbology = new System.Windows.Forms.RadioButton();
            this.radioButtonAllProperties = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonFromFile = new System.Windows.Forms.RadioButton();
            this.radioButtonFromLayer = new System.Windows.Forms.RadioButton();
            this.buttonBrowsePropFile = new System.Windows.Forms.Button();
            this.textBoxPropFile = new System.Windows.Forms.TextBox();
            this.panelProperties = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panelProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Load
            // 
            resources.ApplyResources(this.button_Load, "button_Load");
            this.button_Load.Name = "button_Load";
            this.button_Load.UseVisualStyleBackColor = true;
            this.button_Load.Click += new System.EventHandler(this.button_Load_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_filter
            // 
            resources.ApplyResources(this.textBox_filter, "textBox_filter");
            this.textBox_filter.Name = "textBox_filter";
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_folder
            // 
            resources.ApplyResources(this.textBox_folder, "textBox_folder");
            this.textBox_folder.Name = "textBox_folder";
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
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // checkBox_Stats
            // 
            this.checkBox_Stats.Checked = true;
            this.checkBox_Stats.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_Stats, "checkBox_Stats");
            this.checkBox_Stats.Name = "checkBox_Stats";
            this.checkBox_Stats.UseVisualStyleBackColor = true;
            // 
            // checkBox_Hist
            // 
            this.checkBox_Hist.Checked = true;
            this.checkBox_Hist.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_Hist, "checkBox_Hist");
            this.checkBox_Hist.Name = "checkBox_Hist";
            this.checkBox_Hist.UseVisualStyleBackColor = true;
            // 
            // checkBox_Pyramids
            // 
            this.checkBox_Pyramids.Checked = true;
            this.checkBox_Pyramids.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.checkBox_Pyramids, "checkBox_Pyramids");
            this.checkBox_Pyramids.Name = "checkBox_Pyramids";
            this.checkBox_Pyramids.UseVisualStyleBackColor = true;
            this.checkBox_Pyramids.CheckedChanged += new System.EventHandler(this.checkBox_Pyramids_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cmbResampleType
            // 
            this.cmbResampleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbResampleType.FormattingEnabled = true;
            resources.ApplyResources(this.cmbResampleType, "cmbResampleType");
            this.cmbResampleType.Name = "cmbResampleType";
            // 
            // checkBox_recompute
            // 
            resources.ApplyResources(this.checkBox_recompute, "checkBox_recompute");
            this.checkBox_recompute.Name = "checkBox_recompute";
            this.checkBox_recompute.UseVisualStyleBackColor = true;
            // 
            // checkBoxRenderingOptions
            // 
            resources.ApplyResources(this.checkBoxRenderingOptions, "checkBoxRenderingOptions");
            this.checkBoxRenderingOptions.Name = "checkBoxRenderingOptions";
            this.checkBoxRenderingOptions.UseVisualStyleBackColor = true;
            this.checkBoxRenderingOptions.CheckedChanged += new System.EventHandler(this.checkBoxRenderingOptions_CheckedChanged);
            // 
            // textBox_SelectedSymLayer
            // 
            this.textBox_SelectedSymLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_SelectedSymLayer, "textBox_SelectedSymLayer");
            this.textBox_SelectedSymLayer.Name = "textBox_SelectedSymLayer";
            this.textBox_SelectedSymLayer.ReadOnly = true;
            // 
            // button_SelectSymLayer
            // 
            this.button_SelectSymLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectSymLayer, "button_SelectSymLayer");
            this.button_SelectSymLayer.Name = "button_SelectSymLayer";
            this.button_SelectSymLayer.UseVisualStyleBackColor = true;
            this.button_SelectSymLayer.Click += new System.EventHandler(this.button_SelectSymLayer_Click);
            // 
            // checkBox_Compress
            // 
            resources.ApplyResources(this.checkBox_Compress, "checkBox_Compress");
            this.checkBox_Compress.Name = "checkBox_Compress";
            this.checkBox_Compress.UseVisualStyleBackColor = true;
            // 
            // checkBox_skipFirstLevel
            // 
            resources.ApplyResources(this.checkBox_skipFirstLevel, "checkBox_skipFirstLevel");
            this.checkBox_skipFirstLevel.Name = "checkBox_skipFirstLevel";
            this.checkBox_skipFirstLevel.UseVisualStyleBackColor = true;
            // 
            // checkBox_RRD
            // 
            resources.ApplyResources(this.checkBox_RRD, "checkBox_RRD");
            this.checkBox_RRD.Name = "checkBox_RRD";
            this.checkBox_RRD.UseVisualStyleBackColor = true;
            this.checkBox_RRD.CheckedChanged += new System.EventHandler(this.checkBox_RRD_CheckedChanged);
            // 
            // extentControl1
            // 
            this.extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.extentControl1, "extentControl1");
            this.extentControl1.Name = "extentControl1";
            // 
            // checkBoxPreferInternalPyramids
            // 
            resources.ApplyResources(this.checkBoxPreferInternalPyramids, "checkBoxPreferInternalPyramids");
            this.checkBoxPreferInternalPyramids.Name = "checkBoxPreferInternalPyramids";
            this.checkBoxPreferInternalPyramids.UseVisualStyleBackColor = true;
            // 
            // textBoxMinPyrSize
            // 
            resources.ApplyResources(this.textBoxMinPyrSize, "textBoxMinPyrSize");
            this.textBoxMinPyrSize.Name = "textBoxMinPyrSize";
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
            // radioButtonSymbology
            // 
            resources.ApplyResources(this.radioButtonSymbology, "radioButtonSymbology");
            this.radioButtonSymbology.Checked = true;
            this.radioButtonSymbology.Name = "radioButtonSymbology";
            this.radioButtonSymbology.TabStop = true;
            this.radioButtonSymbology.UseVisualStyleBackColor = true;
            // 
            // radioButtonAllProperties
            // 
            resources.ApplyResources(this.radioButtonAllProperties, "radioButtonAllProperties");
            this.radioButtonAllProperties.Name = "radioButtonAllProperties";
            this.radioButtonAllProperties.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonSymbology);
            this.panel1.Controls.Add(this.radioButtonAllProperties);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioButtonFromFile
            // 
            resources.ApplyResources(this.radioButtonFromFile, "radioButtonFromFile");
            this.radioButtonFromFile.Name = "radioButtonFromFile";
            this.radioButtonFromFile.UseVisualStyleBackColor = true;
            // 
            // radioButtonFromLayer
            // 
            resources.ApplyResources(this.radioButtonFromLayer, "radioButtonFromLayer");
            this.radioButtonFromLayer.Checked = true;
            this.radioButtonFromLayer.Name = "radioButtonFromLayer";
            this.radioButtonFromLayer.TabStop = true;
            this.radioButtonFromLayer.UseVisualStyleBackColor = true;
            this.radioButtonFromLayer.CheckedChanged += new System.EventHandler(this.radioButtonFromLayer_CheckedChanged);
            // 
            // buttonBrowsePropFile
            // 
            resources.ApplyResources(this.buttonBrowsePropFile, "buttonBrowsePropFile");
            this.buttonBrowsePropFile.Name = "buttonBrowsePropFile";
            this.buttonBrowsePropFile.UseVisualStyleBackColor = true;
            this.buttonBrowsePropFile.Click += new System.EventHandler(this.buttonBrowsePropFile_Click);
            // 
            // textBoxPropFile
            // 
            resources.ApplyResources(this.textBoxPropFile, "textBoxPropFile");
            this.textBoxPropFile.Name = "textBoxPropFile";
            // 
            // panelProperties
            // 
            this.panelProperties.Controls.Add(this.radioButtonFromFile);
            this.panelProperties.Controls.Add(this.buttonBrowsePropFile);
            this.panelProperties.Controls.Add(this.radioButtonFromLayer);
            this.panelProperties.Controls.Add(this.textBoxPropFile);
            this.panelProperties.Controls.Add(this.panel1);
            this.panelProperties.Controls.Add(this.textBox_SelectedSymLayer);
            this.panelProperties.Controls.Add(this.button_SelectSymLayer);
            resources.ApplyResources(this.panelProperties, "panelProperties");
            this.panelProperties.Name = "panelProperties";
            // 
            // PrepareRastersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelProperties);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxMinPyrSize);
            this.Controls.Add(this.checkBoxPreferInternalPyramids);
            this.Controls.Add(this.extentControl1);
            this.Controls.Add(this.checkBox_RRD);
            this.Controls.Add(this.checkBox_skipFirstLevel);
            this.Controls.Add(this.checkBox_Compress);
            this.Controls.Add(this.checkBoxRenderingOptions);
            this.Controls.Add(this.checkBox_recompute);
            this.Controls.Add(this.cmbResampleType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkBox_Pyramids);
            this.Controls.Add(this.checkBox_Hist);
            this.Controls.Add(this.checkBox_Stats);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox_folder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox_filter);
            this.Controls.Add(this.button_Load);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrepareRastersForm";
            this.ShowIcon = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelProperties.ResumeLayout(false);
            this.panelProperties.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Button button_Load;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_filter;
        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_folder;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBox_Stats;
        private System.Windows.Forms.CheckBox checkBox_Hist;
        private System.Windows.Forms.CheckBox checkBox_Pyramids;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbResampleType;
        private System.Windows.Forms.CheckBox checkBox_recompute;
        private System.Windows.Forms.CheckBox checkBoxRenderingOptions;
        private System.Windows.Forms.TextBox textBox_SelectedSymLayer;
        private System.Windows.Forms.Button button_SelectSymLayer;
        private System.Windows.Forms.CheckBox checkBox_Compress;
        private System.Windows.Forms.CheckBox checkBox_skipFirstLevel;
        private System.Windows.Forms.CheckBox checkBox_RRD;
        private QUARONEX.LibViewer.Controls.ExtentControl extentControl1;
        private System.Windows.Forms.CheckBox checkBoxPreferInternalPyramids;
        private System.Windows.Forms.TextBox textBoxMinPyrSize;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.RadioButton radioButtonSymbology;
        private System.Windows.Forms.RadioButton radioButtonAllProperties;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonFromFile;
        private System.Windows.Forms.RadioButton radioButtonFromLayer;
        private System.Windows.Forms.Button buttonBrowsePropFile;
        private System.Windows.Forms.TextBox textBoxPropFile;
        private System.Windows.Forms.Panel panelProperties;
    }
}
