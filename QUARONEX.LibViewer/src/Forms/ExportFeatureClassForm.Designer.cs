namespace QUARONEX.LibViewer.Forms
{
    partial class ExportFeatureClassForm
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportFeatureClassForm));
            this.button_browse = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_file = new System.Windows.Forms.TextBox();
            this.button_start = new System.Windows.Forms.Button();
            this.button_selSpatRef = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_SpatRef = new System.Windows.Forms.TextBox();
            this.checkBox_selected = new System.Windows.Forms.CheckBox();
            this.button_mapSpatRef = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.checkBox_ExportSymbology = new System.Windows.Forms.CheckBox();
            this.comboBox_ShapeType = new System.Windows.Forms.ComboBox();
            this.label_GeometryType = new System.Windows.Forms.Label();
            this.button_cancel = new System.Windows.Forms.Button();
            this.checkBox_dropZ = new System.Windows.Forms.CheckBox();
            this.button_fields = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBox_customOrder = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonDeactivateHidden = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_browse
            // 
            resources.ApplyResources(this.button_browse, "button_browse");
            this.button_browse.Name = "button_browse";
            this.button_browse.UseVisualStyleBackColor = true;
            this.button_browse.Click += new System.EventHandler(this.button_browse_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBox_file
            // 
            resources.ApplyResources(this.textBox_file, "textBox_file");
            this.textBox_file.Name = "textBox_file";
            this.textBox_file.Leave += new System.EventHandler(this.textBox_file_Leave);
            // 
            // button_start
            // 
            resources.ApplyResources(this.button_start, "button_start");
            this.button_start.Name = "button_start";
            this.button_start.UseVisualStyleBackColor = true;
            this.button_start.Click += new System.EventHandler(this.button_start_Click);
            // 
            // button_selSpatRef
            // 
            resources.ApplyResources(this.button_selSpatRef, "button_selSpatRef");
            this.button_selSpatRef.Name = "button_selSpatRef";
            this.button_selSpatRef.UseVisualStyleBackColor = true;
            this.button_selSpatRef.Click += new System.EventHandler(this.button_selSpatRef_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBox_SpatRef
            // 
            this.textBox_SpatRef.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
            resources.ApplyResources(this.textBox_SpatRef, "textBox_SpatRef");
            this.textBox_SpatRef.Name = "textBox_SpatRef";
            this.textBox_SpatRef.ReadOnly = true;
            // 
            // checkBox_selected
            // 
            resources.ApplyResources(this.checkBox_selected, "checkBox_selected");
            this.checkBox_selected.Name = "checkBox_selected";
            this.checkBox_selected.UseVisualStyleBackColor = true;
            this.checkBox_selected.CheckedChanged += new System.EventHandler(this.checkBox_selected_CheckedChanged);
            // 
            // button_mapSpatRef
            // 
            resources.ApplyResources(this.button_mapSpatRef, "button_mapSpatRef");
            this.button_mapSpatRef.Name = "button_mapSpatRef";
            this.button_mapSpatRef.UseVisualStyleBackColor = true;
            this.button_mapSpatRef.Click += new System.EventHandler(this.button_mapSpatRef_Click);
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
            // checkBox_ExportSymbology
            // 
            resources.ApplyResources(this.checkBox_ExportSymbology, "checkBox_ExportSymbology");
            this.checkBox_ExportSymbology.Name = "checkBox_ExportSymbology";
            this.checkBox_ExportSymbology.UseVisualStyleBackColor = true;
            // 
            // comboBox_ShapeType
            // 
            this.comboBox_ShapeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_ShapeType, "comboBox_ShapeType");
            this.comboBox_ShapeType.FormattingEnabled = true;
            this.comboBox_ShapeType.Name = "comboBox_ShapeType";
            // 
            // label_GeometryType
            // 
            resources.ApplyResources(this.label_GeometryType, "label_GeometryType");
            this.label_GeometryType.Name = "label_GeometryType";
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // checkBox_dropZ
            // 
            resources.ApplyResources(this.checkBox_dropZ, "checkBox_dropZ");
            this.checkBox_dropZ.Name = "checkBox_dropZ";
            this.checkBox_dropZ.UseVisualStyleBackColor = true;
            // 
            // button_fields
            // 
            this.button_fields.Image = ResLibViewerImages.Check_All;
            resources.ApplyResources(this.button_fields, "button_fields");
            this.button_fields.Name = "button_fields";
            this.toolTip1.SetToolTip(this.button_fields, resources.GetString("button_fields.ToolTip"));
            this.button_fields.UseVisualStyleBackColor = true;
            this.button_fields.Click += new System.EventHandler(this.button_fields_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // checkBox_customOrder
            // 
            resources.ApplyResources(this.checkBox_customOrder, "checkBox_customOrder");
            this.checkBox_customOrder.Name = "checkBox_customOrder";
            this.checkBox_customOrder.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBox_dropZ);
            this.panel1.Controls.Add(this.comboBox_ShapeType);
            this.panel1.Controls.Add(this.checkBox_ExportSymbology);
            this.panel1.Controls.Add(this.button_mapSpatRef);
            this.panel1.Controls.Add(this.button_selSpatRef);
            this.panel1.Controls.Add(this.textBox_SpatRef);
            this.panel1.Controls.Add(this.label_GeometryType);
            this.panel1.Controls.Add(this.label3);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonDeactivateHidden
            // 
            this.buttonDeactivateHidden.Image = ResLibViewerImages.Partly_Checked;
            resources.ApplyResources(this.buttonDeactivateHidden, "buttonDeactivateHidden");
            this.buttonDeactivateHidden.Name = "buttonDeactivateHidden";
            this.toolTip1.SetToolTip(this.buttonDeactivateHidden, resources.GetString("buttonDeactivateHidden.ToolTip"));
            this.buttonDeactivateHidden.UseVisualStyleBackColor = true;
            this.buttonDeactivateHidden.Click += new System.EventHandler(this.button1_Click);
            // 
            // ExportFeatureClassForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonDeactivateHidden);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkBox_customOrder);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button_fields);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.checkBox_selected);
            this.Controls.Add(this.button_browse);
            this.Controls.Add(this.textBox_file);
            this.Controls.Add(this.button_start);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportFeatureClassForm";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_browse;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_file;
        private System.Windows.Forms.Button button_start;
        private System.Windows.Forms.Button button_selSpatRef;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_SpatRef;
        private System.Windows.Forms.CheckBox checkBox_selected;
        private System.Windows.Forms.Button button_mapSpatRef;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.CheckBox checkBox_ExportSymbology;
        private System.Windows.Forms.ComboBox comboBox_ShapeType;
        private System.Windows.Forms.Label label_GeometryType;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.CheckBox checkBox_dropZ;
        private System.Windows.Forms.Button button_fields;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBox_customOrder;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button buttonDeactivateHidden;
    }
}
