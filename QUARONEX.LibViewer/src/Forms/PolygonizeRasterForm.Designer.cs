using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.Controls;

namespace QUARONEX.LibViewer.Forms {
  partial class PolygonizeRasterForm {
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Vom Windows Form-Designer generierter Code

    /// <summary>
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygonizeRasterForm));
      button_start = new System.Windows.Forms.Button();
      label1 = new System.Windows.Forms.Label();
      btnShowHelp = new System.Windows.Forms.Button();
      button_browse = new System.Windows.Forms.Button();
      label2 = new System.Windows.Forms.Label();
      textBox_file = new System.Windows.Forms.TextBox();
      label3 = new System.Windows.Forms.Label();
      button_SelectLayer = new System.Windows.Forms.Button();
      textBox_SelectedLayer = new System.Windows.Forms.TextBox();
      button_cancel = new System.Windows.Forms.Button();
      button_inv = new System.Windows.Forms.Button();
      button_none = new System.Windows.Forms.Button();
      button_all = new System.Windows.Forms.Button();
      checkedListBox1 = new CheckedListBoxEx();
      checkBox_PreventMultiParts = new System.Windows.Forms.CheckBox();
      extentControl1 = new ExtentControl();
      SuspendLayout();
      // 
      // button_start
      // 
      resources.ApplyResources(button_start, "button_start");
      button_start.Name = "button_start";
      button_start.UseVisualStyleBackColor = true;
      button_start.Click += button_start_Click;
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // btnShowHelp
      // 
      resources.ApplyResources(btnShowHelp, "btnShowHelp");
      btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      btnShowHelp.FlatAppearance.BorderSize = 0;
      btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
      btnShowHelp.Image = ResLibViewerImages.help_unselected;
      btnShowHelp.Name = "btnShowHelp";
      btnShowHelp.TabStop = false;
      btnShowHelp.UseVisualStyleBackColor = false;
      // 
      // button_browse
      // 
      resources.ApplyResources(button_browse, "button_browse");
      button_browse.Name = "button_browse";
      button_browse.UseVisualStyleBackColor = true;
      button_browse.Click += button_browse_Click;
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // textBox_file
      // 
      resources.ApplyResources(textBox_file, "textBox_file");
      textBox_file.Name = "textBox_file";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // button_SelectLayer
      // 
      resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
      button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
      button_SelectLayer.Name = "button_SelectLayer";
      button_SelectLayer.UseVisualStyleBackColor = true;
      button_SelectLayer.Click += button_SelectLayer_Click;
      // 
      // textBox_SelectedLayer
      // 
      resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
      textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
      textBox_SelectedLayer.Name = "textBox_SelectedLayer";
      textBox_SelectedLayer.ReadOnly = true;
      // 
      // button_cancel
      // 
      resources.ApplyResources(button_cancel, "button_cancel");
      button_cancel.Name = "button_cancel";
      button_cancel.UseVisualStyleBackColor = true;
      button_cancel.Click += button_cancel_Click;
      // 
      // button_inv
      // 
      resources.ApplyResources(button_inv, "button_inv");
      button_inv.Image = ResLibViewerImages.Toggle_Checked;
      button_inv.Name = "button_inv";
      button_inv.UseVisualStyleBackColor = true;
      button_inv.Click += button_inv_Click;
      // 
      // button_none
      // 
      resources.ApplyResources(button_none, "button_none");
      button_none.Image = ResLibViewerImages.Uncheck_All;
      button_none.Name = "button_none";
      button_none.UseVisualStyleBackColor = true;
      button_none.Click += button_none_Click;
      // 
      // button_all
      // 
      resources.ApplyResources(button_all, "button_all");
      button_all.Image = ResLibViewerImages.Check_All;
      button_all.Name = "button_all";
      button_all.UseVisualStyleBackColor = true;
      button_all.Click += button_all_Click;
      // 
      // checkedListBox1
      // 
      resources.ApplyResources(checkedListBox1, "checkedListBox1");
      checkedListBox1.CheckOnClick = true;
      checkedListBox1.FormattingEnabled = true;
      checkedListBox1.Name = "checkedListBox1";
      // 
      // checkBox_PreventMultiParts
      // 
      resources.ApplyResources(checkBox_PreventMultiParts, "checkBox_PreventMultiParts");
      checkBox_PreventMultiParts.Name = "checkBox_PreventMultiParts";
      checkBox_PreventMultiParts.UseVisualStyleBackColor = true;
      // 
      // extentControl1
      // 
      extentControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(extentControl1, "extentControl1");
      extentControl1.Name = "extentControl1";
      // 
      // PolygonizeRasterForm
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      Controls.Add(extentControl1);
      Controls.Add(checkBox_PreventMultiParts);
      Controls.Add(button_inv);
      Controls.Add(button_none);
      Controls.Add(button_all);
      Controls.Add(checkedListBox1);
      Controls.Add(button_cancel);
      Controls.Add(button_SelectLayer);
      Controls.Add(textBox_SelectedLayer);
      Controls.Add(label3);
      Controls.Add(button_browse);
      Controls.Add(label2);
      Controls.Add(textBox_file);
      Controls.Add(btnShowHelp);
      Controls.Add(button_start);
      Controls.Add(label1);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "PolygonizeRasterForm";
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_browse;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBox_file;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button button_SelectLayer;
    private System.Windows.Forms.TextBox textBox_SelectedLayer;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.Button button_inv;
    private System.Windows.Forms.Button button_none;
    private System.Windows.Forms.Button button_all;
    private CheckedListBoxEx checkedListBox1;
    private System.Windows.Forms.CheckBox checkBox_PreventMultiParts;
    private ExtentControl extentControl1;
  }
}
