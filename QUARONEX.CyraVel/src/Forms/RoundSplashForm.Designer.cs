namespace QUARONEX.CyraVel.Forms;

partial class RoundSplashForm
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
        lblCopyright = new Label();
        lblVersion = new Label();
        SuspendLayout();
        // 
        // lblCopyright
        // 
        lblCopyright.AutoSize = true;
        lblCopyright.BackColor = Color.Transparent;
        lblCopyright.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        lblCopyright.ForeColor = Color.FromArgb(51, 61, 61);
        lblCopyright.Location = new Point(48, 232);
        lblCopyright.Name = "lblCopyright";
        lblCopyright.Size = new Size(75, 15);
        lblCopyright.TabIndex = 9;
        lblCopyright.Text = "<Copyright>";
        lblCopyright.UseWaitCursor = true;
        // 
        // lblVersion
        // 
        lblVersion.AutoSize = true;
        lblVersion.BackColor = Color.Transparent;
        lblVersion.Font = new Font("Arial", 11.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
        lblVersion.ForeColor = Color.FromArgb(51, 61, 61);
        lblVersion.Location = new Point(48, 203);
        lblVersion.Name = "lblVersion";
        lblVersion.Size = new Size(79, 18);
        lblVersion.TabIndex = 8;
        lblVersion.Text = "<Version>";
        lblVersion.UseWaitCursor = true;
        // 
        // RoundSplashForm
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = Color.White;
        BackgroundImage = ResCyraVelImages.Splash;
        BackgroundImageLayout = ImageLayout.Zoom;
        ClientSize = new Size(397, 266);
        Controls.Add(lblCopyright);
        Controls.Add(lblVersion);
        FormBorderStyle = FormBorderStyle.None;
        Name = "RoundSplashForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = "frmRoundSplash";
        UseWaitCursor = true;
        ResumeLayout(false);
        PerformLayout();
    }

    private Label lblCopyright;
    private Label lblVersion;
}
