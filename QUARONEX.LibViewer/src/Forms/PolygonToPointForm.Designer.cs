
namespace QUARONEX.LibViewer.Forms;

partial class PolygonToPointForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygonToPointForm));
        button_start = new System.Windows.Forms.Button();
        label1 = new System.Windows.Forms.Label();
        btnShowHelp = new System.Windows.Forms.Button();
        button_browse = new System.Windows.Forms.Button();
        label2 = new System.Windows.Forms.Label();
        textBox_file = new System.Windows.Forms.TextBox();
        checkBox_selected = new System.Windows.Forms.CheckBox();
        button_SelectLayer = new System.Windows.Forms.Button();
        textBox_SelectedLayer = new System.Windows.Forms.TextBox();
        button_cancel = new System.Windows.Forms.Button();
        radioButtonAllPoints = new System.Windows.Forms.RadioButton();
        radioButtonCentroid = new System.Windows.Forms.RadioButton();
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
        // checkBox_selected
        // 
        resources.ApplyResources(checkBox_selected, "checkBox_selected");
        checkBox_selected.Name = "checkBox_selected";
        checkBox_selected.UseVisualStyleBackColor = true;
        // 
        // button_SelectLayer
        // 
        button_SelectLayer.Image = ResLibViewerImages.select_layer_small;
        resources.ApplyResources(button_SelectLayer, "button_SelectLayer");
        button_SelectLayer.Name = "button_SelectLayer";
        button_SelectLayer.UseVisualStyleBackColor = true;
        button_SelectLayer.Click += button_SelectLayer_Click;
        // 
        // textBox_SelectedLayer
        // 
        textBox_SelectedLayer.BackColor = System.Drawing.Color.FromArgb(235, 240, 245);
        resources.ApplyResources(textBox_SelectedLayer, "textBox_SelectedLayer");
        textBox_SelectedLayer.Name = "textBox_SelectedLayer";
        textBox_SelectedLayer.ReadOnly = true;
        // 
        // button_cancel
        // 
        resources.ApplyResources(button_cancel, "button_cancel");
        button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        button_cancel.Name = "button_cancel";
        button_cancel.UseVisualStyleBackColor = true;
        button_cancel.Click += button_cancel_Click;
        // 
        // radioButtonAllPoints
        // 
        resources.ApplyResources(radioButtonAllPoints, "radioButtonAllPoints");
        radioButtonAllPoints.Checked = true;
        radioButtonAllPoints.Name = "radioButtonAllPoints";
        radioButtonAllPoints.TabStop = true;
        radioButtonAllPoints.UseVisualStyleBackColor = true;
        // 
        // radioButtonCentroid
        // 
        resources.ApplyResources(radioButtonCentroid, "radioButtonCentroid");
        radioButtonCentroid.Name = "radioButtonCentroid";
        radioButtonCentroid.UseVisualStyleBackColor = true;
        // 
        // PolygonToPointForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        CancelButton = button_cancel;
        Controls.Add(radioButtonCentroid);
        Controls.Add(radioButtonAllPoints);
        Controls.Add(button_cancel);
        Controls.Add(textBox_SelectedLayer);
        Controls.Add(button_SelectLayer);
        Controls.Add(checkBox_selected);
        Controls.Add(button_browse);
        Controls.Add(label2);
        Controls.Add(textBox_file);
        Controls.Add(btnShowHelp);
        Controls.Add(button_start);
        Controls.Add(label1);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PolygonToPointForm";
        ResumeLayout(false);
        PerformLayout();
    }

    private System.Windows.Forms.Button button_start;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button btnShowHelp;
    private System.Windows.Forms.Button button_browse;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBox_file;
    private System.Windows.Forms.CheckBox checkBox_selected;
    private System.Windows.Forms.Button button_SelectLayer;
    private System.Windows.Forms.TextBox textBox_SelectedLayer;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.RadioButton radioButtonAllPoints;
    private System.Windows.Forms.RadioButton radioButtonCentroid;
}
