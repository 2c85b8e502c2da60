using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// User name and password, handed to the web request as its credentials (basic authentication).
    /// </summary>
    public class UsernamePasswordAuthentication : AuthenticationEntry
    {
        [PropGrid]
        public string Username { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string Password { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            options[OpenOptions.Username] = Username;
            options[OpenOptions.Password] = Password;
        }
    }
}
