/*
 * Dialog that collects a session name, port and two network options, then starts a multi-user
 * server through ServerStarter. The Start click parses the port, builds the options and closes
 * with OK only if startup does not throw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.MultiUser;

namespace QUARONEX.LibViewer.View3D.Forms;

public class StartServerForm : Form
{
    private IContainer components;

    private Button buttonStart;

    private Button btnShowHelp;

    private Label label2;

    private TextBox txtSessionName;

    private Label label1;

    private TextBox txtPort;

    private CheckBox checkBoxDiscoverable;

    private CheckBox checkBoxNatHolePunching;

    public int Port { get; private set; }

    public StartServerForm(int port)
    {
        // Set before the controls exist, so Port holds the caller's value even if the dialog is
        // cancelled.
        Port = port;
        InitializeComponent();
        txtSessionName.Text = "View 3D MultiUser Session";
        txtPort.Text = port.ToString();
        HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
    }

    private void buttonStart_Click(object sender, EventArgs e)
    {
        try
        {
            // Non-numeric or out-of-range text throws here, before any server start, and is caught
            // below.
            Port = int.Parse(txtPort.Text);
            // Checkbox states are inverted into Disable flags; both boxes start checked, so
            // discovery and NAT punching are on by default.
            ServerStarter.StartServer(new View3DServerOptions
            {
                SessionName = txtSessionName.Text,
                Port = Port,
                ConnectKey = "CyraVel",
                DisableDiscovery = !checkBoxDiscoverable.Checked,
                DisableNatPunch = !checkBoxNatHolePunching.Checked
            });
            DialogResult = DialogResult.OK;
            Close();
        }
        catch (Exception ex)
        {
            // The error is only logged; the dialog stays open so the input can be corrected.
            GlobalLog.LogError(ex);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(StartServerForm));
        buttonStart = new Button();
        btnShowHelp = new Button();
        label2 = new Label();
        txtSessionName = new TextBox();
        label1 = new Label();
        txtPort = new TextBox();
        checkBoxDiscoverable = new CheckBox();
        checkBoxNatHolePunching = new CheckBox();
        SuspendLayout();
        resources.ApplyResources(buttonStart, "buttonStart");
        buttonStart.Name = "buttonStart";
        buttonStart.UseVisualStyleBackColor = true;
        buttonStart.Click += buttonStart_Click;
        resources.ApplyResources(btnShowHelp, "btnShowHelp");
        btnShowHelp.Cursor = Cursors.Hand;
        btnShowHelp.FlatAppearance.BorderSize = 0;
        btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
        btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
        btnShowHelp.Image = ResLibViewerImages.help_unselected;
        btnShowHelp.Name = "btnShowHelp";
        btnShowHelp.TabStop = false;
        btnShowHelp.UseVisualStyleBackColor = false;
        resources.ApplyResources(label2, "label2");
        label2.Name = "label2";
        resources.ApplyResources(txtSessionName, "txtSessionName");
        txtSessionName.Name = "txtSessionName";
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        resources.ApplyResources(txtPort, "txtPort");
        txtPort.Name = "txtPort";
        resources.ApplyResources(checkBoxDiscoverable, "checkBoxDiscoverable");
        checkBoxDiscoverable.Checked = true;
        checkBoxDiscoverable.CheckState = CheckState.Checked;
        checkBoxDiscoverable.Name = "checkBoxDiscoverable";
        checkBoxDiscoverable.UseVisualStyleBackColor = true;
        resources.ApplyResources(checkBoxNatHolePunching, "checkBoxNatHolePunching");
        checkBoxNatHolePunching.Checked = true;
        checkBoxNatHolePunching.CheckState = CheckState.Checked;
        checkBoxNatHolePunching.Name = "checkBoxNatHolePunching";
        checkBoxNatHolePunching.UseVisualStyleBackColor = true;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Dpi;
        Controls.Add(checkBoxNatHolePunching);
        Controls.Add(checkBoxDiscoverable);
        Controls.Add(label1);
        Controls.Add(txtPort);
        Controls.Add(label2);
        Controls.Add(txtSessionName);
        Controls.Add(btnShowHelp);
        Controls.Add(buttonStart);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "StartServerForm";
        ResumeLayout(false);
        PerformLayout();
    }
}
