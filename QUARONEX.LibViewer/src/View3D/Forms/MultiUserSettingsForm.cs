/*
 * Modal dialog that edits the session's multi-user settings and, when the session is not using
 * virtual world scale, a model scale value. The constructor decides whether the scale field is
 * shown and fills it. The embedded control is initialized only once the form is shown. Accept
 * checks both inputs before writing anything, then applies them, notifies the extension, marks the
 * project changed and requests a render.
 */
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Controls;

namespace QUARONEX.LibViewer.View3D.Forms;

public class MultiUserSettingsForm : Form {
	private readonly View3DSession session;
	private readonly bool setModelScale;
	private IContainer components = null;
	private Button btnShowHelp;
	private Button btnCancel;
	private Button btnAccept;
	private MultiUserSettingsUserControl multiUserSettingsUserControl1;
	private Label label1;
	private TextBox textBoxModelScale;

	public MultiUserSettingsForm(View3DSession session) {
		this.session = session;
		InitializeComponent();
		this.FixDpiScalingIssues();
		// Computed once and used both for the field's visibility and in btnAccept_Click.
		setModelScale = !this.session.Prop.IsUsingVirtualWorldScale();
		label1.Visible = textBoxModelScale.Visible = setModelScale;
		// Both ToString and the TryParse in btnAccept_Click use the current culture, so the
		// unchanged text parses back.
		textBoxModelScale.Text = this.session.Prop.OculusWorldScale.ToString();
		HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
	}

	protected override void OnShown(EventArgs e) {
		base.OnShown(e);
		multiUserSettingsUserControl1.Initialize(session);
	}

	private void btnCancel_Click(object sender, EventArgs e) {
		Close();
	}

	private void btnAccept_Click(object sender, EventArgs e) {
		// This default is never written, since scale is only stored when setModelScale is true,
		// and TryParse has then set it.
		float scale = 1.0f;
		// When the field is hidden, its text is not parsed. When it is shown, input such as "abc"
		// brings up the warning and nothing is applied.
		if(!multiUserSettingsUserControl1.CanApply() || (setModelScale && !float.TryParse(textBoxModelScale.Text, out scale))) {
			MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.warning);
			return;
		}
		if(setModelScale)
			session.Prop.OculusWorldScale = scale;
		multiUserSettingsUserControl1.Apply();
		session.Extension.OnScenePropsChanged();
		session.Main.ProjectWasChanged();
		session.Viewer.RequestRender();
		DialogResult = DialogResult.OK;
		Close();
	}

	protected override void Dispose(bool disposing) {
		if(disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		ComponentResourceManager resources = new(typeof(MultiUserSettingsForm));
		btnShowHelp = new Button();
		btnCancel = new Button();
		btnAccept = new Button();
		multiUserSettingsUserControl1 = new MultiUserSettingsUserControl();
		label1 = new Label();
		textBoxModelScale = new TextBox();
		SuspendLayout();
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
		// btnCancel
		//
		resources.ApplyResources(btnCancel, "btnCancel");
		btnCancel.Name = "btnCancel";
		btnCancel.UseVisualStyleBackColor = true;
		btnCancel.Click += btnCancel_Click;
		//
		// btnAccept
		//
		resources.ApplyResources(btnAccept, "btnAccept");
		btnAccept.Name = "btnAccept";
		btnAccept.UseVisualStyleBackColor = true;
		btnAccept.Click += btnAccept_Click;
		//
		// multiUserSettingsUserControl1
		//
		resources.ApplyResources(multiUserSettingsUserControl1, "multiUserSettingsUserControl1");
		multiUserSettingsUserControl1.Name = "multiUserSettingsUserControl1";
		//
		// label1
		//
		resources.ApplyResources(label1, "label1");
		label1.Name = "label1";
		//
		// textBoxModelScale
		//
		resources.ApplyResources(textBoxModelScale, "textBoxModelScale");
		textBoxModelScale.Name = "textBoxModelScale";
		//
		// MultiUserSettingsForm
		//
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		Controls.Add(textBoxModelScale);
		Controls.Add(label1);
		Controls.Add(multiUserSettingsUserControl1);
		Controls.Add(btnShowHelp);
		Controls.Add(btnCancel);
		Controls.Add(btnAccept);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "MultiUserSettingsForm";
		ResumeLayout(false);
		PerformLayout();
	}
}
