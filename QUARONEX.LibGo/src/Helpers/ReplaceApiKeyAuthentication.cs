using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Puts the key in place of the "[APIKEY]" marker of the connection
    /// ("Authentication=ReplaceApiKey:GoogleMaps|https://...key=[APIKEY]").
    /// </summary>
    [XmlType("ReplaceApiKey")]
    public class ReplaceApiKeyAuthentication : AuthenticationEntry
    {
        [PropGrid]
        [PasswordPropertyText(true)]
        public string ApiKey { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            connection = connection.Replace("[APIKEY]", ApiKey);
        }
    }
}
