/*
 * Finds multi-user sessions on the local network by broadcasting a discovery message with
 * LiteNetLib and collecting unconnected replies for a fixed time. Discover registers a handler,
 * starts a NetManager, sends the broadcast to the server port and then polls for about
 * maxWaitTimeMs. The given action runs once for each reply, on the calling thread, because
 * LiteNetLib raises events inside PollEvents. Each reply is read field by field into a
 * DiscoveredSession, an immutable record of the endpoint, session name, protocol version, user
 * count and optional project and spatial reference.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.MultiUser;
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using QUARONEX.LibViewer;

namespace QUARONEX.LibViewer.View3D.MultiUser
{
    public class DiscoveredSession
    {
        public static void Discover(Action<DiscoveredSession> foundSessionAction, int port = 9050, int clientPort = 0, bool natPunchEnabled = true, int maxWaitTimeMs = 1000)
        {
            EventBasedNetListener listener = new EventBasedNetListener();
            listener.NetworkReceiveUnconnectedEvent += (remoteEndPoint, reader, messageType) =>
            {
                if (messageType == UnconnectedMessageType.BasicMessage)
                {
                    // The reads must follow the order in which the reply was written: name,
                    // protocol version, then the user count as a single byte.
                    string sessionName = reader.GetString();
                    int protocolVersion = reader.GetInt();
                    byte connectedUserCount = reader.GetByte();

                    string projName = null, projWkt = null;
                    // Project name and WKT are optional trailing fields, so replies without them
                    // still parse and leave both null.
                    if (!reader.EndOfData)
                    {
                        projName = reader.GetString();
                        projWkt = reader.GetString();
                    }

                    ISpatRef spatRef = null;
                    try
                    {
                        // Any failure of this parse is only logged, and the session is still
                        // reported with SpatRef null.
                        spatRef = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.CreateFromWkt(projWkt, true);
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex);
                    }

                    foundSessionAction(new DiscoveredSession(remoteEndPoint, sessionName, protocolVersion, connectedUserCount, projName, spatRef));
                }
            };

            // Unconnected messages must be enabled, or the broadcast replies would never reach
            // NetworkReceiveUnconnectedEvent.
            var client = new NetManager(listener)
            {
                NatPunchEnabled = natPunchEnabled,
                UnconnectedMessagesEnabled = true,
            };
            // With clientPort 0, the system picks a free local port.
            client.Start(clientPort);

            NetDataWriter writer = new NetDataWriter();
            writer.Put("MultiUser Server Discovery");
            client.SendBroadcast(writer, port);

            Stopwatch timer = Stopwatch.StartNew();
            // Discovery always lasts the whole wait, in steps of 30 ms, even after a reply
            // arrives; the last step can overrun maxWaitTimeMs by up to one sleep.
            while (timer.ElapsedMilliseconds < maxWaitTimeMs)
            {
                Thread.Sleep(30);
                client.PollEvents();
            }
            client.Stop();
        }

        public DiscoveredSession(IPEndPoint netEndPoint, string sessionName, int protocolVersion, byte connectedUserCount, string projectName, ISpatRef spatRef)
        {
            NetEndPoint = netEndPoint;
            SessionName = sessionName;
            ProtocolVersion = protocolVersion;
            ConnectedUserCount = connectedUserCount;
            ProjectName = projectName;
            SpatRef = spatRef;
        }

        public IPEndPoint NetEndPoint { get; }
        public string Host => NetEndPoint.Address.ToString();
        /// <summary>
        /// For example, project X with a spatial reference named Y gives "X [Y]"; without a spatial
        /// reference it gives just "X".
        /// </summary>
        public string ProjectAndProjection => SpatRef == null ? ProjectName : $"{ProjectName} [{SpatRef.Name}]";

        public string SessionName { get; }
        public int ProtocolVersion { get; }
        public byte ConnectedUserCount { get; }

        public string ProjectName { get; }
        public ISpatRef SpatRef { get; }
    }
}
