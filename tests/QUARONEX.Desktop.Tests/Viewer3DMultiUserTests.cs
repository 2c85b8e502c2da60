using System.Numerics;
using System.Reflection;
using System.Windows.Forms;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.MultiUser;
using Vortice.Direct3D;
using Vortice.Direct3D11;

/// <summary>
/// In the running CyraVel: the 3D viewer as its command opens it, and its multi-user client against the
/// 027 server. Wine's Direct3D 11 offers feature level 11_1 at most and DeviceCreator asks for 12_0-12_2 only, so
/// the test makes the 11_1 device on the adapter DeviceCreator found and hands the content built on it (DXContent,
/// as DeviceCreator builds it) to DeviceCreator; everything after that is the program's own path. DXVK's 12_1 device
/// would do without that, but DXVK presents through a Vulkan surface, which Wine 8's X11 driver makes for top-level
/// windows only (the 3D view is a child window), so the swap chain fails: tests/desktop-tests.sh runs the classes
/// that open the 3D viewer on Wine's own Direct3D 11.
/// </summary>
[Collection("Viewer")]
public sealed class Viewer3DMultiUserTests(ViewerFixture fixture)
{
    /// <summary>
    /// Two multi-user clients of the open 3D viewer (View3DClient, as ConnectMultiUserForm's Connect button
    /// makes it) join the Linux server that tests/desktop-tests.sh starts on 127.0.0.1 (QUARONEX_MULTIUSER_SERVER,
    /// host:port, session "Test"). Each is welcomed into the session and learns the other's user info through the
    /// server; each sends the camera of the perspective view as its head pose, and when the camera moves 10 units
    /// east, the other client's copy of that user's head moves to the new eye position.
    /// </summary>
    [Fact]
    public void MultiUser_TwoClientsInOneSessionSeeEachOthersHeadMove()
    {
        string? server = Environment.GetEnvironmentVariable("QUARONEX_MULTIUSER_SERVER");
        Assert.False(string.IsNullOrEmpty(server), "QUARONEX_MULTIUSER_SERVER (host:port of the 027 server) is not set");
        string host = server.Split(':')[0];
        int port = int.Parse(server.Split(':')[1]);
        fixture.Run(() =>
        {
            var session = Open3DViewer(fixture);
            session.Config.UserInfo.UserName = "First viewer";
            using var first = new View3DClient(session);
            using var second = new View3DClient(session);
            // the second viewer of the session is another program with its own user settings
            second.User.Info = new UserInfo { UserName = "Second viewer", HeadModel = session.Config.UserInfo.HeadModel };
            Assert.True(first.Connect(host, port, 5000, out string error), error);
            Assert.True(second.Connect(host, port, 5000, out error), error);
            Assert.Equal("Test", first.SessionName);
            Assert.NotEqual(first.User.Info.UserId, second.User.Info.UserId);
            Pump(() => first.OtherUsers.Any() && second.OtherUsers.Any());
            Assert.Equal("Second viewer", first.OtherUsers.Single().UserName);
            Assert.Equal("First viewer", second.OtherUsers.Single().UserName);

            var view = session.Views[3];
            var before = view.GetWorldEyePosition();
            Pump(() => Sees(second, before) && Sees(first, before));
            view.vOrigin += new QUARONEX.LibGo.Vector.DVector3(10, 0, 0);
            view.updateViewmatrix();
            var after = view.GetWorldEyePosition();
            Assert.NotEqual(before, after);
            Pump(() => Sees(second, after) && Sees(first, after));
            Assert.Equal(UserObjectFlags.IsTracked, second.OtherUsers.Single().State.Head.Flags);
        });
    }

    /// <summary>Whether the one other user a client sees (as the server relayed it) has its head at position.</summary>
    internal static bool Sees(View3DClient client, QUARONEX.LibGo.Vector.DVector3 position)
        => client.OtherUsers.SingleOrDefault() is { } user && user.State.Head.Position.Equals(position);

    /// <summary>Runs the UI thread's messages (the clients poll the network on a timer) until done, at most seconds.</summary>
    internal static void Pump(Func<bool> done, int seconds = 10)
    {
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(seconds), $"the multi-user clients did not get the expected state in {seconds} s");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Opens the 3D viewer through Start 3D Viewer (Show3DViewerFullExtentCommand) on an 11_1 device of the adapter
    /// DeviceCreator found; returns its session.
    /// </summary>
    internal static View3DSession Open3DViewer(ViewerFixture fixture)
    {
        var main = fixture.Viewer;
        if (main.View3dExtension.Session is { } open)
            return open;
        var creator = main.View3dExtension.DeviceCreator;
        if (creator.Adapters == null)
        {
            // the factory and adapters are made on the first device attempt; the 12_x device then fails (the fixture
            // answers the warning and the adapter settings)
            try { creator.GetOrCreateContent(); }
            catch (QUARONEX.LibViewer.View3D.Exceptions.HardwareException) { }
        }
        var adapter = creator.Adapters![0];
        var result = D3D11.D3D11CreateDevice(adapter.Adapter, DriverType.Unknown, DeviceCreationFlags.BgraSupport,
            [FeatureLevel.Level_11_1, FeatureLevel.Level_11_0], out ID3D11Device device);
        Assert.True(result.Success, "no Direct3D 11 device: " + result);
        typeof(DeviceCreator).GetField("content", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(creator, new DXContent(creator, adapter, device));
        main.GetMatchingCommand<Show3DViewerFullExtentCommand>().OnClick(null, EventArgs.Empty);
        var session = main.View3dExtension.Session;
        Assert.NotNull(session);
        return session;
    }
}
