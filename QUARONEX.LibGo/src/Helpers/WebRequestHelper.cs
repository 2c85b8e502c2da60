using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Web requests with the program's user agent and proxy, and the open options that a
    /// connection string carries in front of its URL ("Key=Value|Key2=Value2|url", see
    /// OpenOptions for the keys).
    /// </summary>
    public static class WebRequestHelper
    {
        /// <summary>
        /// The user agent sent with every request.
        /// </summary>
        public static string UserAgent { get; set; } = "QUARONEX.LibGo";

        /// <summary>
        /// The proxy settings last set; null while the system's defaults apply.
        /// </summary>
        public static ProxySettings ProxySettings { get; private set; }

        /// <summary>
        /// Raised after SetProxySettings, for libraries with their own web access (GDAL).
        /// </summary>
        public static event Action ProxySettingsChanged;

        /// <summary>
        /// Makes settings the proxy of all later requests: none, the system's or the custom
        /// address, with the system's or custom ("user:password") credentials.
        /// </summary>
        public static void SetProxySettings(ProxySettings settings)
        {
            ProxySettings = settings;

            IWebProxy proxy = null;
            if (settings != null)
            {
                switch (settings.Usage)
                {
                    case ProxyUsage.Disabled:
                        proxy = null;
                        break;
                    case ProxyUsage.SystemProxy:
                        proxy = WebRequest.GetSystemWebProxy();
                        break;
                    case ProxyUsage.CustomProxy:
                        proxy = string.IsNullOrEmpty(settings.CustomProxyAddress)
                            ? null
                            : new WebProxy(settings.CustomProxyAddress, settings.CustomProxyBypassOnLocal);
                        break;
                }

                if (proxy != null)
                {
                    if (settings.Credentials == ProxyCredentials.System)
                        proxy.Credentials = CredentialCache.DefaultCredentials;
                    else if (settings.Credentials == ProxyCredentials.Custom && !string.IsNullOrEmpty(settings.CustomProxyCredentials))
                    {
                        var p = settings.CustomProxyCredentials.IndexOf(':');
                        proxy.Credentials = p < 0
                            ? new NetworkCredential(settings.CustomProxyCredentials, string.Empty)
                            : new NetworkCredential(settings.CustomProxyCredentials[..p], settings.CustomProxyCredentials[(p + 1)..]);
                    }
                }
                WebRequest.DefaultWebProxy = proxy;
            }
            else
            {
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }

            ProxySettingsChanged?.Invoke();
        }

        /// <summary>
        /// Takes the open options off the front of url, "Key=Value" parts separated by '|'
        /// before the URL itself: "Authentication=ReplaceApiKey:GoogleMaps|[APIKEY]" leaves
        /// url "[APIKEY]" and gives the option Authentication = "ReplaceApiKey:GoogleMaps". A
        /// part without '=' is an option with a null value.
        /// </summary>
        public static Dictionary<string, string> GetOpenOptions(ref string url)
        {
            var options = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(url))
                return options;

            var parts = url.Split('|');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var p = parts[i].IndexOf('=');
                if (p > 0)
                    options[parts[i][..p]] = parts[i][(p + 1)..];
                else if (parts[i].Length > 0)
                    options[parts[i]] = null;
            }
            url = parts[^1];
            return options;
        }

        /// <summary>
        /// Adds the program's user agent unless the options name one.
        /// </summary>
        public static void AddDefaultOptions(Dictionary<string, string> options)
        {
            if (!options.ContainsKey(OpenOptions.UserAgent))
                options[OpenOptions.UserAgent] = UserAgent;
        }

        /// <summary>
        /// A request for uri with the program's user agent; timeout in milliseconds.
        /// </summary>
        public static WebRequest CreateWebRequest(Uri uri, int timeout = 100000)
        {
            var request = WebRequest.Create(uri);
            request.Timeout = timeout;
            if (request is HttpWebRequest http)
                http.UserAgent = UserAgent;
            return request;
        }

        /// <summary>
        /// A request for url set up by the open options: Timeout (ms), UserAgent, Accept,
        /// ContentType, "Header:Name" headers, Username and Password (sent only to URLs
        /// starting with CredentialUrlPrefix, if given) and PostBody (a POST with that body).
        /// Other options are left to the caller.
        /// </summary>
        public static WebRequest GetWebRequest(string url, Dictionary<string, string> options)
        {
            var request = CreateWebRequest(new Uri(url));
            if (options == null)
                return request;

            var http = request as HttpWebRequest;
            if (options.TryGetValue(OpenOptions.Timeout, out var timeout) && int.TryParse(timeout, out var ms))
                request.Timeout = ms;
            if (options.TryGetValue(OpenOptions.ContentType, out var contentType))
                request.ContentType = contentType;
            if (http != null)
            {
                if (options.TryGetValue(OpenOptions.UserAgent, out var userAgent) && userAgent != null)
                    http.UserAgent = userAgent;
                if (options.TryGetValue(OpenOptions.Accept, out var accept))
                    http.Accept = accept;
            }
            foreach (var option in options)
            {
                if (option.Key.StartsWith(OpenOptions.HeaderPrefix, StringComparison.OrdinalIgnoreCase))
                    request.Headers[option.Key[OpenOptions.HeaderPrefix.Length..]] = option.Value;
            }

            if (options.TryGetValue(OpenOptions.Username, out var user) && !string.IsNullOrEmpty(user)
                && (!options.TryGetValue(OpenOptions.CredentialUrlPrefix, out var prefix) || string.IsNullOrEmpty(prefix)
                    || url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
            {
                options.TryGetValue(OpenOptions.Password, out var password);
                request.Credentials = new NetworkCredential(user, password ?? string.Empty);
                if (http != null)
                {
                    http.PreAuthenticate = true;
                    http.Headers[HttpRequestHeader.Authorization] =
                        "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
                }
            }

            if (options.TryGetValue(OpenOptions.PostBody, out var body) && body != null)
            {
                request.Method = "POST";
                var bytes = Encoding.UTF8.GetBytes(body);
                if (request.ContentType == null)
                    request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = bytes.Length;
                using var stream = request.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);
            }
            return request;
        }

        /// <summary>
        /// The response of GetWebRequest(url, options) as text.
        /// </summary>
        public static string GetResponseString(string url, Dictionary<string, string> options)
        {
            using var response = GetWebRequest(url, options).GetResponse();
            using var reader = new StreamReader(response.GetResponseStream());
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Saves the response of GetWebRequest(url, options) to targetPath.
        /// </summary>
        public static void DownloadFile(string url, string targetPath, Dictionary<string, string> options)
        {
            using var response = GetWebRequest(url, options).GetResponse();
            using var source = response.GetResponseStream();
            using var target = File.Create(targetPath);
            source.CopyTo(target);
        }

        /// <summary>
        /// A web client sending the program's user agent.
        /// </summary>
        public static WebClient CreateWebClient()
        {
            var client = new WebClient();
            client.Headers[HttpRequestHeader.UserAgent] = UserAgent;
            return client;
        }
    }
}
