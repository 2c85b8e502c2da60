namespace QUARONEX.CyraVel.Forms;

partial class LicenseAgreementForm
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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseAgreementForm));
        label1 = new Label();
        linkLabel_licenseDir = new LinkLabel();
        button_Accept = new Button();
        button_Decline = new Button();
        SuspendLayout();
        // 
        // label1
        // 
        label1.BackColor = Color.Transparent;
        resources.ApplyResources(label1, "label1");
        label1.ForeColor = Color.FromArgb(51, 61, 61);
        label1.Name = "label1";
        // 
        // linkLabel_licenseDir
        // 
        linkLabel_licenseDir.BackColor = Color.Transparent;
        resources.ApplyResources(linkLabel_licenseDir, "linkLabel_licenseDir");
        linkLabel_licenseDir.Name = "linkLabel_licenseDir";
        linkLabel_licenseDir.TabStop = true;
        linkLabel_licenseDir.LinkClicked += linkLabel_licenseDir_LinkClicked;
        // 
        // button_Accept
        // 
        resources.ApplyResources(button_Accept, "button_Accept");
        button_Accept.Name = "button_Accept";
        button_Accept.UseVisualStyleBackColor = true;
        button_Accept.Click += button_Accept_Click;
        // 
        // button_Decline
        // 
        resources.ApplyResources(button_Decline, "button_Decline");
        button_Decline.Name = "button_Decline";
        button_Decline.UseVisualStyleBackColor = true;
        button_Decline.Click += button_Decline_Click;
        // 
        // LicenseAgreementForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = Color.White;
        Controls.Add(button_Decline);
        Controls.Add(button_Accept);
        Controls.Add(linkLabel_licenseDir);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.None;
        Name = "LicenseAgreementForm";
        ShowIcon = false;
        ResumeLayout(false);
    }

    private Label label1;
    private LinkLabel linkLabel_licenseDir;
    private Button button_Accept;
    private Button button_Decline;
}
