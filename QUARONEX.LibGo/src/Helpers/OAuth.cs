/*
 * Gets a token through OAuth2.GetToken with a form post that carries the API key, then replaces
 * every "[TOKEN]" marker in the connection string and in the option values with it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Gets a token like <see cref="OAuth2"/> and puts it in place of the "[TOKEN]" marker of the
    /// open options ("Header:Authorization=Bearer [TOKEN]|Authentication=OAuth:...").
    /// </summary>
    public class OAuth : AuthenticationEntry
    {
        [PropGrid]
        public string Url { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string ApiKey { get; set; }

        [PropGrid]
        public string PostBody { get; set; } = "grant_type=api_key&client_id=IDP&apikey=[APIKEY]";

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            var oauthOptions = new Dictionary<string, string>();
            // The API key takes the place of the "[APIKEY]" marker; a body without that marker is
            // sent unchanged.
            oauthOptions.Add("PostBody", PostBody.Replace("[APIKEY]", ApiKey));
            oauthOptions.Add("ContentType", "application/x-www-form-urlencoded");
            var token = OAuth2.GetToken(Url, 1, oauthOptions);

            connection = connection.Replace("[TOKEN]", token);
            // Loops over a copy of the keys, so values can be rewritten while looping; null values
            // are left as they are.
            foreach (var key in new List<string>(options.Keys))
            {
                if (options[key] != null)
                    options[key] = options[key].Replace("[TOKEN]", token);
            }
        }
    }
}
