namespace QUARONEX.LibViewer.Forms;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public partial class CleanGeometriesForm
{
  private IContainer components;
  private Button button_start;
  private Label label1;
  private Button btnShowHelp;
  private Button button_SelectLayer;
  private TextBox textBox_SelectedLayer;
  private Button button_cancel;
  private CheckBox checkBoxMissingVertices;
  private Button button_BrowseOutput;
  private TextBox textBox_Output;
  private CheckBox checkBoxLogProblems;
  private CheckBox checkBoxFindLoops;
  private CheckBox checkBoxComputeDifferences;
  private Button buttonBrowseDifferences;
  private TextBox textBoxDifferences;

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof (CleanGeometriesForm));
        this.button_start = new Button();
        this.label1 = new Label();
        this.btnShowHelp = new Button();
        this.button_SelectLayer = new Button();
        this.textBox_SelectedLayer = new TextBox();
        this.button_cancel = new Button();
        this.checkBoxMissingVertices = new CheckBox();
        this.button_BrowseOutput = new Button();
        this.textBox_Output = new TextBox();
        this.checkBoxLogProblems = new CheckBox();
        this.checkBoxFindLoops = new CheckBox();
        this.checkBoxComputeDifferences = new CheckBox();
        this.buttonBrowseDifferences = new Button();
        this.textBoxDifferences = new TextBox();
        this.SuspendLayout();
        resources.ApplyResources((object) this.button_start, "button_start");
        this.button_start.Name = "button_start";
        this.button_start.UseVisualStyleBackColor = true;
        this.button_start.Click += new EventHandler(this.button_start_Click);
        resources.ApplyResources((object) this.label1, "label1");
        this.label1.Name = "label1";
        resources.ApplyResources((object) this.btnShowHelp, "btnShowHelp");
        this.btnShowHelp.Cursor = Cursors.Hand;
        this.btnShowHelp.FlatAppearance.BorderSize = 0;
        this.btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        this.btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        this.btnShowHelp.Image = (Image) ResLibViewerImages.help_unselected;
        this.btnShowHelp.Name = "btnShowHelp";
        this.btnShowHelp.TabStop = false;
        this.btnShowHelp.UseVisualStyleBackColor = false;
        resources.ApplyResources((object) this.button_SelectLayer, "button_SelectLayer");
        this.button_SelectLayer.Image = (Image) ResLibViewerImages.select_layer_small;
        this.button_SelectLayer.Name = "button_SelectLayer";
        this.button_SelectLayer.UseVisualStyleBackColor = true;
        this.button_SelectLayer.Click += new EventHandler(this.button_SelectLayer_Click);
        resources.ApplyResources((object) this.textBox_SelectedLayer, "textBox_SelectedLayer");
        this.textBox_SelectedLayer.BackColor = Color.FromArgb(235, 240, 245);
        this.textBox_SelectedLayer.Name = "textBox_SelectedLayer";
        this.textBox_SelectedLayer.ReadOnly = true;
        resources.ApplyResources((object) this.button_cancel, "button_cancel");
        this.button_cancel.Name = "button_cancel";
        this.button_cancel.UseVisualStyleBackColor = true;
        this.button_cancel.Click += new EventHandler(this.button_cancel_Click);
        resources.ApplyResources((object) this.checkBoxMissingVertices, "checkBoxMissingVertices");
        this.checkBoxMissingVertices.Checked = true;
        this.checkBoxMissingVertices.CheckState = CheckState.Checked;
        this.checkBoxMissingVertices.Name = "checkBoxMissingVertices";
        this.checkBoxMissingVertices.UseVisualStyleBackColor = true;
        resources.ApplyResources((object) this.button_BrowseOutput, "button_BrowseOutput");
        this.button_BrowseOutput.Name = "button_BrowseOutput";
        this.button_BrowseOutput.UseVisualStyleBackColor = true;
        this.button_BrowseOutput.Click += new EventHandler(this.button_BrowseOutput_Click);
        resources.ApplyResources((object) this.textBox_Output, "textBox_Output");
        this.textBox_Output.Name = "textBox_Output";
        this.checkBoxLogProblems.Checked = true;
        this.checkBoxLogProblems.CheckState = CheckState.Checked;
        resources.ApplyResources((object) this.checkBoxLogProblems, "checkBoxLogProblems");
        this.checkBoxLogProblems.Name = "checkBoxLogProblems";
        this.checkBoxLogProblems.UseVisualStyleBackColor = true;
        this.checkBoxLogProblems.CheckedChanged += new EventHandler(this.checkBoxLogProblems_CheckedChanged);
        resources.ApplyResources((object) this.checkBoxFindLoops, "checkBoxFindLoops");
        this.checkBoxFindLoops.Name = "checkBoxFindLoops";
        this.checkBoxFindLoops.UseVisualStyleBackColor = true;
        resources.ApplyResources((object) this.checkBoxComputeDifferences, "checkBoxComputeDifferences");
        this.checkBoxComputeDifferences.Name = "checkBoxComputeDifferences";
        this.checkBoxComputeDifferences.UseVisualStyleBackColor = true;
        this.checkBoxComputeDifferences.CheckedChanged += new EventHandler(this.checkBoxComputeDifferences_CheckedChanged);
        resources.ApplyResources((object) this.buttonBrowseDifferences, "buttonBrowseDifferences");
        this.buttonBrowseDifferences.Name = "buttonBrowseDifferences";
        this.buttonBrowseDifferences.UseVisualStyleBackColor = true;
        this.buttonBrowseDifferences.Click += new EventHandler(this.buttonBrowseDifferences_Click);
        resources.ApplyResources((object) this.textBoxDifferences, "textBoxDifferences");
        this.textBoxDifferences.Name = "textBoxDifferences";
        resources.ApplyResources((object) this, "$this");
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Controls.Add((Control) this.checkBoxComputeDifferences);
        this.Controls.Add((Control) this.buttonBrowseDifferences);
        this.Controls.Add((Control) this.textBoxDifferences);
        this.Controls.Add((Control) this.checkBoxFindLoops);
        this.Controls.Add((Control) this.checkBoxLogProblems);
        this.Controls.Add((Control) this.button_BrowseOutput);
        this.Controls.Add((Control) this.textBox_Output);
        this.Controls.Add((Control) this.checkBoxMissingVertices);
        this.Controls.Add((Control) this.button_cancel);
        this.Controls.Add((Control) this.textBox_SelectedLayer);
        this.Controls.Add((Control) this.button_SelectLayer);
        this.Controls.Add((Control) this.btnShowHelp);
        this.Controls.Add((Control) this.button_start);
        this.Controls.Add((Control) this.label1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = nameof (CleanGeometriesForm);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
