/*
 * A LiteNetLib relay server for View3D clients. The constructor starts a NetManager that has this
 * class as its event listener. The owner then calls PollEvents repeatedly, and the callbacks below
 * run from those calls. Two dictionaries hold the shared state: userIds maps each peer to the user
 * ID it was given when it connected, and users holds the last UserInfo each user sent. The project
 * name and spatial reference come from the UserInfo sent while only one user is registered, and
 * are cleared once no registered users remain. One NetDataWriter is reused for every message the
 * server builds, and each message resets it first.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;

namespace QUARONEX.LibGo.MultiUser
{
  /// <summary>
  /// An server supporting QUARONEX Go/View3D clients.
  /// </summary>
  /// <remarks>
  /// Based on the <see href="https://github.com/RevenantX/LiteNetLib"/> sample code.
  /// </remarks>
  public sealed class View3DServer : INetEventListener, IDisposable
  {
    /// <summary>
    /// Kept for the connect key checked in OnConnectionRequest.
    /// </summary>
    private readonly View3DServerOptions options;
    private readonly NetManager netManager;
    /// <summary>
    /// Maps peer.Id to its allocated user ID. An entry is added on connect, before any UserInfo
    /// arrives, so a peer can be in here but not yet in users.
    /// </summary>
    private readonly Dictionary<int, byte> userIds = [];
    /// <summary>
    /// Keyed by user ID and filled only when a UserInfo message arrives. Its Count is the user
    /// count sent in discovery replies and welcome messages.
    /// </summary>
    private readonly Dictionary<byte, UserInfo> users = [];
    private readonly NetDataWriter writer = new();

    /// <summary>
    /// Gets the name of the session.
    /// </summary>
    /// <value>the session name</value>
    public string SessionName { get; private set; }

    /// <summary>
    /// Gets the name of the project (null if no users are connected).
    /// </summary>
    /// <value>the project name</value>
    public string ProjectName { get; private set; }

    /// <summary>
    /// Gets a WKT string identifying the spatial reference (null if no users are connected).
    /// </summary>
    /// <value>the spatial reference</value>
    public string SpatRefWkt { get; private set; }

    /// <summary>
    /// Gets the network update time.
    /// </summary>
    /// <value>the network update time</value>
    public int UpdateTime
    {
      get { return this.netManager.UpdateTime; }
    }

    /// <summary>
    /// Initializes an instance of the <see cref="View3DServer"/> class.
    /// </summary>
    /// <param name="options">the server options (including the session name, port, etc.)</param>
    public View3DServer(View3DServerOptions options)
    {
      this.options = options;
      Console.WriteLine("Hosting session \"{0}\" on port {1} {2}",
        options.SessionName,
        options.Port,
        options.DisableDiscovery ? " [discovery disabled]" : string.Empty);
      this.SessionName = options.SessionName;
      // Passing this registers the server as the listener for every network callback below.
      this.netManager = new NetManager(this);
      this.netManager.NatPunchEnabled = !options.DisableNatPunch;
      this.netManager.BroadcastReceiveEnabled = !options.DisableDiscovery;
      // Binds the port; from here on, incoming events wait until PollEvents delivers them.
      this.netManager.Start(options.Port);
    }

    /// <inheritdoc />
    public void OnNetworkReceiveUnconnected(
      IPEndPoint remoteEndPoint,
      NetPacketReader reader,
      UnconnectedMessageType messageType)
    {
      // NOTE: this is how we answer Un-connected messages:
      // https://liteney.github.io/en/basics/send-and-receive-data.html#sending-unconnected-messages
      if (messageType == UnconnectedMessageType.Broadcast)
      {
        // Only the exact discovery text is answered; any other broadcast is logged and dropped.
        string message = reader.GetString(100);
        if (message == MultiUserConstants.DiscoveryRequestMessage)
        {
          Console.WriteLine("Replying to discovery request from {0}", remoteEndPoint);
          // Reply layout: session name, int protocol version, user count byte, project name,
          // spatial reference (both null when nobody has registered). Clients must read the fields
          // in this order.
          this.writer.Reset();
          this.writer.Put(this.SessionName);
          this.writer.Put(MultiUserConstants.ProtocolVersion);
          this.writer.Put((byte)this.users.Count);
          this.writer.Put(this.ProjectName);
          this.writer.Put(this.SpatRefWkt);
          this.netManager.SendUnconnectedMessage(this.writer, remoteEndPoint);
        }
        else
        {
          Console.WriteLine("Ignoring broadcase message {0} from {1}", message, remoteEndPoint);
        }
      }
    }

    /// <inheritdoc />
    public void OnConnectionRequest(ConnectionRequest request)
    {
      // For example, with 10 peers connected the 11th request is rejected. Below the limit,
      // AcceptIfKey accepts only a matching key.
      if (this.netManager.ConnectedPeersCount < MultiUserConstants.MaxUserCount)
      {
        request.AcceptIfKey(this.options.ConnectKey);
      }
      else
      {
        request.Reject();
      }
    }

    /// <inheritdoc />
    public void OnPeerConnected(NetPeer peer)
    {
      // Allocate a user ID:
      byte userId = 0;
      // Takes the lowest ID not yet in use. If IDs 1 and 3 are taken, the new peer gets 2; if all
      // IDs up to MaxUserCount are taken, userId stays 0.
      for (byte i = 1; i <= MultiUserConstants.MaxUserCount; ++i)
      {
        if (!this.userIds.ContainsValue(i))
        {
          userId = i;
          break;
        }
      }

      // Dictionary.Add throws if this peer.Id is already present.
      this.userIds.Add(peer.Id, userId);

      Console.WriteLine("User {0} connected from {1}. Sending welcome message.", userId, peer);
      // Welcome layout: type byte, session name, protocol version, assigned ID, count of
      // registered users followed by each UserInfo, then project name and spatial reference. The
      // new peer has not sent UserInfo yet, so it is not in the list.
      this.writer.Reset();
      this.writer.Put((byte)MessageType.WelcomeUser);
      this.writer.Put(this.SessionName);
      this.writer.Put(MultiUserConstants.ProtocolVersion);
      this.writer.Put(userId);
      this.writer.Put((byte)this.users.Count);
      foreach (UserInfo info in this.users.Values)
      {
        info.WriteTo(this.writer);
      }

      this.writer.Put(this.ProjectName);
      this.writer.Put(this.SpatRefWkt);
      peer.Send(this.writer, DeliveryMethod.ReliableOrdered);
    }

    /// <inheritdoc />
    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
      // Peers that never reached OnPeerConnected have no entry and are ignored.
      if (this.userIds.TryGetValue(peer.Id, out byte disconnectedUserId))
      {
        // User disconnected:
        Console.WriteLine("User {0} disconnected. Informing other clients.", disconnectedUserId);
        this.userIds.Remove(peer.Id);
        // Only users who sent UserInfo are announced to the others; a peer that never sent one
        // leaves without a message.
        if (this.users.Remove(disconnectedUserId))
        {
          // Relay the information to other clients:
          this.writer.Reset();
          this.writer.Put((byte)MessageType.UserDisconnected);
          this.writer.Put(disconnectedUserId);
          this.writer.Put((int)disconnectInfo.Reason);
          this.writer.Put((int)disconnectInfo.SocketErrorCode);
          // The disconnected peer is passed as the one to exclude.
          this.netManager.SendToAll(this.writer, DeliveryMethod.ReliableOrdered, peer);
        }

        // Checked even when no UserInfo was removed, so the values also clear once the last
        // registered user is gone.
        if (this.users.Count == 0)
        {
          this.ProjectName = null;
          this.SpatRefWkt = null;
          Console.WriteLine("Last user disconnected. Clearing ProjectName and Projection.");
        }
      }
    }

    /// <inheritdoc />
    public void OnNetworkReceive(
      NetPeer peer,
      NetPacketReader reader,
      byte channelNumber,
      DeliveryMethod deliveryMethod)
    {
      // Empty packets are ignored.
      if (reader.AvailableBytes > 0)
      {
        // Captured before the type byte is read, so the relays below forward the whole original
        // packet, type byte included.
        int startPosition = reader.Position;
        int dataLength = reader.AvailableBytes;
        MessageType messageType = (MessageType)reader.GetByte();

        // We must relay shared layers to other users - the server doesn't currently keep a copy of
        // this information.
        if (messageType == MessageType.UserInfo)
        {
          // Packets from peers with no allocated ID are dropped.
          if (this.userIds.TryGetValue(peer.Id, out byte userId))
          {
            // Relay the information to other clients:
            Console.WriteLine("Got user info for user {0}. Relaying to other clients.", userId);

            // The first UserInfo creates the entry; later ones overwrite it in place.
            if (!this.users.TryGetValue(userId, out UserInfo info))
            {
              info = new UserInfo();
              this.users.Add(userId, info);
            }

            // The packet's UserId overwrites info.UserId, while the dictionary key stays the
            // server-allocated ID.
            info.ReadFrom(reader);

            // We assume that the project name and spatial reference system is controlled by the first
            // user to connect, so we respond to the messages sent by that user. In due course this
            // may change to based on who created the session host.
            if (this.users.Count == 1)
            {
              this.ProjectName = info.ProjectName;
              this.SpatRefWkt = info.SpatRefWkt;
              Console.WriteLine(
                "First user connected. Setting ProjectName ({0}) and Projection.", this.ProjectName);
            }

            // Forwards the original bytes rather than re-serializing info.
            this.netManager.SendToAll(
              reader.RawData,
              startPosition,
              dataLength,
              DeliveryMethod.ReliableOrdered,
              peer);
          }
        }
        else if (messageType != MessageType.WelcomeUser && messageType != MessageType.UserDisconnected)
        {
          // Relay the message to other users (messages that only the server sends are not relayed).
          DeliveryMethod deliveryModeToUse = DeliveryMethod.ReliableOrdered;
          if (messageType == MessageType.UserState)
          {
            // For certain messages we can use non-reliable delivery which is quicker.
            // User state updates happen very frequently and are non-critical (so they don't
            // need to be reliable*, they will quickly be "corrected" in the next message)
            // * Sequenced messages are not guaranteed to arrive, but those that arrive
            // have a far higher probability of arriving quickly and such packets will never
            // be fragmented.
            // See https://github.com/RevenantX/LiteNetLib README for some more info.
            deliveryModeToUse = DeliveryMethod.Sequenced;
          }

          // Raw bytes are forwarded; only the delivery method differs by type.
          this.netManager.SendToAll(
            reader.RawData,
            startPosition,
            dataLength,
            deliveryModeToUse,
            peer);
        }
      }
    }

    /// <inheritdoc />
    public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
      // No-op
    }

    /// <inheritdoc />
    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
      // No-op
    }

    /// <inheritdoc />
    public void Dispose()
    {
      Console.WriteLine("Stopping server.");
      // Stops the NetManager that the constructor started.
      this.netManager.Stop();
    }

    /// <summary>
    /// Used when running in that mode to poll for events.
    /// </summary>
    public void PollEvents()
    {
      // Delivers queued network events to the callbacks above; nothing is handled until this is
      // called.
      this.netManager.PollEvents();
    }
  }
}
