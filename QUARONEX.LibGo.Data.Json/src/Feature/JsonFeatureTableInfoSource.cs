/*
 * Reads JSON from a local file or an HTTP endpoint, named by a connection string, and lists one
 * table description for each array it finds. Connection strings lose an optional "Json:" prefix,
 * and then either WebRequestHelper's option syntax or a pipe-separated url|authentication|body
 * form with optional credentials and a [Limit=n] page cap becomes a dictionary of open options.
 * OpenJson uses those options to fetch one token, or several pages, following next links or
 * increasing paging counters. The constructor uses only the first token to find arrays. It asks
 * TripleSatJsonColumnMapping or JsonColumnMapping for the columns and stores a FeatureTableInfo
 * for each array that yields any.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace QUARONEX.LibGo.Data.Json.Feature
{
    /// <summary>
    ///Provides table defs of json sources.
    /// </summary>
    public sealed class JsonFeatureTableInfoSource : IFeatureTableInfoSource
	{
        /// <summary>
        /// This list is filled once in the constructor and only read afterwards. Its order is the
        /// discovery order of the arrays.
        /// </summary>
        private readonly List<FeatureTableInfo> tableInfos = new List<FeatureTableInfo>();
        public static string RootTable = "RootTable";

        /// <summary>
        /// This is true only for an array at path data.rows whose first row is itself a collection,
        /// and whose first item is an object with properties named exactly id, title, fieldType,
        /// value and showType. A row that is an object fails, because its first child is a
        /// JProperty.
        /// </summary>
        public static bool IsTripleSat(JArray jArray)
        {
            if (jArray.Path == "data.rows")
            {
                if (jArray.First?.First is JObject jObject)
                {
                    if (jObject.Properties().Any(j => j.Name == "id"))
                    {
                        if (jObject.Properties().Any(j => j.Name == "title"))
                        {
                            if (jObject.Properties().Any(j => j.Name == "fieldType"))
                            {
                                if (jObject.Properties().Any(j => j.Name == "value"))
                                {
                                    return (jObject.Properties().Any(j => j.Name == "showType"));
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public static string RemovePrefix(string connectionString)
        {
            // The prefix is matched without regard to case, so "json:" is removed as well.
            if (connectionString.StartsWith("Json:", StringComparison.InvariantCultureIgnoreCase))
            {
                return connectionString.Remove(0, "Json:".Length);
            }
            return connectionString;
        }

        /// <summary>
        /// Parses the string the same way as OpenJson but skips authentication. It returns the path
        /// for a file URI or for anything that is not an absolute URI, and null for any other URL.
        /// </summary>
        public static string ExtractFilePath(string connection)
        {
            connection = RemovePrefix(connection);
            Dictionary<string, string> openOptions = WebRequestHelper.GetOpenOptions(ref connection);
            GetConnectionStringParts(ref connection, openOptions);

            Uri uri;
            if (!Uri.TryCreate(connection, UriKind.Absolute, out uri) || uri.IsFile)
                return connection;

            return null;
        }

        public static void GetConnectionStringParts(ref string connectionString, Dictionary<string, string> openOptions)
        {
            // When WebRequestHelper already found options, the pipe and credential syntax is not
            // parsed and the string is left unchanged. This check also makes sure the Add calls
            // below never hit an existing key.
            if (openOptions.Count > 0)
                return;

            string authentication = null;
            string postBody = null;
            string userName = null;
            string password = null;
            int limit = -1;

            // Only the first three pipe-separated parts are used, and any further parts are
            // ignored.
            string[] parts = connectionString.Split(new[] { '|' });
            
            //Connection is <url>|<authentication>|<post body>, the url may hold <username>:<password>@
            var urlParts = parts[0].Split('@');
            if(urlParts.Length == 2 && IsUserInfo(urlParts[0]))
            {
                var userParts = urlParts[0].Split(':');
                if (userParts.Length > 1)
                {
                    // The last two colon-separated pieces are the user name and password.
                    // Continuing the example, userParts is ["https","//u","p"], giving "//u" and
                    // "p", and the leading pieces are rebuilt as "https:".
                    userName = userParts[userParts.Length - 2];
                    password = userParts[userParts.Length - 1];
                    connectionString = String.Empty;
                    for(int i = 0; i < userParts.Length - 2; i++)
                    {
                        connectionString += userParts[i] + ":";
                    }
                    if(userName.StartsWith("//"))
                    {
                        userName = userName.Substring(2);
                        connectionString += "//";
                    }
                    connectionString += urlParts[1];
                }
            }
            else
            {
                connectionString = parts[0];
            }

            if (connectionString.StartsWith("[Limit=", StringComparison.InvariantCultureIgnoreCase))
            {
                var endIdx = connectionString.IndexOf(']');
                int.TryParse(connectionString.AsSpan(7, endIdx - 7), out limit);
                connectionString = connectionString.Substring(endIdx + 1);
            }

            if (parts.Length > 1)
                authentication = parts[1];
            if (parts.Length > 2)
                postBody = parts[2];

            if (userName != null && password != null)
            {
                openOptions.Add("Username", userName);
                openOptions.Add("Password", password);
            }

            if (authentication != null)
            {
                openOptions.Add("Header:Authentication", authentication);
            }
            if (postBody != null)
            {
                openOptions.Add("PostBody", postBody);
            }

            // Only a positive limit is stored, so zero or a value that fails to parse means there
            // is no page cap.
            if (limit > 0)
            {
                openOptions.Add("Limit", limit.ToString());
            }
        }

        private static bool IsUserInfo(string text)
        {
            int idx = text.IndexOf("//", StringComparison.Ordinal);
            string rest = idx >= 0 ? text.Substring(idx + 2) : text;
            return rest.IndexOfAny(new[] { '/', '?', '#' }) < 0;
        }

        private static void AddDefaultOptions(Dictionary<string, string> openOptions)
        {
            // TryAdd keeps a ContentType that the caller already set.
            openOptions.TryAdd("ContentType", "application/json");
            WebRequestHelper.AddDefaultOptions(openOptions);
        }

        /// <summary>
        /// Returns one token for a file, or one token per fetched page for a URL. Cancellation is
        /// checked before each request, so a cancelled run returns the pages already fetched.
        /// </summary>
        public static List<JToken> OpenJson(ProcessInfo processInfo, string connection)
        {
            connection = RemovePrefix(connection);

            Dictionary<string, string> openOptions = WebRequestHelper.GetOpenOptions(ref connection);
            GetConnectionStringParts(ref connection, openOptions);
            AddDefaultOptions(openOptions);
            // This runs after the defaults, so the credential store sees and can change both the
            // final connection and the options.
            CredentialStore.Instance.ApplyAuthentication(processInfo, ref connection, openOptions);

            Uri uri;
            bool isFile = !Uri.TryCreate(connection, UriKind.Absolute, out uri) || uri.IsFile;

            var r = new List<JToken>();
            if (isFile)
            {
                using (var f = FS.OpenFile(connection))
                using (var sr = new System.IO.StreamReader(f.Stream))
                {
                    // The whole file is read into memory and parsed as one token.
                    r.Add((JToken)JsonConvert.DeserializeObject(sr.ReadToEnd()));
                }
            }
            else
            {
                int limit = -1;
                if (openOptions.TryGetValue("Limit", out string sLimit))
                    limit = int.Parse(sLimit);
                string url = connection;
                bool loadMorePages = true;
                int pages = 0;
                while(loadMorePages && !processInfo.Canceled)
                { 
                    string jsonResponse = WebRequestHelper.GetResponseString(url, openOptions);
                    try
                    {
                        JToken jToken = JsonConvert.DeserializeObject(jsonResponse) as JToken;
                        if (jToken != null)
                        {
                            //Logging response
                            if (jToken is JArray jArr && jArr.Count > 0)
                            { 
                                // Messages are logged only from the first array element, and only
                                // when it also has a searchApi.name to prefix them with.
                                if (jArr[0] is JObject jObj && jObj.TryGetValue("messages", out JToken messages))
                                {
                                    if(messages is JArray mArr && mArr.Count > 0)
                                    { 
                                        var apiName = jObj.SelectToken("searchApi.name");
                                        if (apiName != null)
                                        { 
                                            foreach (var message in mArr)
                                            { 
                                                if (message is JObject m && m.TryGetValue("message", out JToken messageText))
                                                {
                                                    if (messageText is JValue mValue && mValue.Type == JTokenType.String && m.TryGetValue("type", out JToken type))
                                                    {
                                                        if (type is JValue tValue && tValue.Type == JTokenType.String)
                                                        {
                                                            var t = tValue.Value<string>();
                                                            var v = mValue.Value<string>();
                                                            // The severity names are compared without regard to
                                                            // case: danger logs an error, warning a warning,
                                                            // success a debug line, and info an info line. Any
                                                            // other type is dropped.
                                                            if (t.Equals("danger", StringComparison.OrdinalIgnoreCase))
                                                            { 
                                                                processInfo.LogError(apiName.Value<string>() + ": " + v);
                                                            }
                                                            else if (t.Equals("warning", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                processInfo.LogWarning(apiName.Value<string>() + ": " + v);
                                                            }
                                                            else if (t.Equals("success", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                processInfo.LogDebug(apiName.Value<string>() + ": " + v);
                                                            }
                                                            else if (t.Equals("info", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                processInfo.LogInfo(apiName.Value<string>() + ": " + v);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            r.Add(jToken);

                            pages++;

                            // The _links._next href wins. Only if it is missing or empty is a
                            // properties.links entry with rel "next" used.
                            var nextHref = jToken.SelectToken("_links._next")?.Value<string>();
                            if(string.IsNullOrEmpty(nextHref))
                                nextHref = jToken.SelectToken("properties.links[?(@.rel == 'next')].href")?.Value<string>();
                            loadMorePages = !string.IsNullOrEmpty(nextHref);

                            if (loadMorePages)
                            {
                                url = nextHref;
                                // Later requests go to the link's URL, and the original post body
                                // is no longer sent with them.
                                openOptions.Remove("PostBody");
                            }
                            else
                            {
                                var jObject = jToken as JObject;
                                if (jObject != null)
                                {
                                    JArray features;
                                    // pages has already been incremented, so after the first
                                    // response a URL holding "startPage=1" becomes "startPage=2".
                                    // Paging stops at the first response whose features array is
                                    // missing or empty.
                                    if (url.Contains("startPage=" + pages))
                                    {
                                        features = jObject["features"] as JArray;
                                        if (features != null && features.Count > 0)
                                        {
                                            url = url.Replace("startPage=" + pages, "startPage=" + (pages + 1));
                                            loadMorePages = true;
                                        }
                                    }

                                    if (!loadMorePages && openOptions.TryGetValue("PostBody", out string postBody) && postBody != null)
                                    {
                                        // Spaces are removed so that both "startPage": 1 and
                                        // "startPage":1 match. The space-free body is written back
                                        // only when a counter is replaced.
                                        postBody = postBody.Replace(" ", "");
                                        if (postBody.Contains("\"startPage\":" + pages))
                                        {
                                            features = jObject["features"] as JArray;
                                            if (features != null && features.Count > 0)
                                            {
                                                openOptions["PostBody"] = postBody.Replace("\"startPage\":" + pages, "\"startPage\":" + (pages + 1));
                                                loadMorePages = true;
                                            }
                                        }

                                        if (!loadMorePages)
                                        {
                                            var items = jObject["items"] as JArray;
                                            if (items != null && items.Count > 0)
                                            {
                                                // This is offset paging with a fixed page size.
                                                // After page 1 with 20 items, "from":0 becomes
                                                // "from":20, and after page 2, "from":20 becomes
                                                // "from":40.
                                                if (postBody.Contains("\"from\":" + (pages - 1) * items.Count))
                                                {
                                                    openOptions["PostBody"] = postBody.Replace("\"from\":" + (pages - 1) * items.Count, "\"from\":" + pages * items.Count);
                                                    loadMorePages = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The limit counts pages. With limit 3, the check 3 < 3 fails after
                            // the third response and the loop stops.
                            loadMorePages &= (limit <= 0 || pages < limit);
                        }
                        else
                            loadMorePages = false;
                    }
                    catch (Exception e)
                    {
                        // The raw response text is attached to any exception from parsing, logging
                        // or paging before it is rethrown, and only once, so the innermost text is
                        // kept. Exceptions from the request itself are outside this try and are
                        // not tagged.
                        if (!e.Data.Contains("FaultyJson"))
                            e.Data.Add("FaultyJson", jsonResponse);
                        throw;
                    }
                }
            }

            return r;
        }

		/// <summary>
		/// All pages are fetched here, but only the first is used for the table layout.
		/// </summary>
		public JsonFeatureTableInfoSource(string connection)
		{
            Connection = connection;
            var jTokens = OpenJson(ProcessInfo.NoDialog, connection);

            // A root array gives a single table named RootTable. A root object is searched for
            // arrays.
            if (jTokens[0] is JArray jArray )
                AddFeatureTableInfo(RootTable, jArray);
            else
                AddFeatureTableInfos(string.Empty, jTokens[0]);
        }

        /// <summary>
        /// Array property names become dotted table names, so {"data":{"rows":[...]}} gives
        /// "data.rows". Other values are searched further, but a scalar has no properties, so it
        /// ends the search.
        /// </summary>
        private void AddFeatureTableInfos(string path, JToken token) 
        {
            foreach (var jProperty in token.Children<JProperty>())
            {
                if (jProperty.Value != null)
                {
                    if (jProperty.Value is JArray jArray)
                        AddFeatureTableInfo(path + jProperty.Name, jArray);
                    else
                        AddFeatureTableInfos(path + jProperty.Name + ".", jProperty.Value);
                }
            }
        }

        private void AddFeatureTableInfo(string name, JArray jArray)
        {
            try
            {
                IJsonColumnMapping[] jsonColumnMappings;
                // The TripleSat check comes first because those rows hold field objects rather
                // than plain properties.
                if (IsTripleSat(jArray))
                    jsonColumnMappings = TripleSatJsonColumnMapping.GetColumnMappings(jArray);
                else
                    jsonColumnMappings = JsonColumnMapping.GetColumnMappings(jArray);

                // A null result, from an empty array or a first element with no properties, adds
                // no table.
                if (jsonColumnMappings != null)
                {
                    DataColumn[] columns = new DataColumn[jsonColumnMappings.Length];
                    for (int i = 0; i < columns.Length; i++)
                    {
                        columns[i] = jsonColumnMappings[i].Column;
                    }

                    // Columns keep the order of the mapping dictionary's values. The stored
                    // connection is the original string, prefix included.
                    tableInfos.Add(new FeatureTableInfo(Connection, name, null, GeometryType.Unknown, false, false, null, columns, false, false, false));
                }
            }
            catch
            {

            }
        }

        #region IFeatureTableInfoSource Members

        public string Connection { get; }

        public int TableCount
		{
			get { return tableInfos.Count; }
		}

		public string GetTableName(int idx)
		{
			return tableInfos[idx].TableName;
		}

		public string[] GetTableNames()
		{
			var names = new string[tableInfos.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = tableInfos[i].TableName;
			return names;
		}

		public FeatureTableInfo GetTableInfo(int idx)
		{
			return tableInfos[idx];
		}

		/// <summary>
		/// The name match is exact and case-sensitive. The first match is returned, or null if
		/// there is none.
		/// </summary>
		public FeatureTableInfo GetTableInfoByName(string tableName)
		{
			foreach (var i in tableInfos)
				if (i.TableName == tableName)
					return i;
			return null;
		}

		/// <summary>
		/// This is always false, so callers must not use GetQueryTableInfo, which throws.
		/// </summary>
		public bool SupportsQuery
		{
			get { return false; }
		}

		public FeatureTableInfo GetQueryTableInfo(string name, string query)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
