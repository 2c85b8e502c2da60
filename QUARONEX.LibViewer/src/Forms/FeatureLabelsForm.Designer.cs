namespace QUARONEX.LibViewer.Forms;

partial class FeatureLabelsForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureLabelsForm));
        this.button_ok = new System.Windows.Forms.Button();
        this.textBox_string = new System.Windows.Forms.TextBox();
        this.listBox1 = new System.Windows.Forms.ListBox();
        this.label1 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.button_cancel = new System.Windows.Forms.Button();
        this.btnShowHelp = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // button_ok
        // 
        resources.ApplyResources(this.button_ok, "button_ok");
        this.button_ok.Name = "button_ok";
        this.button_ok.UseVisualStyleBackColor = true;
        this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
        // 
        // textBox_string
        // 
        resources.ApplyResources(this.textBox_string, "textBox_string");
        this.textBox_string.Name = "textBox_string";
        // 
        // listBox1
        // 
        this.listBox1.FormattingEnabled = true;
        resources.ApplyResources(this.listBox1, "listBox1");
        this.listBox1.Name = "listBox1";
        this.listBox1.SelectionMode = System.Windows.Forms.SelectionMode.None;
        this.listBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseClick);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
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
        this.btnShowHelp.Image = ResLibViewerImages.help_unselected;
        this.btnShowHelp.Name = "btnShowHelp";
        this.btnShowHelp.TabStop = false;
        this.btnShowHelp.UseVisualStyleBackColor = false;
        // 
        // FeatureLabelsForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.btnShowHelp);
        this.Controls.Add(this.button_cancel);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.listBox1);
        this.Controls.Add(this.button_ok);
        this.Controls.Add(this.textBox_string);
        this.MinimizeBox = false;
        this.Name = "FeatureLabelsForm";
        this.ShowIcon = false;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private System.Windows.Forms.Button button_ok;
    private System.Windows.Forms.TextBox textBox_string;
    private System.Windows.Forms.ListBox listBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button button_cancel;
    private System.Windows.Forms.Button btnShowHelp;
}
