namespace QUARONEX.LibGo.WinForms.Forms;

partial class MessageBoxExForm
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
        iconBox = new PictureBox();
        messageBox = new RichTextBox();
        buttonPanel = new FlowLayoutPanel();
        saveResponseCheckBox = new CheckBox();
        toolTip = new ToolTip(components);
        SuspendLayout();
        // 
        // iconBox
        // 
        iconBox.Location = new Point(12, 12);
        iconBox.Size = new Size(32, 32);
        iconBox.SizeMode = PictureBoxSizeMode.CenterImage;
        // 
        // messageBox
        // 
        messageBox.BorderStyle = BorderStyle.None;
        messageBox.BackColor = SystemColors.Control;
        messageBox.Location = new Point(56, 12);
        messageBox.ReadOnly = true;
        messageBox.TabStop = false;
        messageBox.ScrollBars = RichTextBoxScrollBars.Vertical;
        messageBox.LinkClicked += (_, e) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.LinkText) { UseShellExecute = true });
        // 
        // saveResponseCheckBox
        // 
        saveResponseCheckBox.AutoSize = true;
        saveResponseCheckBox.Dock = DockStyle.Bottom;
        saveResponseCheckBox.Padding = new Padding(12, 0, 0, 4);
        saveResponseCheckBox.Text = ResMessageBoxEx.Do_not_ask_again;
        // 
        // buttonPanel
        // 
        buttonPanel.AutoSize = true;
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.FlowDirection = FlowDirection.RightToLeft;
        buttonPanel.Padding = new Padding(8);
        // 
        // MessageBoxExForm
        // 
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        Controls.Add(messageBox);
        Controls.Add(iconBox);
        Controls.Add(saveResponseCheckBox);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Padding = new Padding(0, 0, 12, 0);
        ShowIcon = false;
        ShowInTaskbar = false;
        ResumeLayout(false);
        PerformLayout();
    }

    private PictureBox iconBox;
    private RichTextBox messageBox;
    private FlowLayoutPanel buttonPanel;
    private CheckBox saveResponseCheckBox;
    private ToolTip toolTip;
}
