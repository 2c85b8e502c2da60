namespace QUARONEX.LibViewer.Forms
{
    partial class GeoReferencingForm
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

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeoReferencingForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnShowHelp = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolStrip1 = new QUARONEX.LibGo.WinForms.Controls.ToolStripEx();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_permanent = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_reset = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_fitDisplay = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonImportFromFeatureLayer = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonPasteFromClipboard = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonCopyToClipboard = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonImportFromXml = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonExportToXml = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton_Load1ATransform = new System.Windows.Forms.ToolStripButton();
            this.comboBox_transformationType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridView1 = new QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView();
            this.fromX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fromY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Residual = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.BackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnShowHelp.FlatAppearance.BorderSize = 0;
            this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.TabStop = false;
            this.btnShowHelp.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.btnShowHelp);
            this.panel1.Controls.Add(this.toolStrip1);
            this.panel1.Name = "panel1";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripSeparator2,
            this.toolStripButton_permanent,
            this.toolStripSeparator1,
            this.toolStripButton_reset,
            this.toolStripButton_fitDisplay,
            this.toolStripSeparator6,
            this.toolStripButtonImportFromFeatureLayer,
            this.toolStripSeparator3,
            this.toolStripButtonPasteFromClipboard,
            this.toolStripButtonCopyToClipboard,
            this.toolStripSeparator4,
            this.toolStripButtonImportFromXml,
            this.toolStripButtonExportToXml,
            this.toolStripSeparator5,
            this.toolStripButton_Load1ATransform});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::QUARONEX.LibViewer.ResLibViewerImages.georeference_point;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // toolStripButton_permanent
            // 
            this.toolStripButton_permanent.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_permanent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_permanent.Image = global::QUARONEX.LibViewer.ResLibViewerImages.layer_export;
            resources.ApplyResources(this.toolStripButton_permanent, "toolStripButton_permanent");
            this.toolStripButton_permanent.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_permanent.Name = "toolStripButton_permanent";
            this.toolStripButton_permanent.Click += new System.EventHandler(this.toolStripButton_permanent_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripButton_reset
            // 
            this.toolStripButton_reset.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_reset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_reset.Image = global::QUARONEX.LibViewer.ResLibViewerImages.refresh;
            resources.ApplyResources(this.toolStripButton_reset, "toolStripButton_reset");
            this.toolStripButton_reset.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_reset.Name = "toolStripButton_reset";
            this.toolStripButton_reset.Click += new System.EventHandler(this.toolStripButton_reset_Click);
            // 
            // toolStripButton_fitDisplay
            // 
            this.toolStripButton_fitDisplay.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_fitDisplay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_fitDisplay.Image = global::QUARONEX.LibViewer.ResLibViewerImages.fittodisplay;
            resources.ApplyResources(this.toolStripButton_fitDisplay, "toolStripButton_fitDisplay");
            this.toolStripButton_fitDisplay.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_fitDisplay.Name = "toolStripButton_fitDisplay";
            this.toolStripButton_fitDisplay.Click += new System.EventHandler(this.toolStripButton_fitDisplay_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator6.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // toolStripButtonImportFromFeatureLayer
            // 
            this.toolStripButtonImportFromFeatureLayer.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonImportFromFeatureLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonImportFromFeatureLayer.Image = global::QUARONEX.LibViewer.ResLibViewerImages.ImportDatabase;
            resources.ApplyResources(this.toolStripButtonImportFromFeatureLayer, "toolStripButtonImportFromFeatureLayer");
            this.toolStripButtonImportFromFeatureLayer.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButtonImportFromFeatureLayer.Name = "toolStripButtonImportFromFeatureLayer";
            this.toolStripButtonImportFromFeatureLayer.Click += new System.EventHandler(this.toolStripButtonImportFromFeatureLayer_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator3.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripButtonPasteFromClipboard
            // 
            this.toolStripButtonPasteFromClipboard.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonPasteFromClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonPasteFromClipboard.Image = global::QUARONEX.LibViewer.ResLibViewerImages.pastefromclipboard;
            resources.ApplyResources(this.toolStripButtonPasteFromClipboard, "toolStripButtonPasteFromClipboard");
            this.toolStripButtonPasteFromClipboard.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButtonPasteFromClipboard.Name = "toolStripButtonPasteFromClipboard";
            this.toolStripButtonPasteFromClipboard.Click += new System.EventHandler(this.toolStripButtonPasteFromClipboard_Click);
            // 
            // toolStripButtonCopyToClipboard
            // 
            this.toolStripButtonCopyToClipboard.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonCopyToClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCopyToClipboard.Image = global::QUARONEX.LibViewer.ResLibViewerImages.copytoclipboard;
            resources.ApplyResources(this.toolStripButtonCopyToClipboard, "toolStripButtonCopyToClipboard");
            this.toolStripButtonCopyToClipboard.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButtonCopyToClipboard.Name = "toolStripButtonCopyToClipboard";
            this.toolStripButtonCopyToClipboard.Click += new System.EventHandler(this.toolStripButtonCopyToClipboard_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator4.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // toolStripButtonImportFromXml
            // 
            this.toolStripButtonImportFromXml.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonImportFromXml.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonImportFromXml.Image = global::QUARONEX.LibViewer.ResLibViewerImages.import;
            resources.ApplyResources(this.toolStripButtonImportFromXml, "toolStripButtonImportFromXml");
            this.toolStripButtonImportFromXml.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButtonImportFromXml.Name = "toolStripButtonImportFromXml";
            this.toolStripButtonImportFromXml.Click += new System.EventHandler(this.toolStripButtonImportFromXml_Click);
            // 
            // toolStripButtonExportToXml
            // 
            this.toolStripButtonExportToXml.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButtonExportToXml.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonExportToXml.Image = global::QUARONEX.LibViewer.ResLibViewerImages.export;
            resources.ApplyResources(this.toolStripButtonExportToXml, "toolStripButtonExportToXml");
            this.toolStripButtonExportToXml.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButtonExportToXml.Name = "toolStripButtonExportToXml";
            this.toolStripButtonExportToXml.Click += new System.EventHandler(this.toolStripButtonExportToXml_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator5.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // toolStripButton_Load1ATransform
            // 
            this.toolStripButton_Load1ATransform.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_Load1ATransform.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_Load1ATransform.Image = global::QUARONEX.LibViewer.ResLibViewerImages.gcp;
            resources.ApplyResources(this.toolStripButton_Load1ATransform, "toolStripButton_Load1ATransform");
            this.toolStripButton_Load1ATransform.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this.toolStripButton_Load1ATransform.Name = "toolStripButton_Load1ATransform";
            this.toolStripButton_Load1ATransform.Click += new System.EventHandler(this.toolStripButton_Load1ATransform_Click);
            // 
            // comboBox_transformationType
            // 
            resources.ApplyResources(this.comboBox_transformationType, "comboBox_transformationType");
            this.comboBox_transformationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_transformationType.FormattingEnabled = true;
            this.comboBox_transformationType.Name = "comboBox_transformationType";
            this.comboBox_transformationType.SelectedIndexChanged += new System.EventHandler(this.comboBox_transformationType_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fromX,
            this.fromY,
            this.toX,
            this.toY,
            this.Residual});
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.RowHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_RowHeaderMouseDoubleClick);
            this.dataGridView1.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.dataGridView1_RowStateChanged);
            // 
            // fromX
            // 
            resources.ApplyResources(this.fromX, "fromX");
            this.fromX.Name = "fromX";
            this.fromX.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // fromY
            // 
            resources.ApplyResources(this.fromY, "fromY");
            this.fromY.Name = "fromY";
            this.fromY.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // toX
            // 
            resources.ApplyResources(this.toX, "toX");
            this.toX.Name = "toX";
            this.toX.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // toY
            // 
            resources.ApplyResources(this.toY, "toY");
            this.toY.Name = "toY";
            this.toY.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Residual
            // 
            resources.ApplyResources(this.Residual, "Residual");
            this.Residual.Name = "Residual";
            this.Residual.ReadOnly = true;
            this.Residual.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // GeoReferencingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_transformationType);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.KeyPreview = true;
            this.Name = "GeoReferencingForm";
            this.ShowIcon = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

        private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn fromX;
        private System.Windows.Forms.DataGridViewTextBoxColumn fromY;
        private System.Windows.Forms.DataGridViewTextBoxColumn toX;
        private System.Windows.Forms.DataGridViewTextBoxColumn toY;
        private System.Windows.Forms.DataGridViewTextBoxColumn Residual;
        private QUARONEX.LibGo.WinForms.Controls.ToolStripEx toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton_permanent;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton_reset;
        private System.Windows.Forms.ToolStripButton toolStripButton_fitDisplay;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButtonPasteFromClipboard;
        private System.Windows.Forms.ToolStripButton toolStripButtonCopyToClipboard;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton toolStripButtonImportFromXml;
        private System.Windows.Forms.ToolStripButton toolStripButtonExportToXml;
        private System.Windows.Forms.ToolStripButton toolStripButton_Load1ATransform;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolStripButtonImportFromFeatureLayer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.Button btnShowHelp;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox comboBox_transformationType;
        private System.Windows.Forms.Label label1;
    }
}
