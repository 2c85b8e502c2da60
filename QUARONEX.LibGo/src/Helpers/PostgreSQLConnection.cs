/*
 * Holds PostgreSQL login settings, formats them as a semicolon-separated connection string, and
 * puts that string where the connection text has the "[ConnectionString]" marker.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// PostgreSQL server login, giving an Npgsql connection string.
    /// </summary>
    public class PostgreSQLConnection : ConnectionStringEntry
    {
        [PropGrid]
        public string Host { get; set; }

        [PropGrid]
        public int Port { get; set; } = 5432;

        [PropGrid]
        public string Database { get; set; }

        [PropGrid]
        public string Username { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string Password { get; set; }

        public override string GetConnectionString()
        {
            // Values are inserted as they are, and a null property gives an empty value; for
            // example, Host "db" with the default port gives "Host=db;Port=5432;...".
            return $"Host={Host};Port={Port};Database={Database};Username={Username};Password={Password}";
        }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            // Only the connection text changes; the options are not touched.
            connection = connection.Replace("[ConnectionString]", GetConnectionString());
        }
    }
}
