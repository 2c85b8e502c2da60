/*
 * An authentication entry that substitutes its ConnectionString property for every
 * [ConnectionString] placeholder in a connection string. A null property removes the placeholders,
 * and the options dictionary is not used.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    [XmlType("ConnectionString")]
    public class ConnectionStringAuthentication : AuthenticationEntry
    {
        [PropGrid]
        public string ConnectionString { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            connection = connection.Replace("[ConnectionString]", ConnectionString);
        }
    }
}
