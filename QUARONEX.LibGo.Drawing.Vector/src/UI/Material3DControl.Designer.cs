namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    partial class Material3DControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Material3DControl));
            this.splitContainer_outer = new System.Windows.Forms.SplitContainer();
            this.panel_symbols = new System.Windows.Forms.Panel();
            this.symbolListControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.SymbolListControl();
            this.splitContainer_inner = new System.Windows.Forms.SplitContainer();
            this.propertyGrid_PointSymbolProperties = new System.Windows.Forms.PropertyGrid();
            this.panel_preview = new System.Windows.Forms.Panel();
            this.panelPreview = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.previewViewerControl1 = new QUARONEX.LibGo.Drawing.Vector.UI.MaterialPreviewViewerControl();
            this.trackBarElevation = new System.Windows.Forms.TrackBar();
            this.label2 = new System.Windows.Forms.Label();
            this.trackBarAzimuth = new System.Windows.Forms.TrackBar();
            this.panelSave = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_Category = new System.Windows.Forms.TextBox();
            this.button_save = new System.Windows.Forms.Button();
            this.textBox_PointSymbolName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).BeginInit();
            this.splitContainer_outer.Panel1.SuspendLayout();
            this.splitContainer_outer.Panel2.SuspendLayout();
            this.splitContainer_outer.SuspendLayout();
            this.panel_symbols.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).BeginInit();
            this.splitContainer_inner.Panel1.SuspendLayout();
            this.splitContainer_inner.Panel2.SuspendLayout();
            this.splitContainer_inner.SuspendLayout();
            this.panel_preview.SuspendLayout();
            this.panelPreview.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarElevation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAzimuth)).BeginInit();
            this.panelSave.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer_outer
            // 
            resources.ApplyResources(this.splitContainer_outer, "splitContainer_outer");
            this.splitContainer_outer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_outer.Name = "splitContainer_outer";
            // 
            // splitContainer_outer.Panel1
            // 
            this.splitContainer_outer.Panel1.Controls.Add(this.panel_symbols);
            // 
            // splitContainer_outer.Panel2
            // 
            this.splitContainer_outer.Panel2.Controls.Add(this.splitContainer_inner);
            // 
            // panel_symbols
            // 
            this.panel_symbols.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_symbols.Controls.Add(this.symbolListControl1);
            resources.ApplyResources(this.panel_symbols, "panel_symbols");
            this.panel_symbols.Name = "panel_symbols";
            // 
            // symbolListControl1
            // 
            resources.ApplyResources(this.symbolListControl1, "symbolListControl1");
            this.symbolListControl1.Name = "symbolListControl1";
            // 
            // splitContainer_inner
            // 
            resources.ApplyResources(this.splitContainer_inner, "splitContainer_inner");
            this.splitContainer_inner.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_inner.Name = "splitContainer_inner";
            // 
            // splitContainer_inner.Panel1
            // 
            this.splitContainer_inner.Panel1.Controls.Add(this.propertyGrid_PointSymbolProperties);
            // 
            // splitContainer_inner.Panel2
            // 
            this.splitContainer_inner.Panel2.Controls.Add(this.panel_preview);
            // 
            // propertyGrid_PointSymbolProperties
            // 
            resources.ApplyResources(this.propertyGrid_PointSymbolProperties, "propertyGrid_PointSymbolProperties");
            this.propertyGrid_PointSymbolProperties.Name = "propertyGrid_PointSymbolProperties";
            this.propertyGrid_PointSymbolProperties.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid_PointSymbolProperties.ToolbarVisible = false;
            // 
            // panel_preview
            // 
            this.panel_preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_preview.Controls.Add(this.panelPreview);
            this.panel_preview.Controls.Add(this.panelSave);
            resources.ApplyResources(this.panel_preview, "panel_preview");
            this.panel_preview.Name = "panel_preview";
            // 
            // panelPreview
            // 
            resources.ApplyResources(this.panelPreview, "panelPreview");
            this.panelPreview.Controls.Add(this.panel1);
            this.panelPreview.Controls.Add(this.trackBarElevation);
            this.panelPreview.Controls.Add(this.label2);
            this.panelPreview.Controls.Add(this.trackBarAzimuth);
            this.panelPreview.Name = "panelPreview";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.previewViewerControl1);
            this.panel1.Name = "panel1";
            // 
            // previewViewerControl1
            // 
            resources.ApplyResources(this.previewViewerControl1, "previewViewerControl1");
            this.previewViewerControl1.Name = "previewViewerControl1";
            this.previewViewerControl1.Previewer = null;
            // 
            // trackBarElevation
            // 
            resources.ApplyResources(this.trackBarElevation, "trackBarElevation");
            this.trackBarElevation.LargeChange = 15;
            this.trackBarElevation.Maximum = 90;
            this.trackBarElevation.Minimum = -90;
            this.trackBarElevation.Name = "trackBarElevation";
            this.trackBarElevation.TickFrequency = 15;
            this.trackBarElevation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarElevation.Value = -45;
            this.trackBarElevation.Scroll += new System.EventHandler(this.trackBarElevation_Scroll);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // trackBarAzimuth
            // 
            resources.ApplyResources(this.trackBarAzimuth, "trackBarAzimuth");
            this.trackBarAzimuth.LargeChange = 15;
            this.trackBarAzimuth.Maximum = 180;
            this.trackBarAzimuth.Minimum = -180;
            this.trackBarAzimuth.Name = "trackBarAzimuth";
            this.trackBarAzimuth.TickFrequency = 15;
            this.trackBarAzimuth.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.trackBarAzimuth.Scroll += new System.EventHandler(this.trackBarAzimuth_Scroll);
            // 
            // panelSave
            // 
            this.panelSave.Controls.Add(this.label1);
            this.panelSave.Controls.Add(this.textBox_Category);
            this.panelSave.Controls.Add(this.button_save);
            this.panelSave.Controls.Add(this.textBox_PointSymbolName);
            this.panelSave.Controls.Add(this.label4);
            resources.ApplyResources(this.panelSave, "panelSave");
            this.panelSave.Name = "panelSave";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox_Category
            // 
            resources.ApplyResources(this.textBox_Category, "textBox_Category");
            this.textBox_Category.Name = "textBox_Category";
            this.textBox_Category.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_Category_Validating);
            // 
            // button_save
            // 
            resources.ApplyResources(this.button_save, "button_save");
            this.button_save.Name = "button_save";
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // textBox_PointSymbolName
            // 
            resources.ApplyResources(this.textBox_PointSymbolName, "textBox_PointSymbolName");
            this.textBox_PointSymbolName.Name = "textBox_PointSymbolName";
            this.textBox_PointSymbolName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_PointSymbolName_Validating);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // Material3DControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.splitContainer_outer);
            this.Name = "Material3DControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PointSymbolControl_Load);
            this.splitContainer_outer.Panel1.ResumeLayout(false);
            this.splitContainer_outer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).EndInit();
            this.splitContainer_outer.ResumeLayout(false);
            this.panel_symbols.ResumeLayout(false);
            this.splitContainer_inner.Panel1.ResumeLayout(false);
            this.splitContainer_inner.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).EndInit();
            this.splitContainer_inner.ResumeLayout(false);
            this.panel_preview.ResumeLayout(false);
            this.panelPreview.ResumeLayout(false);
            this.panelPreview.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarElevation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAzimuth)).EndInit();
            this.panelSave.ResumeLayout(false);
            this.panelSave.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PropertyGrid propertyGrid_PointSymbolProperties;
        private System.Windows.Forms.Button button_save;
        private System.Windows.Forms.TextBox textBox_PointSymbolName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.SplitContainer splitContainer_outer;
        private System.Windows.Forms.SplitContainer splitContainer_inner;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel_preview;
        private System.Windows.Forms.Panel panel_symbols;
        private System.Windows.Forms.TrackBar trackBarElevation;
        private System.Windows.Forms.TrackBar trackBarAzimuth;
        private System.Windows.Forms.Panel panel1;
        private MaterialPreviewViewerControl previewViewerControl1;
        private SymbolListControl symbolListControl1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBox_Category;
        private System.Windows.Forms.Panel panelSave;
        private System.Windows.Forms.Panel panelPreview;
    }
}
