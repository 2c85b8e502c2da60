namespace QUARONEX.LibGo.MultiUser
{
  /// <summary>
  /// A set of constants helpful for MultiUser.
  /// </summary>
  public static class MultiUserConstants
  {
    /// <summary>
    /// The message to send when a client sends a discovery broadcast.
    /// </summary>
    public const string DiscoveryRequestMessage = "MultiUser Server Discovery";

    /// <summary>
    /// The default name for the MultiUser view session.
    /// </summary>
    public const string DefaultSessionName = "View 3D MultiUser Session";

    /// <summary>
    /// The default port.
    /// </summary>
    public const int DefaultPort = 9050;

    /// <summary>
    /// The default key used to ensure the client and server are compatible.
    /// </summary>
    public const string DefaultKey = "CyraVel";

    /// <summary>
    /// The maximum count of users that may be connected.
    /// </summary>
    public const byte MaxUserCount = 10;

    /// <summary>
    /// The protocol version.
    /// </summary>
    public const string ProtocolVersionStr = "6";

    /// <summary>
    /// The MultiUser version, used for information purposes only.
    /// </summary>
    public const string MultiUserVersion = "1.0.6";

    /// <summary>
    /// The protocol version as an integer.
    /// </summary>
#pragma warning disable CA2252 // This API requires opting into preview features
    public static readonly int ProtocolVersion = int.Parse(ProtocolVersionStr);
#pragma warning restore CA2252 // This API requires opting into preview features
  }
}
