/*
 * Holds PostgreSQL login fields edited in a property grid and builds a GDAL "PG:" connection
 * string from them. Apply then puts that string in place of a placeholder in the connection text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// PostgreSQL server login, giving a GDAL "PG:" connection string.
    /// </summary>
    public class GdalPgConnection : ConnectionStringEntry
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
            // The values are put in as they stand. Host "db", Database "gis", user "u" and
            // password "p" give "PG:host=db port=5432 dbname=gis user=u password=p".
            return $"PG:host={Host} port={Port} dbname={Database} user={Username} password={Password}";
        }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            // Every "[ConnectionString]" in the text is replaced, and options is left unchanged.
            connection = connection.Replace("[ConnectionString]", GetConnectionString());
        }
    }
}
