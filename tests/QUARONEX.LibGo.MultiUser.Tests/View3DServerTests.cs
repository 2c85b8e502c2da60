/*
 * Runs a View3DServer on a free loopback port and drives it with LiteNetLib clients in the same
 * thread. PollUntil pumps the events of the server and of every client until a condition holds.
 * Received messages queue in each client and are taken in order by Next, which also checks the
 * leading type byte. The tests walk through the welcome, user info, state relay and disconnect
 * messages, and check that a wrong connection key is rejected.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;

namespace QUARONEX.LibGo.MultiUser.Tests;

// Multi-user 3D sessions: clients (peers speaking the MessageType protocol) share a session
// through the View3DServer that QUARONEX.Tools.MultiUserServer runs.
public class View3DServerTests
{
    /// <summary>
    /// Test peer that connects to the server on creation and records every packet it receives and
    /// its disconnect reason.
    /// </summary>
    private sealed class Client : IDisposable
    {
        public readonly NetManager Manager;
        public readonly List<NetDataReader> Received = [];
        /// <summary>
        /// Null until the disconnect event has fired.
        /// </summary>
        public DisconnectInfo? Disconnected;

        public Client(int port, string key)
        {
            var listener = new EventBasedNetListener();
            listener.NetworkReceiveEvent += (peer, reader, channel, method) =>
                Received.Add(new NetDataReader(reader.GetRemainingBytes()));
            listener.PeerDisconnectedEvent += (peer, info) => Disconnected = info;
            Manager = new NetManager(listener);
            // Binds an OS-chosen port on both the IPv4 and IPv6 loopback.
            Manager.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, 0);
            // The key must match the server's; the wrong-key test shows that a mismatch ends in a
            // rejected connection.
            Manager.Connect("127.0.0.1", port, key);
        }

        /// <summary>
        /// Writes the message type as the first byte and then the payload, and sends it to the only
        /// peer, the server.
        /// </summary>
        public void Send(MessageType type, Action<NetDataWriter> write, DeliveryMethod method = DeliveryMethod.ReliableOrdered)
        {
            var writer = new NetDataWriter();
            writer.Put((byte)type);
            write(writer);
            Manager.FirstPeer.Send(writer, method);
        }

        public void Dispose() => Manager.Stop();
    }

    /// <summary>
    /// Binding a UDP socket to port 0 makes the OS pick a free port, which is released when the
    /// socket is disposed so the server can bind it.
    /// </summary>
    private static int FreePort()
    {
        using var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        return ((IPEndPoint)socket.Client.LocalEndPoint!).Port;
    }

    // Polls server and clients until the condition holds, failing after a few seconds.
    private static void PollUntil(View3DServer server, Client[] clients, Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting for the server");
            // With these PollEvents calls as the only pump, Received and Disconnected change only
            // here, so the condition reads stable state.
            server.PollEvents();
            foreach (var client in clients)
                client.Manager.PollEvents();
            Thread.Sleep(10);
        }
    }

    // Takes the next received message and checks its type.
    private static NetDataReader Next(Client client, MessageType expected)
    {
        // Messages are taken oldest first; callers poll until enough have arrived, as an empty
        // list would throw here.
        var reader = client.Received[0];
        client.Received.RemoveAt(0);
        // Reading the type byte leaves the reader at the payload.
        Assert.Equal(expected, (MessageType)reader.GetByte());
        return reader;
    }

    private static UserInfo User(string name) =>
        new() { UserName = name, ProjectName = "Project A", SpatRefWkt = "WKT A" };

    [Fact]
    public void Session_WelcomesUsers_RelaysInfoAndState_AndReportsDisconnect()
    {
        int port = FreePort();
        using var server = new View3DServer(new View3DServerOptions { Port = port, SessionName = "Test" });
        using var first = new Client(port, MultiUserConstants.DefaultKey);
        PollUntil(server, [first], () => first.Received.Count == 1);
        var welcome = Next(first, MessageType.WelcomeUser);
        // The welcome carries the session name and the protocol version, then a byte with the
        // newcomer's id (1 here, 2 for the second user, the same number later sent on its
        // disconnect), then the count of user infos that follow.
        Assert.Equal("Test", welcome.GetString());
        Assert.Equal(MultiUserConstants.ProtocolVersion, welcome.GetInt());
        Assert.Equal(1, welcome.GetByte());
        Assert.Equal(0, welcome.GetByte());

        // The first user's info sets the session's project and spatial reference.
        first.Send(MessageType.UserInfo, User("alice").WriteTo);
        // The server sets ProjectName while it handles the first UserInfo, so polling waits on
        // that.
        PollUntil(server, [first], () => server.ProjectName != null);
        Assert.Equal("WKT A", server.SpatRefWkt);

        // A second user is welcomed with the users and project already in the session.
        using var second = new Client(port, MultiUserConstants.DefaultKey);
        PollUntil(server, [first, second], () => second.Received.Count == 1);
        welcome = Next(second, MessageType.WelcomeUser);
        welcome.GetString();
        welcome.GetInt();
        Assert.Equal(2, welcome.GetByte());
        // One known user, whose info follows, then the session's project name.
        Assert.Equal(1, welcome.GetByte());
        var known = new UserInfo();
        known.ReadFrom(welcome);
        Assert.Equal("alice", known.UserName);
        Assert.Equal("Project A", welcome.GetString());

        // Info and state updates are relayed to the other user, not echoed back.
        second.Send(MessageType.UserInfo, User("bob").WriteTo);
        // State goes out Sequenced rather than ReliableOrdered, so the check below waits for both
        // messages rather than relying on their order.
        second.Send(MessageType.UserState, w => w.Put(42.5), DeliveryMethod.Sequenced);
        PollUntil(server, [first, second], () => first.Received.Count == 2);
        var relayed = new UserInfo();
        relayed.ReadFrom(Next(first, MessageType.UserInfo));
        Assert.Equal("bob", relayed.UserName);
        Assert.Equal(42.5, Next(first, MessageType.UserState).GetDouble());
        // The sender receives neither of its own messages back.
        Assert.Empty(second.Received);

        second.Manager.DisconnectAll();
        PollUntil(server, [first, second], () => first.Received.Count == 1);
        // The remaining user is told the id of the user who left.
        Assert.Equal(2, Next(first, MessageType.UserDisconnected).GetByte());
        // The project stays set while a user is still connected.
        Assert.Equal("Project A", server.ProjectName);
    }

    [Fact]
    public void WrongConnectKey_IsRefused()
    {
        int port = FreePort();
        using var server = new View3DServer(new View3DServerOptions { Port = port });
        using var client = new Client(port, "wrong key");
        // A rejected client gets only a disconnect, never a welcome.
        PollUntil(server, [client], () => client.Disconnected != null);
        Assert.Equal(DisconnectReason.ConnectionRejected, client.Disconnected!.Value.Reason);
        Assert.Empty(client.Received);
    }
}
