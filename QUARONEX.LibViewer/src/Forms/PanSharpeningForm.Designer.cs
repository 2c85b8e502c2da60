namespace QUARONEX.LibViewer.Forms
{
  partial class PanSharpeningForm
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanSharpeningForm));
      this.button_start = new System.Windows.Forms.Button();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.button_SelectRaster = new System.Windows.Forms.Button();
      this.textBox_Raster = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.button_BbrowseOutput = new System.Windows.Forms.Button();
      this.label4 = new System.Windows.Forms.Label();
      this.textBox_output = new System.Windows.Forms.TextBox();
      this.button_cancel = new System.Windows.Forms.Button();
      this.button_selectColorRaster = new System.Windows.Forms.Button();
      this.textBox_ColorRaster = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
      this.label3 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // button_start
      // 
      resources.ApplyResources(this.button_start, "button_start");
      this.button_start.Name = "button_start";
      this.button_start.UseVisualStyleBackColor = true;
      this.button_start.Click += new System.EventHandler(this.button_start_Click);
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
      // button_SelectRaster
      // 
      this.button_SelectRaster.Image = ResLibViewerImages.select_layer_small;
      resources.ApplyResources(this.button_SelectRaster, "button_SelectRaster");
      this.button_SelectRaster.Name = "button_SelectRaster";
      this.button_SelectRaster.UseVisualStyleBackColor = true;
      this.button_SelectRaster.Click += new System.EventHandler(this.button_SelectRaster_Click);
      // 
      // textBox_Raster
      // 
      this.textBox_Raster.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
      resources.ApplyResources(this.textBox_Raster, "textBox_Raster");
      this.textBox_Raster.Name = "textBox_Raster";
      this.textBox_Raster.ReadOnly = true;
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // button_BbrowseOutput
      // 
      resources.ApplyResources(this.button_BbrowseOutput, "button_BbrowseOutput");
      this.button_BbrowseOutput.Name = "button_BbrowseOutput";
      this.button_BbrowseOutput.UseVisualStyleBackColor = true;
      this.button_BbrowseOutput.Click += new System.EventHandler(this.button_BbrowseOutput_Click);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // textBox_output
      // 
      resources.ApplyResources(this.textBox_output, "textBox_output");
      this.textBox_output.Name = "textBox_output";
      // 
      // button_cancel
      // 
      resources.ApplyResources(this.button_cancel, "button_cancel");
      this.button_cancel.Name = "button_cancel";
      this.button_cancel.UseVisualStyleBackColor = true;
      this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
      // 
      // button_selectColorRaster
      // 
      this.button_selectColorRaster.Image = ResLibViewerImages.select_layer_small;
      resources.ApplyResources(this.button_selectColorRaster, "button_selectColorRaster");
      this.button_selectColorRaster.Name = "button_selectColorRaster";
      this.button_selectColorRaster.UseVisualStyleBackColor = true;
      this.button_selectColorRaster.Click += new System.EventHandler(this.button_selectColorRaster_Click);
      // 
      // textBox_ColorRaster
      // 
      this.textBox_ColorRaster.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
      resources.ApplyResources(this.textBox_ColorRaster, "textBox_ColorRaster");
      this.textBox_ColorRaster.Name = "textBox_ColorRaster";
      this.textBox_ColorRaster.ReadOnly = true;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // propertyGrid1
      // 
      resources.ApplyResources(this.propertyGrid1, "propertyGrid1");
      this.propertyGrid1.Name = "propertyGrid1";
      this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
      this.propertyGrid1.ToolbarVisible = false;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // PanSharpeningForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.label3);
      this.Controls.Add(this.propertyGrid1);
      this.Controls.Add(this.button_selectColorRaster);
      this.Controls.Add(this.textBox_ColorRaster);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.button_cancel);
      this.Controls.Add(this.button_BbrowseOutput);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.textBox_output);
      this.Controls.Add(this.button_SelectRaster);
      this.Controls.Add(this.textBox_Raster);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.btnShowHelp);
      this.Controls.Add(this.button_start);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PanSharpeningForm";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_SelectRaster;
    private System.Windows.Forms.TextBox textBox_Raster;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button button_BbrowseOutput;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox textBox_output;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.Button button_selectColorRaster;
    private System.Windows.Forms.TextBox textBox_ColorRaster;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PropertyGrid propertyGrid1;
    private System.Windows.Forms.Label label3;
  }
}
