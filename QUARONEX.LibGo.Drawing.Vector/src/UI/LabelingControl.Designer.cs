using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibGo.Drawing.Vector.UI
    {
    partial class LabelingControl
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

        #region Component Designer generated code

        private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelingControl));
            this.splitContainer_outer = new System.Windows.Forms.SplitContainer();
            this.panel_symbol = new System.Windows.Forms.Panel();
            this.symbolListControl1 = new SymbolListControl();
            this.splitContainer_inner = new System.Windows.Forms.SplitContainer();
            this.propertyGrid_BrushProperties = new System.Windows.Forms.PropertyGrid();
            this.panel_preview = new System.Windows.Forms.Panel();
            this.panelSave = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_Category = new System.Windows.Forms.TextBox();
            this.textBox_brushName = new System.Windows.Forms.TextBox();
            this.button_save = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.pictureBox_BrushPreview = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).BeginInit();
            this.splitContainer_outer.Panel1.SuspendLayout();
            this.splitContainer_outer.Panel2.SuspendLayout();
            this.splitContainer_outer.SuspendLayout();
            this.panel_symbol.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).BeginInit();
            this.splitContainer_inner.Panel1.SuspendLayout();
            this.splitContainer_inner.Panel2.SuspendLayout();
            this.splitContainer_inner.SuspendLayout();
            this.panel_preview.SuspendLayout();
            this.panelSave.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_BrushPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer_outer
            // 
            resources.ApplyResources(this.splitContainer_outer, "splitContainer_outer");
            this.splitContainer_outer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_outer.Name = "splitContainer_outer";
            this.splitContainer_outer.Panel1.Controls.Add(this.panel_symbol);
            this.splitContainer_outer.Panel2.Controls.Add(this.splitContainer_inner);
            this.splitContainer_outer.TabStop = false;
            // 
            // panel_symbol
            // 
            this.panel_symbol.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_symbol.Controls.Add(this.symbolListControl1);
            resources.ApplyResources(this.panel_symbol, "panel_symbol");
            this.panel_symbol.Name = "panel_symbol";
            // 
            // symbolListControl1
            // 
            resources.ApplyResources(this.symbolListControl1, "symbolListControl1");
            this.symbolListControl1.Name = "symbolListControl1";
            // 
            // splitContainer_inner
            // 
            resources.ApplyResources(this.splitContainer_inner, "splitContainer_inner");
            this.splitContainer_inner.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer_inner.Name = "splitContainer_inner";
            this.splitContainer_inner.Panel1.Controls.Add(this.propertyGrid_BrushProperties);
            this.splitContainer_inner.Panel2.Controls.Add(this.panel_preview);
            this.splitContainer_inner.TabStop = false;
            // 
            // propertyGrid_BrushProperties
            // 
            resources.ApplyResources(this.propertyGrid_BrushProperties, "propertyGrid_BrushProperties");
            this.propertyGrid_BrushProperties.Name = "propertyGrid_BrushProperties";
            this.propertyGrid_BrushProperties.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid_BrushProperties.ToolbarVisible = false;
            // 
            // panel_preview
            // 
            this.panel_preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_preview.Controls.Add(this.panelSave);
            this.panel_preview.Controls.Add(this.pictureBox_BrushPreview);
            this.panel_preview.Controls.Add(this.label2);
            resources.ApplyResources(this.panel_preview, "panel_preview");
            this.panel_preview.Name = "panel_preview";
            // 
            // panelSave
            // 
            this.panelSave.Controls.Add(this.label1);
            this.panelSave.Controls.Add(this.textBox_Category);
            this.panelSave.Controls.Add(this.textBox_brushName);
            this.panelSave.Controls.Add(this.button_save);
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
            // textBox_brushName
            // 
            resources.ApplyResources(this.textBox_brushName, "textBox_brushName");
            this.textBox_brushName.Name = "textBox_brushName";
            this.textBox_brushName.Validating += new System.ComponentModel.CancelEventHandler(this.textBox_lineName_Validating);
            // 
            // button_save
            // 
            resources.ApplyResources(this.button_save, "button_save");
            this.button_save.Name = "button_save";
            this.button_save.UseVisualStyleBackColor = true;
            this.button_save.Click += new System.EventHandler(this.button_Save_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pictureBox_BrushPreview
            // 
            resources.ApplyResources(this.pictureBox_BrushPreview, "pictureBox_BrushPreview");
            this.pictureBox_BrushPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox_BrushPreview.Name = "pictureBox_BrushPreview";
            this.pictureBox_BrushPreview.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // LabelingControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.splitContainer_outer);
            this.Name = "LabelingControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.LabelingControl_Load);
            this.splitContainer_outer.Panel1.ResumeLayout(false);
            this.splitContainer_outer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_outer)).EndInit();
            this.splitContainer_outer.ResumeLayout(false);
            this.panel_symbol.ResumeLayout(false);
            this.splitContainer_inner.Panel1.ResumeLayout(false);
            this.splitContainer_inner.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer_inner)).EndInit();
            this.splitContainer_inner.ResumeLayout(false);
            this.panel_preview.ResumeLayout(false);
            this.panel_preview.PerformLayout();
            this.panelSave.ResumeLayout(false);
            this.panelSave.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_BrushPreview)).EndInit();
            this.ResumeLayout(false);
            }

        #endregion

        private System.Windows.Forms.PropertyGrid   propertyGrid_BrushProperties;
        private System.Windows.Forms.PictureBox     pictureBox_BrushPreview;
        private System.Windows.Forms.Button         button_save;
        private System.Windows.Forms.TextBox        textBox_brushName;
        private System.Windows.Forms.SplitContainer splitContainer_outer;
        private System.Windows.Forms.SplitContainer splitContainer_inner;
        private System.Windows.Forms.Panel          panel_preview;
        private System.Windows.Forms.Label          label2;
        private System.Windows.Forms.Panel          panel_symbol;
        private SymbolListControl                   symbolListControl1;
        private System.Windows.Forms.TextBox        textBox_Category;
        private System.Windows.Forms.Label          label4;
        private System.Windows.Forms.Label          label1;
        private System.Windows.Forms.Panel          panelSave;
        }
    }
