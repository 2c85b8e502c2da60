using System;
using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Logs in with user name and password at the token URL (password grant) and sends the token
    /// it gets back as a Bearer Authorization header.
    /// </summary>
    public class EusiAuth : AuthenticationEntry
    {
        [PropGrid]
        public string Url { get; set; }

        [PropGrid]
        public string ClientId { get; set; }

        [PropGrid]
        public string Username { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string Password { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            var tokenOptions = new Dictionary<string, string>();
            tokenOptions.Add("PostBody", "grant_type=password&client_id=" + Uri.EscapeDataString(ClientId ?? string.Empty)
                + "&username=" + Uri.EscapeDataString(Username ?? string.Empty) + "&password=" + Uri.EscapeDataString(Password ?? string.Empty));
            tokenOptions.Add("ContentType", "application/x-www-form-urlencoded");

            options["Header:Authorization"] = "Bearer " + OAuth2.GetToken(Url, 1, tokenOptions);
        }
    }
}
