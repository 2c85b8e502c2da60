namespace QUARONEX.LibViewer.Controls
{
    partial class ToWgs84Control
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToWgs84Control));
            this.button_browse_las = new System.Windows.Forms.Button();
            this.button_browse_los = new System.Windows.Forms.Button();
            this.label_ScaleDif = new System.Windows.Forms.Label();
            this.textBox_ScaleDif = new System.Windows.Forms.TextBox();
            this.label_ZRot = new System.Windows.Forms.Label();
            this.textBox_ZRot = new System.Windows.Forms.TextBox();
            this.label_YRot = new System.Windows.Forms.Label();
            this.textBox_YRot = new System.Windows.Forms.TextBox();
            this.label_XRot = new System.Windows.Forms.Label();
            this.textBox_XRot = new System.Windows.Forms.TextBox();
            this.label_ZTrans = new System.Windows.Forms.Label();
            this.textBox_ZTrans = new System.Windows.Forms.TextBox();
            this.label_YTrans = new System.Windows.Forms.Label();
            this.textBox_YTrans = new System.Windows.Forms.TextBox();
            this.label_XTrans = new System.Windows.Forms.Label();
            this.textBox_XTrans = new System.Windows.Forms.TextBox();
            this.radioButton_Grid = new System.Windows.Forms.RadioButton();
            this.radioButton_Parametric = new System.Windows.Forms.RadioButton();
            this.label_los = new System.Windows.Forms.Label();
            this.label_las = new System.Windows.Forms.Label();
            this.textBox_los = new System.Windows.Forms.TextBox();
            this.textBox_las = new System.Windows.Forms.TextBox();
            this.comboBox_losBand = new System.Windows.Forms.ComboBox();
            this.comboBox_lasBand = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // button_browse_las
            // 
            resources.ApplyResources(this.button_browse_las, "button_browse_las");
            this.button_browse_las.Name = "button_browse_las";
            this.button_browse_las.UseVisualStyleBackColor = true;
            this.button_browse_las.Click += new System.EventHandler(this.button_browse_las_Click);
            // 
            // button_browse_los
            // 
            resources.ApplyResources(this.button_browse_los, "button_browse_los");
            this.button_browse_los.Name = "button_browse_los";
            this.button_browse_los.UseVisualStyleBackColor = true;
            this.button_browse_los.Click += new System.EventHandler(this.button_browse_los_Click);
            // 
            // label_ScaleDif
            // 
            resources.ApplyResources(this.label_ScaleDif, "label_ScaleDif");
            this.label_ScaleDif.Name = "label_ScaleDif";
            // 
            // textBox_ScaleDif
            // 
            resources.ApplyResources(this.textBox_ScaleDif, "textBox_ScaleDif");
            this.textBox_ScaleDif.Name = "textBox_ScaleDif";
            // 
            // label_ZRot
            // 
            resources.ApplyResources(this.label_ZRot, "label_ZRot");
            this.label_ZRot.Name = "label_ZRot";
            // 
            // textBox_ZRot
            // 
            resources.ApplyResources(this.textBox_ZRot, "textBox_ZRot");
            this.textBox_ZRot.Name = "textBox_ZRot";
            // 
            // label_YRot
            // 
            resources.ApplyResources(this.label_YRot, "label_YRot");
            this.label_YRot.Name = "label_YRot";
            // 
            // textBox_YRot
            // 
            resources.ApplyResources(this.textBox_YRot, "textBox_YRot");
            this.textBox_YRot.Name = "textBox_YRot";
            // 
            // label_XRot
            // 
            resources.ApplyResources(this.label_XRot, "label_XRot");
            this.label_XRot.Name = "label_XRot";
            // 
            // textBox_XRot
            // 
            resources.ApplyResources(this.textBox_XRot, "textBox_XRot");
            this.textBox_XRot.Name = "textBox_XRot";
            // 
            // label_ZTrans
            // 
            resources.ApplyResources(this.label_ZTrans, "label_ZTrans");
            this.label_ZTrans.Name = "label_ZTrans";
            // 
            // textBox_ZTrans
            // 
            resources.ApplyResources(this.textBox_ZTrans, "textBox_ZTrans");
            this.textBox_ZTrans.Name = "textBox_ZTrans";
            // 
            // label_YTrans
            // 
            resources.ApplyResources(this.label_YTrans, "label_YTrans");
            this.label_YTrans.Name = "label_YTrans";
            // 
            // textBox_YTrans
            // 
            resources.ApplyResources(this.textBox_YTrans, "textBox_YTrans");
            this.textBox_YTrans.Name = "textBox_YTrans";
            // 
            // label_XTrans
            // 
            resources.ApplyResources(this.label_XTrans, "label_XTrans");
            this.label_XTrans.Name = "label_XTrans";
            // 
            // textBox_XTrans
            // 
            resources.ApplyResources(this.textBox_XTrans, "textBox_XTrans");
            this.textBox_XTrans.Name = "textBox_XTrans";
            // 
            // radioButton_Grid
            // 
            resources.ApplyResources(this.radioButton_Grid, "radioButton_Grid");
            this.radioButton_Grid.Name = "radioButton_Grid";
            this.radioButton_Grid.UseVisualStyleBackColor = true;
            this.radioButton_Grid.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButton_Parametric
            // 
            this.radioButton_Parametric.Checked = true;
            resources.ApplyResources(this.radioButton_Parametric, "radioButton_Parametric");
            this.radioButton_Parametric.Name = "radioButton_Parametric";
            this.radioButton_Parametric.TabStop = true;
            this.radioButton_Parametric.UseVisualStyleBackColor = true;
            this.radioButton_Parametric.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // label_los
            // 
            resources.ApplyResources(this.label_los, "label_los");
            this.label_los.Name = "label_los";
            // 
            // label_las
            // 
            resources.ApplyResources(this.label_las, "label_las");
            this.label_las.Name = "label_las";
            // 
            // textBox_los
            // 
            resources.ApplyResources(this.textBox_los, "textBox_los");
            this.textBox_los.Name = "textBox_los";
            // 
            // textBox_las
            // 
            resources.ApplyResources(this.textBox_las, "textBox_las");
            this.textBox_las.Name = "textBox_las";
            // 
            // comboBox_losBand
            // 
            resources.ApplyResources(this.comboBox_losBand, "comboBox_losBand");
            this.comboBox_losBand.FormattingEnabled = true;
            this.comboBox_losBand.Name = "comboBox_losBand";
            // 
            // comboBox_lasBand
            // 
            resources.ApplyResources(this.comboBox_lasBand, "comboBox_lasBand");
            this.comboBox_lasBand.FormattingEnabled = true;
            this.comboBox_lasBand.Name = "comboBox_lasBand";
            // 
            // ToWgs84Control
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.comboBox_lasBand);
            this.Controls.Add(this.comboBox_losBand);
            this.Controls.Add(this.textBox_las);
            this.Controls.Add(this.textBox_los);
            this.Controls.Add(this.label_las);
            this.Controls.Add(this.label_los);
            this.Controls.Add(this.button_browse_las);
            this.Controls.Add(this.button_browse_los);
            this.Controls.Add(this.label_ScaleDif);
            this.Controls.Add(this.textBox_ScaleDif);
            this.Controls.Add(this.label_ZRot);
            this.Controls.Add(this.textBox_ZRot);
            this.Controls.Add(this.label_YRot);
            this.Controls.Add(this.textBox_YRot);
            this.Controls.Add(this.label_XRot);
            this.Controls.Add(this.textBox_XRot);
            this.Controls.Add(this.label_ZTrans);
            this.Controls.Add(this.textBox_ZTrans);
            this.Controls.Add(this.label_YTrans);
            this.Controls.Add(this.textBox_YTrans);
            this.Controls.Add(this.label_XTrans);
            this.Controls.Add(this.textBox_XTrans);
            this.Controls.Add(this.radioButton_Grid);
            this.Controls.Add(this.radioButton_Parametric);
            this.Name = "ToWgs84Control";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_browse_las;
        private System.Windows.Forms.Button button_browse_los;
        private System.Windows.Forms.Label label_ScaleDif;
        private System.Windows.Forms.TextBox textBox_ScaleDif;
        private System.Windows.Forms.Label label_ZRot;
        private System.Windows.Forms.TextBox textBox_ZRot;
        private System.Windows.Forms.Label label_YRot;
        private System.Windows.Forms.TextBox textBox_YRot;
        private System.Windows.Forms.Label label_XRot;
        private System.Windows.Forms.TextBox textBox_XRot;
        private System.Windows.Forms.Label label_ZTrans;
        private System.Windows.Forms.TextBox textBox_ZTrans;
        private System.Windows.Forms.Label label_YTrans;
        private System.Windows.Forms.TextBox textBox_YTrans;
        private System.Windows.Forms.Label label_XTrans;
        private System.Windows.Forms.TextBox textBox_XTrans;
        private System.Windows.Forms.RadioButton radioButton_Grid;
        private System.Windows.Forms.RadioButton radioButton_Parametric;
        private System.Windows.Forms.Label label_los;
        private System.Windows.Forms.Label label_las;
        private System.Windows.Forms.TextBox textBox_los;
        private System.Windows.Forms.TextBox textBox_las;
        private System.Windows.Forms.ComboBox comboBox_losBand;
        private System.Windows.Forms.ComboBox comboBox_lasBand;
    }
}
