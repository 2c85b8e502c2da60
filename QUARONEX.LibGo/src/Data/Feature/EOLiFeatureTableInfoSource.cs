/*
 * Turns an EOLi connection string into an XmlDocument. The prefix is stripped, open options are
 * taken from the string or from its pipe-separated SOAP parts, and default XML headers and
 * credentials are added. The result is then loaded from disk or fetched over the web.
 * ExtractFilePath runs the same parsing without loading, to tell local files from web addresses.
 * As a table info source it reports no tables and no query support.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;
using System;
using System.Collections.Generic;
using System.Xml;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Loader for EOLi files.
/// </summary>
public sealed class EOLiFeatureTableInfoSource : IFeatureTableInfoSource
{
    public EOLiFeatureTableInfoSource(string connection)
    {
        Connection = connection;
    }

    public string Connection { get; }

    public const string RootTable = nameof(RootTable);

    /// <summary>
    /// Case-insensitive: "eoli:C:\data\a.xml" becomes "C:\data\a.xml"; a string without the prefix
    /// is returned unchanged.
    /// </summary>
    public static string RemovePrefix(string connectionString)
    {
        return connectionString.StartsWith(EOLiFeatureTableLoader.PrefixEOLi, StringComparison.InvariantCultureIgnoreCase)
            ? connectionString.Remove(0, EOLiFeatureTableLoader.PrefixEOLi.Length)
            : connectionString;
    }

    /// <summary>
    /// Returns the path when the stripped connection is not an absolute URI or is a file URI, and
    /// null for web addresses.
    /// </summary>
    public static string ExtractFilePath(string connection)
    {
        connection = RemovePrefix(connection);
        var options = WebRequestHelper.GetOpenOptions(ref connection);
        GetConnectionStringParts(ref connection, options);

        // Download not supported
        if (!Uri.TryCreate(connection, UriKind.Absolute, out Uri u) || u.IsFile)
        {
            return connection;
        }

        return null;
    }

    public static void GetConnectionStringParts(ref string connectionString, Dictionary<string, string> openOptions)
    {
        if (openOptions.Count > 0) return; // Already has options

        string soapHeader = null;
        string postBody = null;
        string[] connParts = connectionString.Split('|');

        connectionString = connParts[0];
        if (connParts.Length == 3)
        {
            soapHeader = connParts[1];
            postBody = connParts[2];
        }

        if (postBody != null) openOptions.Add("PostBody", postBody);
        if (soapHeader != null) openOptions.Add("Header:SOAPAction", soapHeader);
    }

    private static void AddDefaultOptions(Dictionary<string, string> openOptions)
    {
        // Is default anyway; Required by www.gdacs.org, Eclipse 3.3.2: "no parsable XML at line 1551, column 7"
        _ = openOptions.TryAdd("ContentType", "text/xml;charset=\"utf-8\"");
        _ = openOptions.TryAdd("Accept", "text/xml");

        WebRequestHelper.AddDefaultOptions(openOptions);
    }

    public static XmlDocument OpenXmlDocument(ProcessInfo processInfo, string connection)
    {
        connection = RemovePrefix(connection);
        var openOptions = WebRequestHelper.GetOpenOptions(ref connection);
        GetConnectionStringParts(ref connection, openOptions);
        // Defaults are added only after GetConnectionStringParts, because that method returns
        // early once any option exists and would otherwise skip the pipe parts.
        AddDefaultOptions(openOptions);

        CredentialStore.Instance.ApplyAuthentication(processInfo, ref connection, openOptions);

        bool isFile = !Uri.TryCreate(connection, UriKind.Absolute, out Uri uri) || uri.IsFile;

        // Open XmlDocument
        XmlDocument xmlDocument = new() { XmlResolver = null };
        if (isFile)
        {
            xmlDocument.Load(connection);
        }
        else
        {
            string responseString = string.Empty;
            try
            {
                // Up to three requests are made until one returns non-blank text; if all three are
                // blank, the document is returned with no content.
                for (int solutionsRetry = 0; solutionsRetry < 3; solutionsRetry++)
                {
                    responseString = WebRequestHelper.GetResponseString(connection, openOptions);

                    if (!string.IsNullOrWhiteSpace(responseString))
                    {
                        xmlDocument.LoadXml(responseString);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The latest response text is attached to the exception so callers can see the XML
                // that failed to load.
                if (!ex.Data.Contains("FaultyXml"))
                {
                    ex.Data.Add("FaultyXml", responseString);
                }

                throw;
            }
        }

        return xmlDocument;
    }

    public int TableCount => 0;
    public string GetTableName(int idx) => null;
    public string[] GetTableNames() => [];
    public FeatureTableInfo GetTableInfo(int idx) => null;
    public FeatureTableInfo GetTableInfoByName(string tableName) => null;

    public bool SupportsQuery => false;

    public FeatureTableInfo GetQueryTableInfo(string name, string query)
    {
        throw new NotSupportedException();
    }
}
