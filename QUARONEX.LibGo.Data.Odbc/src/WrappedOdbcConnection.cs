using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Odbc
{
    /// <summary>
    /// Implements WrappedOdbcConnectionProvider loader.
    /// </summary>
    /// <seealso cref="QUARONEX.LibGo.Data.Feature.WrappedDBConnectionProvider" />
    public class WrappedOdbcConnectionProvider : WrappedDBConnectionProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WrappedOdbcConnectionProvider"/> class.
        /// </summary>
        public WrappedOdbcConnectionProvider(int priority = 802) : base(priority)
        {
        }

        /// <summary>
        /// Opens the connection to a DB system.
        /// </summary>
        /// <param name="connectionStr">The connection string to the dataset (table, ...).</param>
        /// <returns>Returns an open DB connection.</returns>
        public override WrappedDBConnection OpenConnection(string connectionStr)
        {
            // The "ODBC.NET:" marker is what selects this provider. Any other string returns null
            // so that other registered providers can try it. The check is case-insensitive, so
            // "odbc.net:" also matches. A null string throws here.
            if (connectionStr.StartsWith(@"ODBC.NET:", StringComparison.InvariantCultureIgnoreCase))
            {
                return new WrappedOdbcConnection(connectionStr);
            }
            return null;
        }

        /// <summary>
        /// Creates the loader.
        /// </summary>
        /// <param name="connection">The connection string (syntax: provider-specific).</param>
        /// <param name="name">Name of dataset (table, ...).</param>
        /// <param name="query">The query/Sql/subselect/...</param>
        /// <param name="specialColumnNames">The names of special columns, or null if not applicable.</param>
        /// <param name="filterWhereClause">The filter where clause (WHERE xyc='test', ...).</param>
        /// <param name="filterGeometry">The filter shape geometry.</param>
        /// <param name="workingUnitFilter">Optional WorkingUnit filter definition.</param>
        /// <param name="shapeTypeSetting">Setting which overrides the detected geometry type.</param>
        /// <param name="zAwareSetting">Setting which overrides the detection of whether is has z-values.</param>
        /// <param name="srcSpatRefSetting">Setting which can override/set the source spatial reference.</param>
        /// <param name="overrideColumnProperties">Set override flags for AllowNull, ReadOnly and AutoIncrement of one column or empty or null if not used.</param>
        /// <returns>Returns a FeatureTableLoader object.</returns>
        public override FeatureTableLoader CreateLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames, 
            string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting,
            Setting<bool> zAwareSetting, Setting<LibGo.CoordinateSystems.ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
        {
            // Uses the same marker test as OpenConnection, so a string this provider accepts for
            // loading is also one it can open.
            if (connection.StartsWith(@"ODBC.NET:", StringComparison.InvariantCultureIgnoreCase))
            {
                return new OdbcFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
            }
            return null;
        }

        /// <inheritdoc />
        public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
        {
            
        }

        /// <inheritdoc />
        public override bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
        {
            // There is nothing to complete for ODBC. The output is always the input unchanged, and
            // the return value only reports whether the marker was present.
            if (partialConnectionString.StartsWith(@"ODBC.NET:", StringComparison.InvariantCultureIgnoreCase))
            {
                fullConnectionString = partialConnectionString;
                return true;
            }
            fullConnectionString = partialConnectionString;
            return false;
        }
    }

    /// <summary>
    /// Wrappes a ODBC connection which provides methods missing from a plain DbConnection.
    /// </summary>
    /// <seealso cref="QUARONEX.LibGo.Data.Feature.WrappedDBConnection" />
    public class WrappedOdbcConnection : WrappedDBConnection
    {
        private readonly OdbcConnection connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="WrappedOdbcConnection"/> class providing
        ///  methods missing from a plain OdbcConnection.
        /// </summary>
        /// <param name="connectionString">The connection string from a configuration file.</param>
        public WrappedOdbcConnection(string connectionString) : base(connectionString)
        {
            string validConnectionStr;
            if (connectionString.StartsWith(@"ODBC.NET:", StringComparison.InvariantCultureIgnoreCase))
            {
                // The marker is removed before the string reaches OdbcConnection, because the
                // driver manager would reject it as an unknown keyword. For example,
                // "ODBC.NET:DSN=x" becomes "DSN=x".
                validConnectionStr = connectionString.Remove(0, @"ODBC.NET:".Length);
            }
            else
            {
                validConnectionStr = connectionString;
            }
            connection = new OdbcConnection(validConnectionStr);
            // The connection is opened in the constructor, so a bad DSN or driver error surfaces
            // as an exception from new.
            connection.Open();
        }

        /// <summary>
        /// Gets the connection object.
        /// </summary>
        /// <value>
        /// The connection.
        /// </value>
        public override System.Data.Common.DbConnection Connection => connection;

	    /// <summary>
        /// Gets the string for the connection to the database.
        /// </summary>
        /// <returns>Returns a string with connection details.</returns>
        public override string GetConnectionInfo()
        {
            // The marker is added back so that the returned string is recognised again by the
            // provider checks above.
            return @"ODBC.NET:" + connection.ConnectionString;
        }

        /// <summary>
        /// Gets the adapter for the given sql select statement.
        /// </summary>
        /// <param name="selectStr">The sql select string.</param>
        /// <param name="loader">The feature loader which is used to generate the adapter.</param>
        /// <param name="readOnlyAdapterReason">Returns a string why we are not in edit mode or returns null.</param>
        /// <returns>Returns an OdbcDataAdapter.</returns>
        public override System.Data.Common.DbDataAdapter GetDataAdapter(string selectStr, FeatureTableLoader loader, out string readOnlyAdapterReason)
        {
            OdbcDataAdapter dataAdapter = new OdbcDataAdapter(selectStr, connection);
            // The command builder derives insert, update and delete from the select. This needs a
            // single-table select with a key. Otherwise each Get call throws, and that is caught
            // below.
            OdbcCommandBuilder cb = new OdbcCommandBuilder(dataAdapter);

            readOnlyAdapterReason = null;

            try
            {
                dataAdapter.InsertCommand = CheckCommand(cb.GetInsertCommand(), loader);
            }
            catch (Exception ex)
            {
                // Each command that fails leaves the adapter partly read-only instead of failing
                // the whole call. The reasons are collected, joined with "; ", and
                // readOnlyAdapterReason stays null only if all three succeed.
                readOnlyAdapterReason += @"Could not determine InsertCommand (" + ex.Message + @")";
                dataAdapter.InsertCommand = null;
            }
            try
            {
                dataAdapter.UpdateCommand = CheckCommand(cb.GetUpdateCommand(), loader);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(readOnlyAdapterReason))
                {
                    readOnlyAdapterReason += "; ";
                }
                readOnlyAdapterReason += @"Could not determine UpdateCommand (" + ex.Message + @")";
                dataAdapter.UpdateCommand = null;
            }
            try
            {
                dataAdapter.DeleteCommand = CheckCommand(cb.GetDeleteCommand(), loader);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(readOnlyAdapterReason))
                {
                    readOnlyAdapterReason += "; ";
                }
                readOnlyAdapterReason += @"Could not determine DeleteCommand (" + ex.Message + @")";
                dataAdapter.DeleteCommand = null;
            }

            return dataAdapter;
        }

        private static OdbcCommand CheckCommand(OdbcCommand command, FeatureTableLoader loader)
        {
            if (command == null)
            {
                // Turns a null command into an exception, so the catch blocks above treat it like
                // any other failure.
                throw new ArgumentException(@"NULL");
            }
            return command;
        }

        /// <summary>
        /// Gets a list of all potential feature table names.
        /// </summary>
        /// <param name="includeViews">Also include views as FeatureTables?</param>
        /// <returns>Returnts a string array with potential table names.</returns>
        public override string[] GetTableNames(bool includeViews)
        {
            using (ReOpenIfClosed())
            {
                // The row values are read by index: column 1 as the catalog and column 2 as the
                // table name.
                DataTable dTable = Connection.GetSchema(@"Tables");
                List<string> tables = new List<string>(dTable.Rows.Count);
                for (int iRows = 0; iRows < dTable.Rows.Count; iRows++)
                {
                    string catalog = dTable.Rows[iRows][1].ToString();
                    string tableName = dTable.Rows[iRows][2].ToString();
                    if (catalog.Length > 0)
                    {
                        // If there is a catalog, the name is qualified as "catalog.table". For
                        // example, catalog "db" and table "roads" give "db.roads".
                        tables.Add(catalog + "." + tableName);
                    }
                    else
                    {
                        tables.Add(tableName);
                    }
                }
                dTable.Dispose();

                if (includeViews)
                {
                    // Failing to read views is only logged, so that the table list is still
                    // returned when the driver does not support the "Views" collection.
                    try
                    {
                        //also include the views...
                        dTable = Connection.GetSchema(@"Views");
                        for (int i = 0; i < dTable.Rows.Count; i++)
                        {
                            string catalog = dTable.Rows[i][1].ToString();
                            string tableName = dTable.Rows[i][2].ToString();
                            if (catalog.Length > 0)
                            {
                                tables.Add(catalog + "." + tableName);
                            }
                            else
                            {
                                tables.Add(tableName);
                            }
                        }
                        dTable.Dispose();
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogWarning(ex, @"Could not get Views.");
                    }
                }
                return tables.ToArray();
            }
        }

        /// <summary>
        /// Tries to create an update mechanism for the primary key of te given data adapter/table:
        /// e.g. needed for postgresql
        /// </summary>
        /// <param name="adapter">The adapter.</param>
        /// <param name="dataTable">The data table.</param>
        /// <returns>The result or NULL if not applicable.</returns>
        public override IPrimaryKeyUpdater TryCreatePrimaryKeyUpdater(DbDataAdapter adapter, DataTable dataTable)
        {
            //an update of AutoIncrement fields isn't possible due the internal use manouver with negative values; we have to attach ourself to the RowUpdated event of the adapter...!
            if (dataTable.PrimaryKey != null && dataTable.PrimaryKey.Length == 1 && dataTable.PrimaryKey[0].AutoIncrement)
            {
                //modify our temporary locked keys according to the current positions to avoid violation issues:
                dataTable.PrimaryKey[0].AutoIncrementStep = -1;
                // A seed and step of -1 give new rows in memory keys of -1, -2 and so on. These
                // cannot collide with the positive keys the database issues.
                dataTable.PrimaryKey[0].AutoIncrementSeed = -1;
                // The key column is made writable so that the RowUpdated handler can store the key
                // the database generated.
                dataTable.PrimaryKey[0].ReadOnly = false;
                return new OdbcPrimaryKeyUpdater(connection, (OdbcDataAdapter) adapter, dataTable);
            }
            return null;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseConnection();
                // The connection is closed first and then disposed. Nothing is released when
                // disposing is false.
                connection.Dispose();
            }
        }
    }

    /// <summary>
    /// OdbcPrimaryKeyUpdater
    /// </summary>
    public sealed class OdbcPrimaryKeyUpdater : WrappedDBConnection.IPrimaryKeyUpdater, IDisposable
    {
        private DataTable dataTable;
        private OdbcDataAdapter adapter;
        private DbCommand idCMD;

        /// <summary>
        /// Initializes a new instance of the <see cref="OdbcPrimaryKeyUpdater" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="adapter">The adapter.</param>
        /// <param name="dataTable">The data table.</param>
        public OdbcPrimaryKeyUpdater(OdbcConnection connection, OdbcDataAdapter adapter, DataTable dataTable)
        {
            this.dataTable = dataTable;
            this.adapter = adapter;
            // "@@IDENTITY" returns the last identity value generated on this connection. It is
            // read straight after each insert on the same connection, so it belongs to that
            // insert.
            idCMD = new OdbcCommand(@"SELECT @@IDENTITY", connection);
            this.adapter.RowUpdated += DBAdapter_RowUpdated;
        }

        private void DBAdapter_RowUpdated(object sender, OdbcRowUpdatedEventArgs e)
        {
            if (e.Status == UpdateStatus.Continue && e.StatementType == StatementType.Insert)
            {
                // Replaces the temporary negative key with the real one, while Continue lets the
                // adapter go on with the row.
                e.Row[dataTable.PrimaryKey[0]] = idCMD.ExecuteScalar();
            }
        }

        /// <inheritdoc />
        public void SetTransaction(DbTransaction transaction)
        {
            // The identity query must run inside the same transaction as the adapter's insert.
            // Otherwise some drivers block it or cannot see the new row.
            idCMD.Transaction = transaction;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (adapter != null)
            {
                // Unhooks the handler so that the adapter no longer calls into this object after
                // it has been disposed. Calling Dispose a second time does nothing.
                adapter.RowUpdated -= DBAdapter_RowUpdated;
            }
            adapter = null;
            dataTable = null;
        }
    }
}
