/*
 * Wraps a connection string together with a display name, resolving the given text either as the
 * name of a stored entry or as a raw connection string. Both getters delegate to the held
 * ConnectionStringEntry, and the encrypted one passes that plain string through
 * FeatureTableLoader.EncryptConnection.
 */
namespace QUARONEX.LibGo.Helpers
{
    public class AppConnectionStringEntry
    {
        public readonly string Name;
        public readonly ConnectionStringEntry ConnectionStringEntry;

        public AppConnectionStringEntry(string connectionstringOrName)
        {
            // A store hit means the argument was a known name; otherwise the same text is used
            // below as the connection string itself.
            ConnectionStringEntry = ConnectionStore.Instance.GetEntry(connectionstringOrName);
            if (ConnectionStringEntry != null)
            {
                Name = connectionstringOrName;
            }
            else
            {
                ConnectionStringEntry = new GenericConnectionString {ConnectionString = connectionstringOrName};
                // Raw strings get the shared unnamed label, so ToString shows that label rather
                // than the connection text.
                Name = ResLibGoStrings.unnamed;
            }
        }

        public AppConnectionStringEntry(string name, ConnectionStringEntry connectionStringEntry)
        {
            Name = name;
            ConnectionStringEntry = connectionStringEntry;
        }

        public override string ToString()
        {
            return Name;
        }

        public string GetConnectionString()
        {
            return ConnectionStringEntry.GetConnectionString();
        }

        public string GetEncrpytedConnectionString()
        {
            return QUARONEX.LibGo.Data.Feature.FeatureTableLoader.EncryptConnection(ConnectionStringEntry.GetConnectionString());
        }
    }
}
