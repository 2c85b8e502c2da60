namespace QUARONEX.LibViewer.Forms
{
    partial class BatchPrintLayersForm
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchPrintLayersForm));
            this.button_cancel = new System.Windows.Forms.Button();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.button_OK = new System.Windows.Forms.Button();
            this.dataGridView_maps = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColUse = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colColor = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.checkBox_PrintToFile = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.button_SelectLayer = new System.Windows.Forms.Button();
            this.textBox_Layer = new System.Windows.Forms.TextBox();
            this.textBoxLabelLayers = new System.Windows.Forms.TextBox();
            this.buttonSelectLayerLabels = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxMinScale = new System.Windows.Forms.TextBox();
            this.checkBoxMinScale = new System.Windows.Forms.CheckBox();
            this.labelMinScale = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_maps)).BeginInit();
            this.SuspendLayout();
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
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
            // button_OK
            // 
            resources.ApplyResources(this.button_OK, "button_OK");
            this.button_OK.Name = "button_OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // dataGridView_maps
            // 
            this.dataGridView_maps.AllowUserToAddRows = false;
            this.dataGridView_maps.AllowUserToDeleteRows = false;
            this.dataGridView_maps.AllowUserToResizeColumns = false;
            this.dataGridView_maps.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView_maps, "dataGridView_maps");
            this.dataGridView_maps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_maps.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.ColUse,
            this.colColor});
            this.dataGridView_maps.Name = "dataGridView_maps";
            this.dataGridView_maps.RowHeadersVisible = false;
            this.dataGridView_maps.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView_maps.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView_maps_MouseUp);
            // 
            // colName
            // 
            this.colName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colName.DataPropertyName = "Name";
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // ColUse
            // 
            this.ColUse.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ColUse.DataPropertyName = "Zoom";
            this.ColUse.FillWeight = 40F;
            resources.ApplyResources(this.ColUse, "ColUse");
            this.ColUse.Name = "ColUse";
            // 
            // colColor
            // 
            this.colColor.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colColor.DataPropertyName = "Center";
            this.colColor.FillWeight = 40F;
            resources.ApplyResources(this.colColor, "colColor");
            this.colColor.Name = "colColor";
            this.colColor.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // checkBox_PrintToFile
            // 
            resources.ApplyResources(this.checkBox_PrintToFile, "checkBox_PrintToFile");
            this.checkBox_PrintToFile.Name = "checkBox_PrintToFile";
            this.checkBox_PrintToFile.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // button_SelectLayer
            // 
            this.button_SelectLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.button_SelectLayer, "button_SelectLayer");
            this.button_SelectLayer.Name = "button_SelectLayer";
            this.button_SelectLayer.UseVisualStyleBackColor = true;
            this.button_SelectLayer.Click += new System.EventHandler(this.button_SelectLayer_Click);
            // 
            // textBox_Layer
            // 
            this.textBox_Layer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBox_Layer, "textBox_Layer");
            this.textBox_Layer.Name = "textBox_Layer";
            this.textBox_Layer.ReadOnly = true;
            // 
            // textBoxLabelLayers
            // 
            this.textBoxLabelLayers.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(240)))), ((int)(((byte)(245)))));
            resources.ApplyResources(this.textBoxLabelLayers, "textBoxLabelLayers");
            this.textBoxLabelLayers.Name = "textBoxLabelLayers";
            this.textBoxLabelLayers.ReadOnly = true;
            // 
            // buttonSelectLayerLabels
            // 
            this.buttonSelectLayerLabels.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
            resources.ApplyResources(this.buttonSelectLayerLabels, "buttonSelectLayerLabels");
            this.buttonSelectLayerLabels.Name = "buttonSelectLayerLabels";
            this.buttonSelectLayerLabels.UseVisualStyleBackColor = true;
            this.buttonSelectLayerLabels.Click += new System.EventHandler(this.buttonSelectLayerLabels_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxMinScale
            // 
            resources.ApplyResources(this.textBoxMinScale, "textBoxMinScale");
            this.textBoxMinScale.Name = "textBoxMinScale";
            // 
            // checkBoxMinScale
            // 
            resources.ApplyResources(this.checkBoxMinScale, "checkBoxMinScale");
            this.checkBoxMinScale.Name = "checkBoxMinScale";
            this.checkBoxMinScale.UseVisualStyleBackColor = true;
            this.checkBoxMinScale.CheckedChanged += new System.EventHandler(this.checkBoxMinScale_CheckedChanged);
            // 
            // labelMinScale
            // 
            resources.ApplyResources(this.labelMinScale, "labelMinScale");
            this.labelMinScale.Name = "labelMinScale";
            // 
            // BatchPrintLayersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.textBoxMinScale);
            this.Controls.Add(this.checkBoxMinScale);
            this.Controls.Add(this.labelMinScale);
            this.Controls.Add(this.textBoxLabelLayers);
            this.Controls.Add(this.buttonSelectLayerLabels);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox_PrintToFile);
            this.Controls.Add(this.dataGridView_maps);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.textBox_Layer);
            this.Controls.Add(this.button_SelectLayer);
            this.Controls.Add(this.label4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BatchPrintLayersForm";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_maps)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Button button_OK;
        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView_maps;
        private System.Windows.Forms.CheckBox checkBox_PrintToFile;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColUse;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colColor;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button button_SelectLayer;
        private System.Windows.Forms.TextBox textBox_Layer;
        private System.Windows.Forms.TextBox textBoxLabelLayers;
        private System.Windows.Forms.Button buttonSelectLayerLabels;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxMinScale;
        private System.Windows.Forms.CheckBox checkBoxMinScale;
        private System.Windows.Forms.Label labelMinScale;
    }
}
