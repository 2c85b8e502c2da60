/*
 * Wraps a SqlConnection that is opened as soon as the wrapper is built. The connection string may
 * carry a "MicrosoftSQL:" prefix, which is stripped before use, and a Type System Version is
 * appended if none is given. GetDataAdapter builds insert, update and delete commands with a
 * SqlCommandBuilder, and TryCreatePrimaryKeyUpdater attaches a MicrosoftSqlPrimaryKeyUpdater to
 * the same adapter so that identity keys come back after inserts. GetTableNames lists tables from
 * the schema collection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;

using Microsoft.Data.SqlClient;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.SqlClient
{
    public class WrappedMicrosoftSqlConnection : WrappedDBConnection
    {
        private readonly SqlConnection connection;

        public WrappedMicrosoftSqlConnection(string connectionString) : base(connectionString)
        {
            string cStr;
            // For example "MicrosoftSQL:Server=s;Database=d" becomes "Server=s;Database=d"; a
            // string without the prefix is used unchanged.
            if (connectionString.StartsWith("MicrosoftSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                cStr = connectionString.Remove(0, "MicrosoftSQL:".Length);
            }
            else
            {
                cStr = connectionString;
            }
            // The setting is added only when the caller has not given one, so
            // "Server=s;Database=d" ends as "Server=s;Database=d;Type System Version=SQL Server
            // 2012;".
            if (cStr.IndexOf("Type System Version", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                cStr += ";Type System Version=SQL Server 2012;";
            }
            connection = new SqlConnection(cStr);
            connection.Open();
        }

        public override DbConnection Connection => connection;

        /// <summary>
        /// A string describing the connection which can be used on an import in the import wizard
        /// </summary>
        public override string GetConnectionInfo()
        {
            // The prefix is put back so the result can be passed to the provider again. Because
            // the connection is already open, SqlConnection leaves the password out of
            // ConnectionString unless Persist Security Info is set.
            return "MicrosoftSQL:" + connection.ConnectionString;
        }

        public override DbDataAdapter GetDataAdapter(string selectStr, FeatureTableLoader loader, out string readOnlyAdapterReason)
        {
            SqlDataAdapter adapter = new SqlDataAdapter(selectStr, connection);
            SqlCommandBuilder commandBuilder = new SqlCommandBuilder(adapter);
            
            readOnlyAdapterReason = null;
            // Each command is tried on its own, so one failure only sets that command to null and
            // the adapter still supports the others. The reason collects every failure separated
            // by "; ", for example "Could not determine UpdateCommand (...); Could not determine
            // DeleteCommand (...)". It stays null only when all three commands were built.
            try
            {
                adapter.InsertCommand = CheckCommand(commandBuilder.GetInsertCommand(), loader);
            }
            catch (Exception ex)
            {
                readOnlyAdapterReason += "Could not determine InsertCommand (" + ex.Message + ")";
                adapter.InsertCommand = null;
            }
            try
            {
                adapter.UpdateCommand = CheckCommand(commandBuilder.GetUpdateCommand(), loader);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(readOnlyAdapterReason))
                {
                    readOnlyAdapterReason += "; ";
                }
                readOnlyAdapterReason += "Could not determine UpdateCommand (" + ex.Message + ")";
                adapter.UpdateCommand = null;
            }
            try
            {
                adapter.DeleteCommand = CheckCommand(commandBuilder.GetDeleteCommand(), loader);
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(readOnlyAdapterReason))
                {
                    readOnlyAdapterReason += "; ";
                }
                readOnlyAdapterReason += "Could not determine DeleteCommand (" + ex.Message + ")";
                adapter.DeleteCommand = null;
            }

            return adapter;
        }

        /// <summary>
        /// Turns a null command into an exception so that it is recorded in the read-only reason
        /// like any other builder failure.
        /// </summary>
        private static SqlCommand CheckCommand(SqlCommand command, FeatureTableLoader loader)
        {
            if (command == null)
            {
                throw new ArgumentException("NULL");
            }
            return command;
        }

        public override IPrimaryKeyUpdater TryCreatePrimaryKeyUpdater(DbDataAdapter adapter, DataTable dataTable)
        {
            // Only a single-column auto-increment key qualifies; composite or plain keys get no
            // updater and a null result.
            if (dataTable.PrimaryKey != null && dataTable.PrimaryKey.Length == 1 && dataTable.PrimaryKey[0].AutoIncrement)
            {
                // Local placeholder keys then count down as -1, -2, -3, so new rows stay distinct
                // until RowUpdated replaces each one with the server's identity. ReadOnly is
                // cleared so that the updater can write that value.
                dataTable.PrimaryKey[0].AutoIncrementStep = -1L;
                dataTable.PrimaryKey[0].AutoIncrementSeed = -1L;
                dataTable.PrimaryKey[0].ReadOnly = false;
                return new MicrosoftSqlPrimaryKeyUpdater(connection, (SqlDataAdapter)adapter, dataTable);
            }
            return null;
        }

        public override string[] GetTableNames(bool includeViews)
        {
            using (ReOpenIfClosed())
            {
                // The Tables schema restrictions are catalog, schema, table name and table type;
                // only the type slot is set, and only when views are to be left out.
                string[] restrictions = new string[4];
                if (!includeViews)
                {
                    restrictions[3] = "BASE TABLE";
                }
                var table = connection.GetSchema("Tables", restrictions);
                List<string> tableNames = new List<string>(table.Rows.Count);
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // Columns 1 and 2 of the Tables collection hold the schema and table name,
                    // giving names such as "dbo.Roads", or just "Roads" when the schema is empty.
                    var schemaName = table.Rows[i][1].ToString();
                    var tableName = table.Rows[i][2].ToString();
                    if (schemaName.Length > 0)
                    {
                        tableNames.Add(schemaName + "." + tableName);
                    }
                    else
                    {
                        tableNames.Add(tableName);
                    }
                }
                table.Dispose();
                return tableNames.ToArray();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The connection is closed and released only on an explicit Dispose, not when called
            // from a finalizer.
            if (disposing)
            {
                CloseConnection();
                connection.Dispose();
            }
        }

     }
}
