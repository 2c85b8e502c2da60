using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Puts the key in place of "[APIKEY]" and then signs the URL: the HMAC-SHA1 of its path and
    /// query, keyed with the URL-safe base64 signing secret, is appended as "&amp;signature=".
    /// </summary>
    [XmlType("ReplaceApiKeyAndSignature")]
    public class ReplaceApiKeyAndSignatureAuthentication : AuthenticationEntry
    {
        [PropGrid]
        [PasswordPropertyText(true)]
        public string ApiKey { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string Secret { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            connection = connection.Replace("[APIKEY]", ApiKey);

            var uri = new Uri(connection);
            var key = Convert.FromBase64String(Secret.Replace('-', '+').Replace('_', '/'));
            using var hmac = new HMACSHA1(key);
            var hash = hmac.ComputeHash(Encoding.ASCII.GetBytes(uri.LocalPath + uri.Query));
            var signature = Convert.ToBase64String(hash).Replace('+', '-').Replace('/', '_');
            connection += "&signature=" + signature;
        }
    }
}
