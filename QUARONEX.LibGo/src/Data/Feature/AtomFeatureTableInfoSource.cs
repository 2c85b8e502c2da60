/*
 * Turns an "Atom:" connection string into the list of entry elements of an Atom feed. The string
 * is normalized in a fixed order: the prefix is removed, options are parsed by WebRequestHelper,
 * inline credentials and a limit are extracted, then defaults and stored authentication are
 * applied. Only after that is it judged to be a local file or a remote address. Local files are
 * loaded once, while remote feeds are fetched through WebRequestHelper and may be paged. The
 * info-source members expose no tables and no queries.
 */
using System.Xml;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class AtomFeatureTableInfoSource : IFeatureTableInfoSource
{
    /// <summary>
    /// Name that makes GetTableNode return the document element itself.
    /// </summary>
    public const string RootTable = "feed";

    /// <summary>
    /// The match ignores case, and strings without the prefix come back unchanged.
    /// </summary>
    public static string RemovePrefix(string connectionString)
    {
        if (connectionString.StartsWith(AtomFeatureTableLoader.PrefixAtom,
                                        StringComparison.InvariantCultureIgnoreCase))
        {
            return connectionString.Remove(0, AtomFeatureTableLoader.PrefixAtom.Length);
        }

        return connectionString;
    }

    public static string? ExtractFilePath(string connection)
    {
        connection = RemovePrefix(connection);
        var openOptions = WebRequestHelper.GetOpenOptions(ref connection);
        GetConnectionStringParts(ref connection, openOptions);

        if (!Uri.TryCreate(connection, UriKind.Absolute, out var result) || result.IsFile)
        {
            return connection;
        }

        return null;
    }

    /// <summary>
    /// Strips inline credentials and a limit from the string by ref and stores them as options.
    /// When options were already supplied nothing is parsed, so explicit options win over the
    /// inline syntax.
    /// </summary>
    public static void GetConnectionStringParts(ref string connectionString,
                                                Dictionary<string, string> openOptions)
    {
        if (openOptions.Count > 0)
        {
            return;
        }

        string? username = null;
        string? password = null;
        int limit = -1;

        // The last '@' before any "://" is used, so an '@' inside the user part stays there, one
        // inside the address itself is left alone, and a leading '@' (index 0) is ignored.
        int schemeIdx = connectionString.IndexOf("://", StringComparison.Ordinal);
        int p = schemeIdx >= 0
            ? connectionString.LastIndexOf('@', schemeIdx)
            : connectionString.LastIndexOf('@');

        if (p > 0)
        {
            var userParts = connectionString.Substring(0, p).Split(':');

            if (userParts.Length > 1)
            {
                username = userParts[^2];
                password = userParts[^1];
                connectionString = connectionString.Substring(p + 1);
            }
        }

        if (connectionString.StartsWith("[Limit=", StringComparison.InvariantCultureIgnoreCase))
        {
            p = connectionString.IndexOf(']');
            int.TryParse(connectionString.AsSpan(7, p - 7), out limit);
            connectionString = connectionString.Substring(p + 1);
        }

        if (username != null && password != null)
        {
            openOptions.Add("Username", username);
            openOptions.Add("Password", password);
        }

        if (limit > 0)
        {
            openOptions.Add("Limit", limit.ToString());
        }
    }

    private static void AddDefaultOptions(Dictionary<string, string> openOptions)
    {
        WebRequestHelper.AddDefaultOptions(openOptions);
    }

    public static List<XmlNode> OpenXmlDocument(ProcessInfo processInfo,
                                                string connection,
                                                string tableName)
    {
        connection = RemovePrefix(connection);
        var openOptions = WebRequestHelper.GetOpenOptions(ref connection);
        GetConnectionStringParts(ref connection, openOptions);
        AddDefaultOptions(openOptions);
        // Authentication may rewrite the connection by ref, so the local-or-remote test has to
        // follow it.
        CredentialStore.Instance.ApplyAuthentication(processInfo, ref connection, openOptions);

        bool isRemote = Uri.TryCreate(connection, UriKind.Absolute,
                                      out var uriResult) && !uriResult.IsFile;

        var allNodes = new List<XmlNode>();

        if (!isRemote)
        {
            // A null resolver stops external resources such as DTDs from being fetched during the
            // load.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.Load(connection);
            var rootNode = GetTableNode(xmlDocument, tableName);
            var nodes = rootNode.GetChildNodes("entry");
            allNodes.AddRange(nodes);
        }
        else
        {
            int limit = -1;

            if (openOptions.TryGetValue("Limit", out string? limitStr))
            {
                limit = int.Parse(limitStr);
            }

            var opensearchUrl = connection;
            // we have some special case for .rows but not a valid start value (which is zero based). In that case we page by appending
            // the start value to the request.
            var warnDifferentRowsCounts = opensearchUrl.ToLower().Contains("rows=") && !opensearchUrl.ToLower().Contains("start=");

            // Paging runs only when the URL has "rows=" but no "start=" in any case. With
            // "...&rows=50" and non-empty pages, later requests append "&start=50", then
            // "&start=100", to the original connection. The loop stops on a blank response, on a
            // page with no entries, or when the request count reaches a positive Limit.
            bool tryNext = true;
            int pagingCountRequest = 0;

            while (tryNext)
            {
                string xmlResponse = WebRequestHelper.GetResponseString(opensearchUrl, openOptions);

                if (!string.IsNullOrWhiteSpace(xmlResponse))
                {
                    try
                    {
                        // just a hack for https://bhoonidhi.nrsc.gov.in/page/search-ogc
                        xmlResponse = xmlResponse.Replace("<link href='https://bhoonidhi.nrsc.gov.in/>",
                                                          "<link href='https://bhoonidhi.nrsc.gov.in'/>",
                                                          StringComparison.OrdinalIgnoreCase);
                        var xmlDocument = new XmlDocument { XmlResolver = null };
                        xmlDocument.LoadXml(xmlResponse);
                        var rootNode = GetTableNode(xmlDocument, tableName);
                        var nodes = rootNode.GetChildNodes("entry");
                        allNodes.AddRange(nodes);
                        pagingCountRequest++;

                        tryNext = warnDifferentRowsCounts && nodes.Count > 0 && (limit <= 0 || pagingCountRequest < limit);

                        if (tryNext)
                        {
                            opensearchUrl = connection + "&start=" + allNodes.Count.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The raw response is attached to the exception once for diagnosis, and
                        // the original exception is rethrown.
                        if (!ex.Data.Contains("FaultyXml"))
                        {
                            ex.Data.Add("FaultyXml", xmlResponse);
                        }

                        throw;
                    }
                }
                else
                {
                    tryNext = false;
                }
            }
        }

        return allNodes;
    }

    /// <summary>
    /// Any name other than "feed" is a backslash path walked from the root element, taking the
    /// first matching child at each step. For example, "a\b" gives the first "b" under the first
    /// "a" under the root. The root's own name is not matched against the path.
    /// </summary>
    public static XmlNode GetTableNode(XmlDocument xmlDocument, string name)
    {
        XmlNode node = xmlDocument.DocumentElement!;

        if (name != RootTable)
        {
            var childrenNames = name.Split('\\');
            
            foreach (string childrenName in childrenNames)
            {
                node = node.GetFirstChildNode(childrenName);
            }
        }

        return node;
    }

    public AtomFeatureTableInfoSource(string connection)
    {
        Connection = connection;
    }

    public string Connection { get; }

    /// <summary>
    /// No tables are listed here; the loader passes its own table name to OpenXmlDocument instead.
    /// </summary>
    public int TableCount => 0;

    public string? GetTableName(int idx)
    {
        return null;
    }

    public string[] GetTableNames()
    {
        return [];
    }

    public FeatureTableInfo? GetTableInfo(int idx)
    {
        return null;
    }

    public FeatureTableInfo? GetTableInfoByName(string tableName)
    {
        return null;
    }

    public bool SupportsQuery => false;

    public FeatureTableInfo? GetQueryTableInfo(string name, string query)
    {
        throw new NotSupportedException();
    }
}
