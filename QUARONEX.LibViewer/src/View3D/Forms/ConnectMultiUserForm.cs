using System.Collections.Generic;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.MultiUser;

namespace QUARONEX.LibViewer.View3D.Forms;

/// <summary>
/// Joins a multi-user 3D session: lists the sessions found on the local network (or takes a host
/// and port), can start a server on this computer, and connects. After OK, Client holds the
/// connected client.
/// </summary>
public partial class ConnectMultiUserForm : Form {
	private const int ConnectTimeoutMs = 5000;
	private readonly View3DSession session;

	/// <summary>The connected client; null unless the dialog ended with OK.</summary>
	public View3DClient Client { get; private set; }

	public ConnectMultiUserForm(View3DSession session) {
		this.session = session;
		InitializeComponent();
		this.FixDpiScalingIssues();
		numPort.Value = MultiUserConstants.DefaultPort;
		buttonStartServer.Enabled = ServerStarter.HasServerExe;
		HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
	}

	protected override void OnShown(EventArgs e) {
		base.OnShown(e);
		discoverSessions();
	}

	private void discoverSessions() {
		var found = new List<DiscoveredSession>();
		UseWaitCursor = true;
		try {
			DiscoveredSession.Discover(found.Add, (int)numPort.Value);
		}
		finally {
			UseWaitCursor = false;
		}
		listViewSessions.Items.Clear();
		foreach (var s in found) {
			var item = new ListViewItem(new[] { s.SessionName, s.Host, s.ConnectedUserCount.ToString(), s.ProjectAndProjection ?? string.Empty }) { Tag = s };
			listViewSessions.Items.Add(item);
		}
		if (listViewSessions.Items.Count > 0)
			listViewSessions.Items[0].Selected = true;
	}

	private void listViewSessions_SelectedIndexChanged(object sender, EventArgs e) {
		if (listViewSessions.SelectedItems.Count == 1 && listViewSessions.SelectedItems[0].Tag is DiscoveredSession s) {
			txtHost.Text = s.Host;
			numPort.Value = s.NetEndPoint.Port;
		}
	}

	private void buttonRefresh_Click(object sender, EventArgs e) {
		discoverSessions();
	}

	private void buttonStartServer_Click(object sender, EventArgs e) {
		// A server started before from here must be closed first (the user is asked).
		if (ServerStarter.LastStartedServer != null && ServerStarter.LastStartedServer.IsRunning() && !ServerStarter.AskToClosePreviouslyStartedServer())
			return;
		using var frm = new StartServerForm((int)numPort.Value);
		if (frm.ShowDialogEx(this) == DialogResult.OK) {
			txtHost.Text = "localhost";
			numPort.Value = frm.Port;
			discoverSessions();
		}
	}

	private void buttonConnect_Click(object sender, EventArgs e) {
		if (string.IsNullOrWhiteSpace(txtHost.Text))
			return;
		var client = new View3DClient(session);
		bool connected;
		string error;
		UseWaitCursor = true;
		try {
			connected = client.Connect(txtHost.Text.Trim(), (int)numPort.Value, ConnectTimeoutMs, out error);
		}
		finally {
			UseWaitCursor = false;
		}
		if (!connected) {
			client.Dispose();
			MessageBoxEx.Show(this, error, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			return;
		}
		Client = client;
		DialogResult = DialogResult.OK;
		Close();
	}
}
