/*
 * Authentication entry that gets a bearer token from a token endpoint and adds it as the
 * Authorization header. The API key is inserted into a form-encoded POST body. The token is read
 * from the response by splitting it at double quotes, not by parsing JSON.
 */
using QUARONEX.LibGo.PropertyBag.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using static QUARONEX.LibGo.Helpers.WebRequestHelper;

namespace QUARONEX.LibGo.Helpers
{
    [XmlType(TypeName = "OAuth2")]
    public class OAuth2 : AuthenticationEntry
    {
        [PropGrid]
        public string Url { get; set; }

        [PropGrid]
        public string AuthorizationHeader { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string ApiKey { get; set; }

        /// <summary>
        /// The [APIKEY] placeholder is replaced in Apply.
        /// </summary>
        [PropGrid]
        public string PostBody { get; set; } = "grant_type=api_key&client_id=IDP&apikey=[APIKEY]";

        /// <summary>
        /// Requests a new token on every call. options.Add throws if options already holds an
        /// Authorization header.
        /// </summary>
        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            var oauthOptions = new Dictionary<string, string>();
            oauthOptions.Add("PostBody", PostBody.Replace("[APIKEY]", ApiKey));
            oauthOptions.Add("ContentType", "application/x-www-form-urlencoded");

            if (!string.IsNullOrWhiteSpace(AuthorizationHeader))
            {
                oauthOptions.Add("Header:Authorization", AuthorizationHeader);
            }

            options.Add("Header:Authorization", "Bearer " + GetToken(Url, 1, oauthOptions));
        }

        /// <summary>
        /// Keeps the pieces between quotes that are not just punctuation, then takes the one at
        /// itemIndex. For {"access_token":"abc","expires_in":3600}, the kept pieces are
        /// access_token, abc, expires_in and :3600}, so index 1 gives "abc".
        /// </summary>
        public static string GetToken(string url, int itemIndex, Dictionary<string, string> options)
        {
            return WebRequestHelper.GetResponseString(url, options).Split(new[] { '\"' }, StringSplitOptions.RemoveEmptyEntries).Where(p => p.Trim() != ":" && p.Trim() != "{" && p.Trim() != "}" && p.Trim() != ",").Skip(itemIndex).First();
        }
    }
}
