/*
 * Two stores built on the shared base: one for authentication credentials and one for connection
 * entries, each with its own file extension, its own registered classes and one process-wide
 * Instance. Each constructor registers its classes before loading the read-only files under the
 * program folder, since files of unregistered classes are refused. The static helpers pull the
 * type and id out of an "Authentication" option written as type:id.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace QUARONEX.LibGo.Helpers;

public class CredentialStore : BaseCredentialStore
{
    public static readonly CredentialStore Instance = new();

    public CredentialStore() : base(".crdntl")
    {
        RegisterType<UsernamePasswordAuthentication>();
        RegisterType<ReplaceApiKeyAuthentication>();
        RegisterType<ReplaceApiKeyAndSignatureAuthentication>();
        RegisterType<OAuth>();
        RegisterType<EusiAuth>();
        RegisterType<ReplaceValueAuthentication>();
        RegisterType<AWSS3Authentication>();
        LoadFromFolder(Path.Combine(MiscHelpers.ProgramFolder, "Credentials"), true);
    }

    public bool AddCredential(string id, AuthenticationEntry entry) => AddEntry(id, entry);

    public static void GetAuthenticationTypeAndId(string url, out string type, out string id)
    {
        var options = WebRequestHelper.GetOpenOptions(ref url);
        GetAuthenticationTypeAndIdFromOptions(options, out type, out id);
    }

    public static void GetAuthenticationTypeAndIdFromOptions(Dictionary<string, string> options, out string type, out string id)
    {
        if (options.TryGetValue("Authentication", out var authenticationTypeAndId))
            GetAuthenticationTypeAndIdFromString(authenticationTypeAndId, out type, out id);
        else
            type = id = null;
    }

    public static void GetAuthenticationTypeAndIdFromString(string authenticationTypeAndId, out string type, out string id)
    {
        // Splits at the first ':', e.g. "A:b:c" gives type "A" and id "b:c"; a string without ':'
        // makes IndexOf return -1 and the range throw.
        var p = authenticationTypeAndId.IndexOf(':');
        type = authenticationTypeAndId[..p];
        id = authenticationTypeAndId[(p + 1)..];
    }
}

public class ConnectionStore : BaseCredentialStore
{
    public static readonly ConnectionStore Instance = new();

    public ConnectionStore() : base(".cnnctn")
    {
        RegisterType<PostgreSQLConnection>();
        RegisterType<GdalPgConnection>();
        RegisterType<GenericConnectionString>();
        LoadFromFolder(Path.Combine(MiscHelpers.ProgramFolder, "Connections"), true);
    }

    public ConnectionStringEntry GetEntry(string id)
    {
        if (entries.TryGetValue(id, out var entry))
            return entry.AuthenticationEntry as ConnectionStringEntry;
        else
            return null;
    }
}
