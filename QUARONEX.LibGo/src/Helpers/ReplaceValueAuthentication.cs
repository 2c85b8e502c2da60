using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Puts the value in place of the "[VALUE]" marker of the connection and of its open options.
    /// </summary>
    [XmlType("ReplaceValue")]
    public class ReplaceValueAuthentication : AuthenticationEntry
    {
        [PropGrid]
        [PasswordPropertyText(true)]
        public string Value { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            connection = connection.Replace("[VALUE]", Value);
            foreach (var key in new List<string>(options.Keys))
            {
                if (options[key] != null)
                    options[key] = options[key].Replace("[VALUE]", Value);
            }
        }
    }
}
