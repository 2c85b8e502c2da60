using System.Windows.Forms;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.MultiUser;
using static Viewer3DMultiUserTests;

/// <summary>
/// Multi-user with the win-x64 server: the multi-user form of the running CyraVel's 3D viewer starts the 027
/// server (QUARONEX.Tools.MultiUserServer.exe beside the program, run by Wine) and connects to it.
/// </summary>
[Collection("Viewer")]
public sealed class Viewer3DMultiUserServerTests(ViewerFixture fixture)
{
    /// <summary>
    /// The 3D viewer's Multi-user button opens ConnectMultiUserForm; its Start server button starts the server on
    /// port 19052 with the session name the user gives (StartServerForm), Search finds the session and Connect joins
    /// it. A second client of the session (as in Viewer3DMultiUserTests) joins the same server: each sees the
    /// other, and when the camera of the perspective view moves, the second client sees the first user's head move.
    /// </summary>
    [Fact]
    public void MultiUser_FormStartsTheServerBesideTheProgramAndConnects()
    {
        const int port = 19052;
        const string sessionName = "CyraVel test session";
        Assert.True(ServerStarter.HasServerExe, ServerStarter.ServerExeName + " is not beside the program");
        fixture.Run(() =>
        {
            var session = Open3DViewer(fixture);
            session.Config.UserInfo.UserName = "First viewer";
            View3DClient? second = null;
            try
            {
                Ui.WhenShown<ConnectMultiUserForm>(form =>
                {
                    Ui.Find<NumericUpDown>(form, "numPort").Value = port;
                    Ui.WhenShown<StartServerForm>(start =>
                    {
                        Ui.Find<TextBox>(start, "txtSessionName").Text = sessionName;
                        Ui.Find<Button>(start, "buttonStart").PerformClick();
                    });
                    var startServer = Ui.Find<Button>(form, "buttonStartServer");
                    Assert.True(startServer.Enabled);
                    startServer.PerformClick();
                    Ui.Rethrow();
                    Assert.NotNull(ServerStarter.LastStartedServer);
                    // the server takes a while to start under Wine: the user searches until the session is listed
                    var sessions = Ui.Find<ListView>(form, "listViewSessions");
                    Pump(() =>
                    {
                        if (sessions.Items.Count == 0)
                            Ui.Find<Button>(form, "buttonRefresh").PerformClick();
                        return sessions.Items.Count > 0;
                    }, 60);
                    Assert.Equal(sessionName, sessions.Items[0].Text);
                    Ui.Find<Button>(form, "buttonConnect").PerformClick();
                });
                ((ToolStripButton)Ui.Find<ToolStrip>(session.View3DForm, "toolStrip").Items["toolStripButton_MultiUser"]!).PerformClick();
                Ui.Rethrow();
                var first = session.Client;
                Assert.NotNull(first);
                Assert.Equal(sessionName, first.SessionName);

                second = new View3DClient(session);
                second.User.Info = new UserInfo { UserName = "Second viewer", HeadModel = session.Config.UserInfo.HeadModel };
                Assert.True(second.Connect("127.0.0.1", port, 5000, out string error), error);
                Pump(() => first.OtherUsers.Any() && second.OtherUsers.Any());
                Assert.Equal("Second viewer", first.OtherUsers.Single().UserName);
                Assert.Equal("First viewer", second.OtherUsers.Single().UserName);

                var view = session.Views[3];
                view.vOrigin += new QUARONEX.LibGo.Vector.DVector3(0, 10, 0);
                view.updateViewmatrix();
                var after = view.GetWorldEyePosition();
                Pump(() => Sees(second, after));
            }
            finally
            {
                second?.Dispose();
                if (session.Client != null)
                    session.DisableMultiUser();
                if (ServerStarter.LastStartedServer is { } server && server.IsRunning())
                    server.Kill();
            }
        });
    }
}
