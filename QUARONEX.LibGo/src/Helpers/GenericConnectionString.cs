using System.Collections.Generic;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// A connection string as the user typed it.
    /// </summary>
    public class GenericConnectionString : ConnectionStringEntry
    {
        [PropGrid]
        public string ConnectionString { get; set; }

        public override string GetConnectionString()
        {
            return ConnectionString;
        }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            connection = connection.Replace("[ConnectionString]", GetConnectionString());
        }
    }
}
