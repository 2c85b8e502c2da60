namespace QUARONEX.LibViewer.Forms
{
  partial class SelectLinesForm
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

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.button_SelectLayer1 = new System.Windows.Forms.Button();
      this.textBox_SelectedLayer1 = new System.Windows.Forms.TextBox();
      this.checkBox_selected = new System.Windows.Forms.CheckBox();
      this.checkBoxEmpty = new System.Windows.Forms.CheckBox();
      this.checkBoxMultiPart = new System.Windows.Forms.CheckBox();
      this.checkBoxLength = new System.Windows.Forms.CheckBox();
      this.textBoxLength = new System.Windows.Forms.TextBox();
      this.checkBoxSegmentLength = new System.Windows.Forms.CheckBox();
      this.textBoxSegmentLength = new System.Windows.Forms.TextBox();
      this.checkBoxCloser = new System.Windows.Forms.CheckBox();
      this.textBoxDist = new System.Windows.Forms.TextBox();
      this.checkBoxCloserWithinLayer = new System.Windows.Forms.CheckBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.radioButtonSelect = new System.Windows.Forms.RadioButton();
      this.radioButtonAdd = new System.Windows.Forms.RadioButton();
      this.radioButtonRemove = new System.Windows.Forms.RadioButton();
      this.button_start = new System.Windows.Forms.Button();
      this.button_cancel = new System.Windows.Forms.Button();
      this.btnShowHelp = new System.Windows.Forms.Button();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      this.button_SelectLayer1.Image = global::QUARONEX.LibViewer.ResLibViewerImages.select_layer_small;
      this.button_SelectLayer1.Location = new System.Drawing.Point(12, 12);
      this.button_SelectLayer1.Name = "button_SelectLayer1";
      this.button_SelectLayer1.Size = new System.Drawing.Size(28, 24);
      this.button_SelectLayer1.UseVisualStyleBackColor = true;
      this.button_SelectLayer1.Click += new System.EventHandler(this.button_SelectLayer1_Click);
      this.textBox_SelectedLayer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      this.textBox_SelectedLayer1.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
      this.textBox_SelectedLayer1.Location = new System.Drawing.Point(46, 12);
      this.textBox_SelectedLayer1.Name = "textBox_SelectedLayer1";
      this.textBox_SelectedLayer1.ReadOnly = true;
      this.textBox_SelectedLayer1.Size = new System.Drawing.Size(306, 23);
      this.checkBox_selected.AutoSize = true;
      this.checkBox_selected.Location = new System.Drawing.Point(12, 42);
      this.checkBox_selected.Name = "checkBox_selected";
      this.checkBox_selected.Text = "Selected features only";
      this.checkBox_selected.UseVisualStyleBackColor = true;
      this.checkBoxEmpty.AutoSize = true;
      this.checkBoxEmpty.Location = new System.Drawing.Point(12, 72);
      this.checkBoxEmpty.Name = "checkBoxEmpty";
      this.checkBoxEmpty.Text = "Empty geometry";
      this.checkBoxEmpty.UseVisualStyleBackColor = true;
      this.checkBoxMultiPart.AutoSize = true;
      this.checkBoxMultiPart.Location = new System.Drawing.Point(12, 100);
      this.checkBoxMultiPart.Name = "checkBoxMultiPart";
      this.checkBoxMultiPart.Text = "Multipart";
      this.checkBoxMultiPart.UseVisualStyleBackColor = true;
      this.checkBoxLength.AutoSize = true;
      this.checkBoxLength.Location = new System.Drawing.Point(12, 128);
      this.checkBoxLength.Name = "checkBoxLength";
      this.checkBoxLength.Text = "Length smaller than [m]:";
      this.checkBoxLength.UseVisualStyleBackColor = true;
      this.textBoxLength.Location = new System.Drawing.Point(232, 126);
      this.textBoxLength.Name = "textBoxLength";
      this.textBoxLength.Size = new System.Drawing.Size(120, 23);
      this.checkBoxSegmentLength.AutoSize = true;
      this.checkBoxSegmentLength.Location = new System.Drawing.Point(12, 156);
      this.checkBoxSegmentLength.Name = "checkBoxSegmentLength";
      this.checkBoxSegmentLength.Text = "Segment shorter than [m]:";
      this.checkBoxSegmentLength.UseVisualStyleBackColor = true;
      this.textBoxSegmentLength.Location = new System.Drawing.Point(232, 154);
      this.textBoxSegmentLength.Name = "textBoxSegmentLength";
      this.textBoxSegmentLength.Size = new System.Drawing.Size(120, 23);
      this.checkBoxCloser.AutoSize = true;
      this.checkBoxCloser.Location = new System.Drawing.Point(12, 184);
      this.checkBoxCloser.Name = "checkBoxCloser";
      this.checkBoxCloser.Text = "Closer than [m]:";
      this.checkBoxCloser.UseVisualStyleBackColor = true;
      this.textBoxDist.Location = new System.Drawing.Point(232, 182);
      this.textBoxDist.Name = "textBoxDist";
      this.textBoxDist.Size = new System.Drawing.Size(120, 23);
      this.checkBoxCloserWithinLayer.AutoSize = true;
      this.checkBoxCloserWithinLayer.Location = new System.Drawing.Point(12, 212);
      this.checkBoxCloserWithinLayer.Name = "checkBoxCloserWithinLayer";
      this.checkBoxCloserWithinLayer.Text = "Closer only within a layer";
      this.checkBoxCloserWithinLayer.UseVisualStyleBackColor = true;
      this.groupBox1.Controls.Add(this.radioButtonSelect);
      this.groupBox1.Controls.Add(this.radioButtonAdd);
      this.groupBox1.Controls.Add(this.radioButtonRemove);
      this.groupBox1.Location = new System.Drawing.Point(12, 240);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(340, 48);
      this.radioButtonSelect.AutoSize = true;
      this.radioButtonSelect.Location = new System.Drawing.Point(10, 20);
      this.radioButtonSelect.Name = "radioButtonSelect";
      this.radioButtonSelect.Text = "Select";
      this.radioButtonSelect.UseVisualStyleBackColor = true;
      this.radioButtonAdd.AutoSize = true;
      this.radioButtonAdd.Location = new System.Drawing.Point(120, 20);
      this.radioButtonAdd.Name = "radioButtonAdd";
      this.radioButtonAdd.Text = "Add";
      this.radioButtonAdd.UseVisualStyleBackColor = true;
      this.radioButtonRemove.AutoSize = true;
      this.radioButtonRemove.Location = new System.Drawing.Point(230, 20);
      this.radioButtonRemove.Name = "radioButtonRemove";
      this.radioButtonRemove.Text = "Remove";
      this.radioButtonRemove.UseVisualStyleBackColor = true;
      this.radioButtonSelect.Checked = true;
      this.button_start.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.button_start.Location = new System.Drawing.Point(196, 300);
      this.button_start.Name = "button_start";
      this.button_start.Size = new System.Drawing.Size(75, 23);
      this.button_start.Text = "Start";
      this.button_start.UseVisualStyleBackColor = true;
      this.button_start.Click += new System.EventHandler(this.button_start_Click);
      this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button_cancel.Location = new System.Drawing.Point(277, 300);
      this.button_cancel.Name = "button_cancel";
      this.button_cancel.Size = new System.Drawing.Size(75, 23);
      this.button_cancel.Text = "Cancel";
      this.button_cancel.UseVisualStyleBackColor = true;
      this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
      this.btnShowHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
      this.btnShowHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      this.btnShowHelp.FlatAppearance.BorderSize = 0;
      this.btnShowHelp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
      this.btnShowHelp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
      this.btnShowHelp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnShowHelp.Image = global::QUARONEX.LibViewer.ResLibViewerImages.help_unselected;
      this.btnShowHelp.Location = new System.Drawing.Point(12, 300);
      this.btnShowHelp.Name = "btnShowHelp";
      this.btnShowHelp.Size = new System.Drawing.Size(24, 24);
      this.btnShowHelp.TabStop = false;
      this.btnShowHelp.UseVisualStyleBackColor = false;
      this.AcceptButton = this.button_start;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.button_cancel;
      this.ClientSize = new System.Drawing.Size(364, 335);
      this.Controls.Add(this.button_SelectLayer1);
      this.Controls.Add(this.textBox_SelectedLayer1);
      this.Controls.Add(this.checkBox_selected);
      this.Controls.Add(this.checkBoxEmpty);
      this.Controls.Add(this.checkBoxMultiPart);
      this.Controls.Add(this.checkBoxLength);
      this.Controls.Add(this.textBoxLength);
      this.Controls.Add(this.checkBoxSegmentLength);
      this.Controls.Add(this.textBoxSegmentLength);
      this.Controls.Add(this.checkBoxCloser);
      this.Controls.Add(this.textBoxDist);
      this.Controls.Add(this.checkBoxCloserWithinLayer);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.button_start);
      this.Controls.Add(this.button_cancel);
      this.Controls.Add(this.btnShowHelp);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectLinesForm";
      this.ShowIcon = false;
      this.Text = "Select Lines";
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private System.Windows.Forms.Button button_SelectLayer1;
    private System.Windows.Forms.TextBox textBox_SelectedLayer1;
    private System.Windows.Forms.CheckBox checkBox_selected;
    private System.Windows.Forms.CheckBox checkBoxEmpty;
    private System.Windows.Forms.CheckBox checkBoxMultiPart;
    private System.Windows.Forms.CheckBox checkBoxLength;
    private System.Windows.Forms.TextBox textBoxLength;
    private System.Windows.Forms.CheckBox checkBoxSegmentLength;
    private System.Windows.Forms.TextBox textBoxSegmentLength;
    private System.Windows.Forms.CheckBox checkBoxCloser;
    private System.Windows.Forms.TextBox textBoxDist;
    private System.Windows.Forms.CheckBox checkBoxCloserWithinLayer;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.RadioButton radioButtonSelect;
    private System.Windows.Forms.RadioButton radioButtonAdd;
    private System.Windows.Forms.RadioButton radioButtonRemove;
    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.Button btnShowHelp;
  }
}
