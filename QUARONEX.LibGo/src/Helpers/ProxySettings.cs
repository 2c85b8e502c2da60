/*
 * Holds immutable proxy configuration: a usage mode, optional credentials, and an optional custom
 * proxy address, credentials string and local-bypass flag.
 */
namespace QUARONEX.LibGo.Helpers;

public class ProxySettings
{
    public ProxyUsage Usage { get; init; }
    public ProxyCredentials? Credentials { get; init; }
    public string? CustomProxyAddress { get; init; }
    public string? CustomProxyCredentials { get; init; }
    public bool CustomProxyBypassOnLocal { get; init; }
}
