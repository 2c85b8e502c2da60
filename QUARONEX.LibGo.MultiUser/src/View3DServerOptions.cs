/*
 * Options for View3DServer, which the CommandLine parser fills through the Option attributes. Each
 * setting defaults to a MultiUserConstants value, so code that builds the object directly gets the
 * same defaults. The View3DServer constructor reads them once.
 */
using CommandLine;

namespace QUARONEX.LibGo.MultiUser
{
  /// <summary>
  /// Options used when creating a View3DServer instance.
  /// </summary>
  public class View3DServerOptions
  {
    /// <summary>
    /// Gets or sets a value indicating whether to disable NAT punch messages.
    /// </summary>
    /// <value>whether to disable NAT punch messages</value>
    [Option(HelpText = "Whether to disable NAT punch messages.")]
    public bool DisableNatPunch
    {
      // When true, the constructor turns off NatPunchEnabled on the NetManager.
      get;
      set;
    } = false;

    /// <summary>
    /// Gets a value indicating whether the server should ignore discovery requests.
    /// </summary>
    /// <value><c>true</c> if discovery should be disabled</value>
    [Option(HelpText = "Whether the server should ignore discovery requests.")]
    public bool DisableDiscovery
    {
      // When true, broadcast receiving is turned off in the NetManager and the startup log notes
      // that discovery is disabled.
      get;
      set;
    } = false;

    /// <summary>
    /// Gets or sets the name of the session.
    /// </summary>
    /// <value>the session name</value>
    [Option(HelpText = "The session name.", Default = MultiUserConstants.DefaultSessionName)]
    public string SessionName
    {
      // The initializer and the attribute Default use the same constant, so the name matches
      // whether the parser sets it or not.
      get;
      set;
    } = MultiUserConstants.DefaultSessionName;

    /// <summary>
    /// Gets or sets the port.
    /// </summary>
    /// <value>the port</value>
    [Option(HelpText = "The port.", Default = MultiUserConstants.DefaultPort)]
    public int Port
    {
      // Passed to NetManager.Start as the port to bind.
      get;
      set;
    } = MultiUserConstants.DefaultPort;

    /// <summary>
    /// Gets or sets the connect key.
    /// </summary>
    /// <value>the connect key</value>
    public string ConnectKey
    {
      // Has no Option attribute, so the parser never sets it. Clients must send this key for
      // AcceptIfKey to admit them.
      get;
      set;
    } = MultiUserConstants.DefaultKey;
  }
}
