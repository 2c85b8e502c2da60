/*
 * Proxy selection and credential choices, plus the string keys that name options passed when a
 * resource is opened.
 */
namespace QUARONEX.LibGo.Helpers
{
    public enum ProxyUsage
    {
        Disabled,
        SystemProxy,
        CustomProxy
    }

    public enum ProxyCredentials
    {
        None,
        System,
        Custom
    }

    /// <summary>
    /// Each key is a plain string constant; HeaderPrefix and PathSpecificOptionPrefix end in a
    /// colon, so they act as prefixes joined to a name rather than whole keys.
    /// </summary>
    public static class OpenOptions
    {
        public const string Timeout              = "Timeout";
        public const string ContentType          = "ContentType";
        public const string Accept               = "Accept";
        public const string PostBody             = "PostBody";
        public const string Username             = "Username";
        public const string Password             = "Password";
        public const string CredentialUrlPrefix  = "CredentialUrlPrefix";
        public const string Limit                = "Limit";
        public const string HeaderPrefix         = "Header:";
        public const string Authentication       = "Authentication";
        public const string UserAgent            = "UserAgent";
        public const string ConnectionString     = "ConnectionString";
        public const string PathSpecificOptionPrefix = "PSO:";
    }
}
