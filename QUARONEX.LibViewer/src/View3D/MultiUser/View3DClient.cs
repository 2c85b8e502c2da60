/*
 * Every LiteNetLib callback runs inside PollEvents on the calling thread. Connect polls in a
 * blocking loop until receiveWelcome sets welcomed, an error fills connectError, or the timeout
 * passes, and only then starts the timer, whose ticks poll again and send the local pose.
 * OnNetworkReceive reads a leading MessageType byte, and the matching reader updates otherUsers
 * and calls usersChanged. All sends share one writer, each starting with Reset. A disconnect
 * before the welcome becomes the connect error; after it, the session leaves multi-user mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Xml;
using LiteNetLib;
using LiteNetLib.Utils;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    /// <summary>
    /// The client side of a multi-user 3D session (the server is QUARONEX.LibGo.MultiUser's
    /// View3DServer): connects to the server, announces the user, sends the user's pose many times
    /// a second and keeps the other users' information and poses; layers can be sent to the other
    /// users as layer XML. Network events are polled on the UI thread.
    /// </summary>
    public sealed class View3DClient : INetEventListener, IAdditionalWorldObject, IDisposable
    {
        /// <summary>Interval of polling the network and sending the own state.</summary>
        private const int PollIntervalMs = 50;

        private readonly View3DSession session;
        private readonly NetManager netManager;
        /// <summary>
        /// Reused by every send, each of which begins with Reset and finishes its Send before
        /// returning.
        /// </summary>
        private readonly NetDataWriter writer = new();
        private readonly Dictionary<byte, User> otherUsers = new();
        /// <summary>
        /// A WinForms timer, so its ticks, and the listener callbacks raised by the PollEvents it
        /// makes, run on the UI thread.
        /// </summary>
        private readonly System.Windows.Forms.Timer pollTimer;
        private NetPeer server;
        /// <summary>
        /// Set only by a welcome with a matching protocol version; it gates pose sending and
        /// decides how a disconnect is handled.
        /// </summary>
        private bool welcomed;
        /// <summary>
        /// A non-null value ends the wait in Connect; the disconnect and network-error handlers
        /// fill it only while it is still null.
        /// </summary>
        private string connectError;
        private MultiUserForm form;

        /// <summary>The local user; its Info is the session configuration's user info.</summary>
        public User User { get; }

        public IEnumerable<User> OtherUsers => otherUsers.Values;

        public IEnumerable<User> AllUsers => new[] { User }.Concat(otherUsers.Values);

        public string SessionName { get; private set; }

        /// <summary>Project name and spatial reference of the first user of the session.</summary>
        public string ProjectName { get; private set; }

        public string SpatRefWkt { get; private set; }

        public View3DClient(View3DSession session)
        {
            this.session = session;
            User = new User(session.Config.UserInfo, false);
            netManager = new NetManager(this) { NatPunchEnabled = true };
            pollTimer = new System.Windows.Forms.Timer { Interval = PollIntervalMs };
            pollTimer.Tick += PollTimerOnTick;
        }

        /// <summary>
        /// Connects to the server and waits for its welcome message; returns false (with the
        /// reason) when the server refuses, times out or speaks another protocol version.
        /// </summary>
        public bool Connect(string host, int port, int timeoutMs, out string error)
        {
            netManager.Start();
            // Connect returns at once; the handshake and the welcome arrive only through later
            // PollEvents calls.
            server = netManager.Connect(host, port, MultiUserConstants.DefaultKey);
            var timer = System.Diagnostics.Stopwatch.StartNew();
            // The callbacks run inside PollEvents on this thread, which is how welcomed and
            // connectError change during the loop; a 3000 ms timeout allows at most about 200
            // polls.
            while (!welcomed && connectError == null && timer.ElapsedMilliseconds < timeoutMs)
            {
                netManager.PollEvents();
                System.Threading.Thread.Sleep(15);
            }
            error = welcomed ? null : connectError ?? "The server did not answer.";
            if (!welcomed)
            {
                // The timer is never started on failure, so nothing polls the stopped manager.
                netManager.Stop();
                return false;
            }
            pollTimer.Start();
            return true;
        }

        public void ShowForm()
        {
            if (form == null || form.IsDisposed)
                form = new MultiUserForm(session);
            form.Show(session.Main.Form);
            form.Activate();
        }

        #region Sending

        public void SendUserInfo()
        {
            if (server == null)
                return;
            // Project name and spatial reference are refreshed on every send and become null when
            // the viewer has none.
            User.Info.ProjectName = session.Main.Project?.Name;
            User.Info.SpatRefWkt = session.Main.SpatialReference?.GetSpatRefWkt();
            writer.Reset();
            writer.Put((byte)MessageType.UserInfo);
            User.Info.WriteTo(writer);
            server.Send(writer, DeliveryMethod.ReliableOrdered);
        }

        /// <summary>Sends the layers as layer XML (as in a graphics file) to the other users.</summary>
        public void SendLayers(BaseLayer[] layers)
        {
            if (server == null || layers.Length == 0)
                return;
            var main = session.Main;
            var settings = new LayerExportImportSettings(main, Path.GetTempPath(), false, true) { DefaultSpatRef = main.SpatialReference };
            var doc = XmlHelper.CreateEmptyDoc();
            var root = XmlHelper.createNode(doc, doc, "MapGraphics");
            settings.ExportApplicationAndVersion(doc, root, "Application", "Version");
            // The spatial reference is written only when set; the receiver then imports with no
            // default reference.
            if (main.SpatialReference != null)
                XmlHelper.exportValue(settings, doc, root, "SpatialReference", main.SpatialReference.GetSpatRefWkt());
            var layersNode = XmlHelper.createNode(doc, root, "Layers");
            GraphicsGroupLayer.ExportLayersToXml(settings, layers, doc, layersNode, null, false);

            writer.Reset();
            writer.Put((byte)MessageType.SharedLayers);
            // Layout: type byte, sender id byte, XML string, read back in that order by the
            // SharedLayers case.
            writer.Put(User.Info.UserId);
            writer.Put(doc.OuterXml);
            server.Send(writer, DeliveryMethod.ReliableOrdered);
        }

        private unsafe void sendState()
        {
            // Taken by reference, so the edits below land in the local user's stored state before
            // it is serialized.
            ref var state = ref User.State;
            state.UserId = User.Info.UserId;
            // With a headset, only the id is set here, and the head and hand poses already in the
            // state go out as they are.
            if (!VRSystemHelpers.IsVR(session.RenderOutput.StereoTechnique))
            {
                // Without a headset the camera of the perspective view is the head.
                var view = session.Views[3];
                // Rows are the view's right, up and look axes; under the row-vector convention of
                // System.Numerics this maps local x, y and z onto them.
                var basis = new Matrix4x4(
                    view.vRight.X, view.vRight.Y, view.vRight.Z, 0,
                    view.vUp.X, view.vUp.Y, view.vUp.Z, 0,
                    view.vLook.X, view.vLook.Y, view.vLook.Z, 0,
                    0, 0, 0, 1);
                state.Head.Flags = UserObjectFlags.IsTracked;
                state.Head.Position = view.GetWorldEyePosition();
                state.Head.Orientation = Quaternion.CreateFromRotationMatrix(basis);
                // Both hands carry no flags, so neither has IsTracked.
                state.LeftHand.Flags = state.RightHand.Flags = UserObjectFlags.None;
                state.VrScale = session.Prop.OculusWorldScale;
                state.Exaggeration = session.Transform.Exaggeration;
            }
            writer.Reset();
            writer.Put((byte)MessageType.UserState);
            // The struct's raw memory is sent, so sender and receiver must share the UserState
            // layout.
            var bytes = new byte[sizeof(UserState)];
            MemoryMarshal.Write(bytes, in state);
            writer.Put(bytes);
            // Sequenced delivery drops late packets instead of resending them, so a lost pose is
            // simply replaced by the next tick's.
            server.Send(writer, DeliveryMethod.Sequenced);
        }

        #endregion

        #region Receiving

        private void PollTimerOnTick(object sender, EventArgs e)
        {
            // Polling first means a disconnect handled during the poll has already cleared server
            // before the check below.
            netManager.PollEvents();
            if (server != null && welcomed)
                sendState();
        }

        public void OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod)
        {
            try
            {
                if (reader.AvailableBytes == 0)
                    return;
                switch ((MessageType)reader.GetByte())
                {
                    case MessageType.WelcomeUser:
                        receiveWelcome(reader);
                        break;
                    case MessageType.UserInfo:
                        var info = new UserInfo();
                        info.ReadFrom(reader);
                        addOrUpdateUser(info);
                        break;
                    case MessageType.UserState:
                        var state = new UserState();
                        state.ReadFrom(reader);
                        // A state for an id with no UserInfo yet is dropped; the first one after
                        // the info arrives is kept.
                        if (otherUsers.TryGetValue(state.UserId, out var user))
                        {
                            user.State = state;
                            session.Viewer.RequestRender();
                        }
                        break;
                    case MessageType.UserDisconnected:
                        var id = reader.GetByte();
                        if (otherUsers.Remove(id, out var gone))
                        {
                            gone.Dispose();
                            usersChanged();
                        }
                        break;
                    case MessageType.SharedLayers:
                        reader.GetByte(); // sender
                        receiveLayers(reader.GetString());
                        break;
                }
            }
            finally
            {
                reader.Recycle();
            }
        }

        private void receiveWelcome(NetPacketReader reader)
        {
            // Welcome layout: session name, protocol version int, own id byte, count byte, that
            // many user infos, project name, WKT; the reads must stay in this order.
            SessionName = reader.GetString();
            int protocolVersion = reader.GetInt();
            if (protocolVersion != MultiUserConstants.ProtocolVersion)
            {
                connectError = $"The server uses protocol version {protocolVersion}, this program version {MultiUserConstants.ProtocolVersion}.";
                // welcomed stays false, so the Connect loop ends on this message, and the
                // disconnect handler keeps it because connectError is already set.
                server?.Disconnect();
                return;
            }
            User.Info.UserId = reader.GetByte();
            int count = reader.GetByte();
            for (int i = 0; i < count; i++)
            {
                var info = new UserInfo();
                info.ReadFrom(reader);
                addOrUpdateUser(info);
            }
            ProjectName = reader.GetString();
            SpatRefWkt = reader.GetString();
            welcomed = true;
            // Sent only after the id is known, so the server receives the local info with its
            // assigned id.
            SendUserInfo();
        }

        private void addOrUpdateUser(UserInfo info)
        {
            if (otherUsers.TryGetValue(info.UserId, out var user))
            {
                user.Info = info;
                user.ApplyNewUserInfo();
            }
            else
                otherUsers.Add(info.UserId, new User(info, true));
            usersChanged();
        }

        private void receiveLayers(string xml)
        {
            var main = session.Main;
            var doc = new XmlDocument();
            // Malformed XML throws here, and the exception leaves OnNetworkReceive after the
            // finally block recycles the reader.
            doc.LoadXml(xml);
            var root = doc.SelectSingleNode("MapGraphics");
            var layersNode = root?.SelectSingleNode("Layers");
            if (layersNode == null)
                return;
            var errors = new ImportErrorLogger();
            // TargetSpatRef is the viewer's spatial reference; DefaultSpatRef starts as null and
            // is built from the sender's WKT when the XML carries one.
            var settings = new LayerExportImportSettings(main, Path.GetTempPath(), false, true, true) { DefaultSpatRef = null, TargetSpatRef = main.SpatialReference };
            string spatialReferenceWkt = null;
            if (XmlHelper.importOptionalValue(settings, root, "SpatialReference", ref spatialReferenceWkt, errors))
                settings.DefaultSpatRef = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromWkt(spatialReferenceWkt, true);
            var layers = new List<BaseLayer>();
            foreach (XmlNode layerXml in layersNode.ChildNodes)
                BaseProject.ImportLayersAndSubLayers(settings, layerXml, layers, null, null, null, errors);
            if (layers.Count > 0)
                main.AddLayers(layers.ToArray());
            errors.GlobalLogErrorIfAny();
        }

        private void usersChanged()
        {
            session.OnMultiUserChanged();
            // BoundingBox includes the other users' heads, so the scene box must be recomputed
            // when users come or go.
            session.Transform.InvalidateWorldBBox();
            session.Viewer.RequestRender();
        }

        public void OnPeerConnected(NetPeer peer)
        {
        }

        public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            // Before the welcome this is a failed connect: the reason becomes the error unless one
            // is already set, such as the protocol message.
            if (!welcomed)
            {
                connectError ??= disconnectInfo.Reason.ToString();
                return;
            }
            // Clearing server stops pose sending and turns SendUserInfo and SendLayers into
            // no-ops.
            server = null;
            pollTimer.Stop();
            GlobalLog.LogWarning("Disconnected from the multi-user session: " + disconnectInfo.Reason);
            // Multi-user is switched off only if this client is still the session's client.
            if (session.Client == this)
                session.DisableMultiUser();
        }

        public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
        {
            connectError ??= socketError.ToString();
        }

        public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
        {
        }

        public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
        }

        public void OnConnectionRequest(ConnectionRequest request)
        {
            request.Reject();
        }

        #endregion

        /// <summary>The box around the heads of the other users, so the scene box holds them.</summary>
        public DBoundingBox BoundingBox
        {
            get
            {
                var box = DBoundingBox.Empty;
                foreach (var user in otherUsers.Values)
                {
                    // Only heads with a Pose flag count, each as a point box: heads at (0,0,0) and
                    // (2,1,5) give the box between them, and no such head leaves it Empty.
                    if ((user.State.Head.Flags & UserObjectFlags.Pose) != 0)
                    {
                        var p = user.State.Head.Position;
                        var b = new DBoundingBox(ref p, ref p);
                        box.Union(ref b);
                    }
                }
                return box;
            }
        }

        public void Dispose()
        {
            // The timer stops first so no tick sends during teardown, and Disconnect comes before
            // Stop so the server is told the client is leaving.
            pollTimer.Stop();
            pollTimer.Dispose();
            server?.Disconnect();
            netManager.Stop();
            if (form != null && !form.IsDisposed)
                form.Dispose();
            foreach (var user in otherUsers.Values)
                user.Dispose();
            otherUsers.Clear();
            User.Dispose();
        }
    }
}
