/*
 * Provides an abstract base for database connections that serve feature tables, together with a
 * static registry of connection providers. Providers are registered through AddConnectionProvider,
 * kept sorted by Priority, and consulted in that order to complete connection strings, add file
 * extensions and open connections. Instances keep their connection string, build commands and
 * readers on the subclass-supplied Connection, and derive schema and lookup-table relations from
 * the abstract adapter and table-name members. ReOpenIfClosed yields a ConnectionOpened object
 * only when the connection is closed, and GetSchemaTable wraps its work in a using block on that
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature
{
	/// <summary>
	/// A Vector DB Connection is a database with a special, specific requirements, that can return features from tables 
	/// </summary>
	public abstract class WrappedDBConnection : IDisposable
	{
		#region Static methods

		public const string PrefixOleDB = "OleDB:";
	    public const string PrefixMicrosoftSql = "MicrosoftSQL:";
		public const string PrefixPostgreSQL = "PostgreSQL:";
		public const string PrefixSQLite = "SQLite:";
		public const string PrefixOdbc = "ODBC.NET:";

        /// <summary>
        /// Replaced by a new array on each registration rather than changed in place, so loops over
        /// it work on a fixed snapshot; while empty, the static lookups find nothing.
        /// </summary>
        private static IWrappedDBConnectionProvider[] providers = Array.Empty<IWrappedDBConnectionProvider>();

        /// <summary>
        /// Sorts ascending, so the provider with the lowest Priority value is consulted first;
        /// List.Sort is unstable, so equal priorities keep no guaranteed order.
        /// </summary>
        private static int CompareProviderPriority(IWrappedDBConnectionProvider a, IWrappedDBConnectionProvider b)
        {
            return a.Priority.CompareTo(b.Priority);
        }

        public static void AddConnectionProvider(IWrappedDBConnectionProvider provider)
        {
            if (provider == null)
                return;
            
            // Only one provider per concrete type is kept: registering a second instance of the
            // same type replaces the earlier one instead of adding a duplicate.
            Type t = provider.GetType();
            List<IWrappedDBConnectionProvider> lConnectionProviders = new List<IWrappedDBConnectionProvider>(providers);
            bool bModified = false;
            for (int i = 0; i < lConnectionProviders.Count; i++)
            {
                if (lConnectionProviders[i].GetType() == t)
                {
                    lConnectionProviders[i] = provider;
                    bModified = true;
                    break;
                }
            }

            if (!bModified)
            {
                lConnectionProviders.Add(provider);
            }

            // The order is rebuilt after every add or replace, so the sort order always holds for
            // the published array.
            lConnectionProviders.Sort(CompareProviderPriority);
            providers = lConnectionProviders.ToArray();
        }

        public static void AddSupportedFileExtensions(QUARONEX.LibGo.Helpers.KnownFileExtensions extensions)
        {
            foreach (IWrappedDBConnectionProvider provider in providers)
            {
                provider.AddSupportedFileExtensions(extensions);
            }
        }

        public static bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
        {
            // With no providers registered the output equals the input and the method returns
            // false; otherwise the first provider reporting success decides the result.
            fullConnectionString = partialConnectionString;

            foreach (IWrappedDBConnectionProvider provider in providers)
            {
                if (provider.TryGetFullConnectionString(partialConnectionString, out fullConnectionString))
                {
                    return true;
                }
            }

            return false;
        }

        public static WrappedDBConnection OpenConnection(string connectionStr)
        {
            List<Exception> exceptions = null;
            WrappedDBConnection dbConnection = null;

            // A provider that returns null is treated as not handling the string, and the next one
            // is tried; a thrown exception is recorded and the loop continues.
            foreach (IWrappedDBConnectionProvider provider in providers)
            {
                try
                {
                    dbConnection = provider.OpenConnection(connectionStr);
                    if (dbConnection != null)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    if (exceptions == null)
                    {
                        exceptions = new List<Exception>(1);
                    }
                    exceptions.Add(ex);
                }
            }

            if (exceptions != null)
            {
                // When nothing opened, index 0 is skipped because that exception becomes the inner
                // exception of the throw below. Example: three providers, the first two throw and
                // the third succeeds, so both failures are logged; if all three throw, entries 1
                // and 2 are logged and entry 0 is attached.
                for (int i = dbConnection == null ? 1 : 0; i < exceptions.Count; i++)
                {
                    QUARONEX.LibGo.Helpers.GlobalLog.LogWarning(exceptions[i]);
                }
            }

            if (dbConnection != null)
                return dbConnection;

            if (exceptions != null)
            {
                throw new Exception("Could not open DB Connection.", exceptions[0]);
            }
            // Reached when no provider threw yet none returned a connection, which includes an
            // empty registry.
            throw new Exception("No provider was able to open the specified DB Connection.");
        }

		#endregion


		#region Constants
        
		public const string VehaSubTypeDomains = "SubTypeDomains";
		public const string SubTypeDomainSchema = "SubTypeDomainSchema";
		public const string SubTypeFieldName = "SubTypeFieldName";

		#endregion

		public Dictionary<string, string> AdditionalOptions = new Dictionary<string, string>();

		
		public interface IPrimaryKeyUpdater : IDisposable
		{
			void SetTransaction(DbTransaction transaction);
		}

		protected readonly string connectionString;

        protected WrappedDBConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public string ConnectionString => connectionString;

        public abstract DbConnection Connection { get; }

        public virtual DbCommand CreateCommand(string commandText)
        {
            var result = Connection.CreateCommand();
            result.CommandText = commandText;
            return result;
        }

        public virtual DbDataReader GetDataReader(string selectCommand)
        {
            // The command created here is not disposed by this method.
            return CreateCommand(selectCommand).ExecuteReader();
        }

        public virtual int ExecuteNonQuery(string commandText)
        {
            var command = CreateCommand(commandText);
            int result = command.ExecuteNonQuery();
            command.Dispose();
            return result;
        }

		public virtual string GetDatabaseName()
         {
			return Connection.Database;
		}

		/// <summary>
		/// The base version reports that a table has no geometry: it returns false with every
		/// output set to an empty default, and subclasses override it.
		/// </summary>
		public virtual bool GetGeometryInfo(string table, IEnumerable<DataColumn> columns, 
			out SpecialColumns.SpecialColumn geometryColumnType, 
			out string geometryColumn, out ISpatRef spatRef,
			out GeometryType geometryType, out bool zaware)
		{
			geometryColumnType = SpecialColumns.SpecialColumn.Name;
			geometryColumn = null;
			spatRef = null;
			geometryType = GeometryType.None;
			zaware = false;
			return false;
		}
		
		public virtual Helpers.ISubTypeDomainsSchema GetSubTypeDomainsSchema()
		{
            return null;
		}

		/// <summary>
		/// Matches each column to a lookup table named "LUT_" plus the column name, ignoring case
		/// and double quotes in listed names, and skips a match equal to the table itself. Example:
		/// column Status matches a listed "lut_status" and maps to that quoted name; only the first
		/// match per column is kept, and views are not searched.
		/// </summary>
		public virtual Dictionary<DataColumn, string> GetForeignKeyReferenceTableNames(string table, DataColumnCollection columns)
		{
			var result = new Dictionary<DataColumn, string>();
			string[] tables = GetTableNames(false);

			foreach (DataColumn parentColumn in columns)
			{
				string potentialMatch = "LUT_" + parentColumn.ColumnName;
				foreach (string name in tables)
				{
					if (!potentialMatch.Equals(table, StringComparison.InvariantCultureIgnoreCase) &&
						potentialMatch.Equals(name.Replace("\"", ""), StringComparison.InvariantCultureIgnoreCase))
					{
						result.Add(parentColumn, name);
						break;
					}
				}
			}

			return result;
		}

        public DataTable GetSchemaTable(string selectQuery)
        {
            // The connection is reopened only if closed; the adapter is built without a loader,
            // and AddWithKey makes FillSchema bring key information without reading any rows.
            using (ReOpenIfClosed()) {
                var adapter = GetDataAdapter(selectQuery, null, out string _);
                var result = new DataTable();
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                adapter.FillSchema(result, SchemaType.Source);
                adapter.Dispose();
                return result;
            }
        }

		public virtual string GetTableQuery(string tableName)
        {
            // The table name is concatenated unchanged, so any quoting must already be part of it.
            return "SELECT * FROM " + tableName;
        }

        [SuppressMessage("ReSharper", "UnusedParameter.Global")]
        public virtual void InitializeDefaults(DataTable table, string tableName)
        {
            //sub classes may need to do stuff like DateTimeKind.Local to unspecified
        }

        public abstract DbDataAdapter GetDataAdapter(string selectCommand, FeatureTableLoader loader, out string readOnlyAdapterReason);

        public abstract string[] GetTableNames(bool includeViews);

        public abstract IPrimaryKeyUpdater TryCreatePrimaryKeyUpdater(DbDataAdapter adapter, DataTable dataTable);

		public ConnectionOpened ReOpenIfClosed()
        {
            // Returns null for any state other than Closed, which a using statement accepts
            // without effect.
            return Connection.State == ConnectionState.Closed ? new ConnectionOpened(this) : null;
        }

        [Obsolete("Use ReOpenIfClosed instead.")]
        public void OpenConnection()
        {
            if (Connection.State == ConnectionState.Closed)
                Connection.Open();
        }

		public void CloseConnection()
		{
			// Closing is skipped when already closed, so repeated calls do nothing.
			if (Connection.State != ConnectionState.Closed)
				Connection.Close();
		}

        protected abstract void Dispose(bool disposing);

		public void Dispose()
		{
			// Subclasses do their cleanup in Dispose(bool); finalization is then suppressed for
			// this instance.
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		public virtual string GetConnectionInfo()
		{
			return null;
		}
	}
}
