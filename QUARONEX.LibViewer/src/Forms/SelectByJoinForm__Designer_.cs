/*
 * Builds the dialog's controls, taking their text and positions from the form's resources, and
 * wires four buttons to handlers in the main part of the class; the help button is wired in the
 * constructor instead.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer;

namespace QUARONEX.LibViewer.Forms
{
    partial class SelectByJoinForm
    {
        private System.ComponentModel.IContainer components = null;
        private Button button_Select;
        private Button btnShowHelp;
        /// <summary>
        /// Checked by default, so values come only from selected joined features unless the user
        /// clears it.
        /// </summary>
        private CheckBox checkBoxSelectedJoinFeatures;
        private Button button_SelectLayer;
        private TextBox textBoxJoinedLayers;
        private Button button_cancel;
        private Label label4;
        private Label label5;
        /// <summary>
        /// Kept in one group box so the three options exclude each other; Select is checked by
        /// default, which makes both flags passed to the selection update false.
        /// </summary>
        private RadioButton radioButtonSelect;
        private RadioButton radioButtonAdd;
        private RadioButton radioButtonRemove;
        private GroupBox groupBox1;
        private ComboBox comboBoxJoinedLayersJoinField;
        private Label label1;
        private CheckBox checkBoxSelectedSourceFeature;
        private Button buttonSelectSourceLayer;
        private TextBox textBoxSourceLayers;
        private Label label2;
        private ComboBox comboBoxJoinField;
        
        /// <summary>
        /// Disposes the component container when present, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Suspends layout while the resources are applied and resumes it once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectByJoinForm));
            this.button_Select = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBoxSelectedJoinFeatures = new System.Windows.Forms.CheckBox();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBoxJoinedLayers = new System.Windows.Forms.TextBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.radioButtonSelect = new System.Windows.Forms.RadioButton();
            this.radioButtonAdd = new System.Windows.Forms.RadioButton();
            this.radioButtonRemove = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxJoinedLayersJoinField = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxSelectedSourceFeature = new System.Windows.Forms.CheckBox();
            this.buttonSelectSourceLayer = new System.Windows.Forms.Button();
            this.textBoxSourceLayers = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxJoinField = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_Select
            // 
            resources.ApplyResources(this.button_Select, "button_Select");
            this.button_Select.Name = "button_Select";
            this.button_Select.UseVisualStyleBackColor = true;
            this.button_Select.Click += new System.EventHandler(this.button_Select_Click);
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
            // checkBoxSelectedJoinFeatures
            // 
            resources.ApplyResources(this.checkBoxSelectedJoinFeatures, "checkBoxSelectedJoinFeatures");
            this.checkBoxSelectedJoinFeatures.Checked = true;
            this.checkBoxSelectedJoinFeatures.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSelectedJoinFeatures.Name = "checkBoxSelectedJoinFeatures";
            this.checkBoxSelectedJoinFeatures.UseVisualStyleBackColor = true;
            // 
            // button_SelectLayer
            // 
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // textBoxJoinedLayers
            // 
            resources.ApplyResources(this.textBoxJoinedLayers, "textBoxJoinedLayers");
            this.textBoxJoinedLayers.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBoxJoinedLayers.Name = "textBoxJoinedLayers";
            this.textBoxJoinedLayers.ReadOnly = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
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
            // radioButtonSelect
            // 
            this.radioButtonSelect.Checked = true;
            resources.ApplyResources(this.radioButtonSelect, "radioButtonSelect");
            this.radioButtonSelect.Name = "radioButtonSelect";
            this.radioButtonSelect.TabStop = true;
            this.radioButtonSelect.UseVisualStyleBackColor = true;
            // 
            // radioButtonAdd
            // 
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.UseVisualStyleBackColor = true;
            // 
            // radioButtonRemove
            // 
            resources.ApplyResources(this.radioButtonRemove, "radioButtonRemove");
            this.radioButtonRemove.Name = "radioButtonRemove";
            this.radioButtonRemove.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonAdd);
            this.groupBox1.Controls.Add(this.radioButtonSelect);
            this.groupBox1.Controls.Add(this.radioButtonRemove);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxJoinedLayersJoinField
            // 
            this.comboBoxJoinedLayersJoinField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxJoinedLayersJoinField.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxJoinedLayersJoinField, "comboBoxJoinedLayersJoinField");
            this.comboBoxJoinedLayersJoinField.Name = "comboBoxJoinedLayersJoinField";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxSelectedSourceFeature
            // 
            resources.ApplyResources(this.checkBoxSelectedSourceFeature, "checkBoxSelectedSourceFeature");
            this.checkBoxSelectedSourceFeature.Name = "checkBoxSelectedSourceFeature";
            this.checkBoxSelectedSourceFeature.UseVisualStyleBackColor = true;
            // 
            // buttonSelectSourceLayer
            // 
            resources.ApplyResources(this.buttonSelectSourceLayer, "buttonSelectSourceLayer");
            this.buttonSelectSourceLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            this.buttonSelectSourceLayer.Name = "buttonSelectSourceLayer";
            this.buttonSelectSourceLayer.UseVisualStyleBackColor = true;
            this.buttonSelectSourceLayer.Click += new System.EventHandler(this.buttonSelectSourceLayer_Click);
            // 
            // textBoxSourceLayers
            // 
            resources.ApplyResources(this.textBoxSourceLayers, "textBoxSourceLayers");
            this.textBoxSourceLayers.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            this.textBoxSourceLayers.Name = "textBoxSourceLayers";
            this.textBoxSourceLayers.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxJoinField
            // 
            this.comboBoxJoinField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxJoinField.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxJoinField, "comboBoxJoinField");
            this.comboBoxJoinField.Name = "comboBoxJoinField";
            // 
            // SelectByJoinForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxJoinField);
            this.Controls.Add(this.buttonSelectSourceLayer);
            this.Controls.Add(this.textBoxSourceLayers);
            this.Controls.Add(this.checkBoxSelectedSourceFeature);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxJoinedLayersJoinField);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.textBoxJoinedLayers);
            this.Controls.Add(this.checkBoxSelectedJoinFeatures);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_Select);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectByJoinForm";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
