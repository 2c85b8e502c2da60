using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms;

partial class GoToForm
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
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GoToForm));
        label_y = new Label();
        radioButton_gepgraphic = new RadioButton();
        radioButton_mapxy = new RadioButton();
        label_x = new Label();
        button_goto = new Button();
        button_createPointGraphics = new Button();
        toolTip1 = new ToolTip(components);
        maskedTextBox_X = new MaskedTextBox();
        maskedTextBox_Y = new MaskedTextBox();
        radioButton_DD = new RadioButton();
        radioButton_DM = new RadioButton();
        radioButton_DMS = new RadioButton();
        panel_DMS = new Panel();
        button_cancel = new Button();
        radioButton_MGRS = new RadioButton();
        btnShowHelp = new Button();
        radioButton_customxy = new RadioButton();
        button_selectSpatRef = new Button();
        textBox_mapSpatRef = new TextBox();
        textBox_customSpatRef = new TextBox();
        panel_DMS.SuspendLayout();
        SuspendLayout();
        // 
        // label_y
        // 
        resources.ApplyResources(label_y, "label_y");
        label_y.Name = "label_y";
        // 
        // radioButton_gepgraphic
        // 
        radioButton_gepgraphic.Checked = true;
        resources.ApplyResources(radioButton_gepgraphic, "radioButton_gepgraphic");
        radioButton_gepgraphic.Name = "radioButton_gepgraphic";
        radioButton_gepgraphic.TabStop = true;
        radioButton_gepgraphic.UseVisualStyleBackColor = true;
        radioButton_gepgraphic.CheckedChanged += radioButton_CheckedChanged;
        // 
        // radioButton_mapxy
        // 
        resources.ApplyResources(radioButton_mapxy, "radioButton_mapxy");
        radioButton_mapxy.Name = "radioButton_mapxy";
        radioButton_mapxy.TabStop = true;
        radioButton_mapxy.UseVisualStyleBackColor = true;
        radioButton_mapxy.CheckedChanged += radioButton_CheckedChanged;
        // 
        // label_x
        // 
        resources.ApplyResources(label_x, "label_x");
        label_x.Name = "label_x";
        // 
        // button_goto
        // 
        resources.ApplyResources(button_goto, "button_goto");
        button_goto.Name = "button_goto";
        button_goto.UseVisualStyleBackColor = true;
        button_goto.Click += button_goto_Click;
        // 
        // button_createPointGraphics
        // 
        resources.ApplyResources(button_createPointGraphics, "button_createPointGraphics");
        button_createPointGraphics.Image = ResLibViewerImages.CreateRefPoint;
        button_createPointGraphics.Name = "button_createPointGraphics";
        toolTip1.SetToolTip(button_createPointGraphics, resources.GetString("button_createPointGraphics.ToolTip"));
        button_createPointGraphics.UseVisualStyleBackColor = true;
        button_createPointGraphics.Click += button_createPointGraphics_Click;
        // 
        // maskedTextBox_X
        // 
        resources.ApplyResources(maskedTextBox_X, "maskedTextBox_X");
        maskedTextBox_X.Name = "maskedTextBox_X";
        maskedTextBox_X.KeyPress += maskedTextBox_KeyPress;
        // 
        // maskedTextBox_Y
        // 
        resources.ApplyResources(maskedTextBox_Y, "maskedTextBox_Y");
        maskedTextBox_Y.Name = "maskedTextBox_Y";
        maskedTextBox_Y.KeyPress += maskedTextBox_KeyPress;
        // 
        // radioButton_DD
        // 
        resources.ApplyResources(radioButton_DD, "radioButton_DD");
        radioButton_DD.Checked = true;
        radioButton_DD.Name = "radioButton_DD";
        radioButton_DD.TabStop = true;
        radioButton_DD.UseVisualStyleBackColor = true;
        radioButton_DD.CheckedChanged += radioButton_DD_CheckedChanged;
        // 
        // radioButton_DM
        // 
        resources.ApplyResources(radioButton_DM, "radioButton_DM");
        radioButton_DM.Name = "radioButton_DM";
        radioButton_DM.UseVisualStyleBackColor = true;
        radioButton_DM.CheckedChanged += radioButton_DM_CheckedChanged;
        // 
        // radioButton_DMS
        // 
        resources.ApplyResources(radioButton_DMS, "radioButton_DMS");
        radioButton_DMS.Name = "radioButton_DMS";
        radioButton_DMS.UseVisualStyleBackColor = true;
        radioButton_DMS.CheckedChanged += radioButton_DMS_CheckedChanged;
        // 
        // panel_DMS
        // 
        resources.ApplyResources(panel_DMS, "panel_DMS");
        panel_DMS.BackColor = SystemColors.ControlLight;
        panel_DMS.Controls.Add(radioButton_DMS);
        panel_DMS.Controls.Add(radioButton_DM);
        panel_DMS.Controls.Add(radioButton_DD);
        panel_DMS.Name = "panel_DMS";
        // 
        // button_cancel
        // 
        resources.ApplyResources(button_cancel, "button_cancel");
        button_cancel.Name = "button_cancel";
        button_cancel.UseVisualStyleBackColor = true;
        button_cancel.Click += button_cancel_Click;
        // 
        // radioButton_MGRS
        // 
        resources.ApplyResources(radioButton_MGRS, "radioButton_MGRS");
        radioButton_MGRS.Name = "radioButton_MGRS";
        radioButton_MGRS.TabStop = true;
        radioButton_MGRS.UseVisualStyleBackColor = true;
        radioButton_MGRS.CheckedChanged += radioButton_CheckedChanged;
        // 
        // btnShowHelp
        // 
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        // 
        // radioButton_customxy
        // 
        resources.ApplyResources(radioButton_customxy, "radioButton_customxy");
        radioButton_customxy.Name = "radioButton_customxy";
        radioButton_customxy.TabStop = true;
        radioButton_customxy.UseVisualStyleBackColor = true;
        // 
        // button_selectSpatRef
        // 
        resources.ApplyResources(button_selectSpatRef, "button_selectSpatRef");
        button_selectSpatRef.Name = "button_selectSpatRef";
        button_selectSpatRef.UseVisualStyleBackColor = true;
        button_selectSpatRef.Click += button_selectSpatRef_Click;
        // 
        // textBox_mapSpatRef
        // 
        resources.ApplyResources(textBox_mapSpatRef, "textBox_mapSpatRef");
        textBox_mapSpatRef.Name = "textBox_mapSpatRef";
        textBox_mapSpatRef.ReadOnly = true;
        // 
        // textBox_customSpatRef
        // 
        resources.ApplyResources(textBox_customSpatRef, "textBox_customSpatRef");
        textBox_customSpatRef.Name = "textBox_customSpatRef";
        textBox_customSpatRef.ReadOnly = true;
        // 
        // GoToForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(textBox_customSpatRef);
        Controls.Add(textBox_mapSpatRef);
        Controls.Add(button_selectSpatRef);
        Controls.Add(radioButton_customxy);
        Controls.Add(btnShowHelp);
        Controls.Add(radioButton_MGRS);
        Controls.Add(button_cancel);
        Controls.Add(panel_DMS);
        Controls.Add(maskedTextBox_Y);
        Controls.Add(maskedTextBox_X);
        Controls.Add(button_createPointGraphics);
        Controls.Add(button_goto);
        Controls.Add(label_x);
        Controls.Add(radioButton_mapxy);
        Controls.Add(radioButton_gepgraphic);
        Controls.Add(label_y);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "GoToForm";
        panel_DMS.ResumeLayout(false);
        panel_DMS.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    private Label label_y;
    private RadioButton radioButton_gepgraphic;
    private RadioButton radioButton_mapxy;
    private Label label_x;
    private Button button_goto;
    private Button button_createPointGraphics;
    private ToolTip toolTip1;
    private MaskedTextBox maskedTextBox_X;
    private MaskedTextBox maskedTextBox_Y;
    private RadioButton radioButton_DD;
    private RadioButton radioButton_DM;
    private RadioButton radioButton_DMS;
    private Panel panel_DMS;
    private Button button_cancel;
    private RadioButton radioButton_MGRS;
    private Button btnShowHelp;
    private RadioButton radioButton_customxy;
    private Button button_selectSpatRef;
    private TextBox textBox_mapSpatRef;
    private TextBox textBox_customSpatRef;
}
