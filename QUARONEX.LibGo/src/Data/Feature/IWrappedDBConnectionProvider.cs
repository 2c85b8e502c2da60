/*
 * Opens wrapped database connections from a connection string, with a result that may be null,
 * registers the file extensions it handles, expands partial connection strings and carries an int
 * priority.
 */
using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibGo.Data.Feature {

	public interface IWrappedDBConnectionProvider {
		int Priority {
			get;
		}

		WrappedDBConnection? OpenConnection(string connectionStr);

		void AddSupportedFileExtensions(KnownFileExtensions extensions);

		bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString);
	}

}
