namespace QUARONEX.LibGo.MultiUser
{
  /// <summary>
  /// Identifies a specific type of message.
  /// </summary>
  public enum MessageType : byte
  {
    /// <summary>
    /// Identifies a welcome message (server -> client) when the client connects.
    /// </summary>
    WelcomeUser,

    /// <summary>
    /// Identifies a UserInfo message (two-way) containing information about the user, including the
    /// user's head and hand models.
    /// </summary>
    UserInfo = 2,

    /// <summary>
    /// Identifies a user state message (two-way) containing information about the user's position,
    /// camera mode, etc.
    /// </summary>
    UserState,

    /// <summary>
    /// Identifies a user disconnected message (from server to client).
    /// </summary>
    UserDisconnected,

    /// <summary>
    /// Identifies a shared layers message (from user to other users).
    /// </summary>
    SharedLayers,
  }
}
