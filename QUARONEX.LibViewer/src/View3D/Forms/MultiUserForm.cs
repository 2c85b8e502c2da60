/*
 * Window showing the multi-user state of a 3D view session. It hosts a control bound to the
 * session, a button that turns multi-user off, and a button that opens the settings dialog
 * modally. A user close only hides the window, so this instance and its control stay alive to be
 * shown again.
 */
using System.ComponentModel;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.View3D.Forms;

public class MultiUserForm : Form {
	private readonly View3DSession session;
	private IContainer components = null;
	private MultiUserUserControl multiUserUserControl1;
	private Button buttonDisconnect;
	private Button buttonSettings;
	private Button btnShowHelp;

	public MultiUserForm(View3DSession session) {
		this.session = session;
		InitializeComponent();
		this.FixDpiScalingIssues();
		// Must follow InitializeComponent, which creates the control.
		multiUserUserControl1.Initialize(session, null);
		HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
	}

	protected override void OnFormClosing(FormClosingEventArgs e) {
		base.OnFormClosing(e);
		// Closes that another handler already canceled, or that have other reasons such as
		// shutdown, pass through untouched.
		if(!e.Cancel && e.CloseReason == CloseReason.UserClosing) {
			e.Cancel = true;
			Hide();
		}
	}

	private void buttonDisconnect_Click(object sender, EventArgs e) {
		session.DisableMultiUser();
	}

	private void buttonSettings_Click(object sender, EventArgs e) {
		new MultiUserSettingsForm(session).ShowDialogEx(this);
	}

	protected override void Dispose(bool disposing) {
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		ComponentResourceManager resources = new(typeof(MultiUserForm));
		buttonDisconnect = new Button();
		buttonSettings = new Button();
		btnShowHelp = new Button();
		multiUserUserControl1 = new MultiUserUserControl();
		SuspendLayout();
		//
		// buttonDisconnect
		//
		resources.ApplyResources(buttonDisconnect, "buttonDisconnect");
		buttonDisconnect.Name = "buttonDisconnect";
		buttonDisconnect.UseVisualStyleBackColor = true;
		buttonDisconnect.Click += buttonDisconnect_Click;
		//
		// buttonSettings
		//
		resources.ApplyResources(buttonSettings, "buttonSettings");
		buttonSettings.Image = ResLibViewerImages.settings;
		buttonSettings.Name = "buttonSettings";
		buttonSettings.UseVisualStyleBackColor = true;
		buttonSettings.Click += buttonSettings_Click;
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
		// multiUserUserControl1
		//
		resources.ApplyResources(multiUserUserControl1, "multiUserUserControl1");
		multiUserUserControl1.Name = "multiUserUserControl1";
		//
		// MultiUserForm
		//
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		Controls.Add(btnShowHelp);
		Controls.Add(buttonSettings);
		Controls.Add(buttonDisconnect);
		Controls.Add(multiUserUserControl1);
		Name = "MultiUserForm";
		ResumeLayout(false);
	}
}
