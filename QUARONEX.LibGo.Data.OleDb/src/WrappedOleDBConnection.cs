/*
 * Wraps an open System.Data.OleDb connection for the feature data layer. The constructor strips
 * the "OleDB:" marker and opens the connection. If that fails, it retries once with the other of
 * the ACE and Jet providers. Data adapters get insert, update and delete commands from a command
 * builder; any command that cannot be built is dropped and described in a read-only reason. Schema
 * lookups list tables and views, and a single auto-increment primary key is paired with an
 * OleDbPrimaryKeyUpdater so inserted rows receive their database identities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.Versioning;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.OleDb
{
	[SupportedOSPlatform("Windows7.0")]
	public class WrappedOleDBConnection : WrappedDBConnection
	{
		private readonly OleDbConnection connection;

		public WrappedOleDBConnection(string connectionString) : base(connectionString)
		{
			string realConnectionStr;
			// The marker is matched case-insensitively, and only the text after it is handed to
			// OleDbConnection.
			if (connectionString.StartsWith("OleDB:", StringComparison.InvariantCultureIgnoreCase))
			{
				realConnectionStr = connectionString.Remove(0, "OleDB:".Length);
			}
			else
			{
				realConnectionStr = connectionString;
			}
			try
			{
				connection = new OleDbConnection(realConnectionStr);
				connection.Open();
			}
			catch (Exception ex)
			{
				// When the open fails, an ACE string is retried with Jet and a Jet string with
				// ACE; if the retry also fails the original exception is thrown, and a string
				// naming neither provider is rethrown at once.
				if (realConnectionStr.Contains("Microsoft.ACE.OLEDB.12.0"))
				{
					// Attempt to replace the connection string with the "Microsoft.Jet.OLEDB.4.0" provider.
					try
					{
						realConnectionStr = realConnectionStr.Replace("Microsoft.ACE.OLEDB.12.0", "Microsoft.Jet.OLEDB.4.0");
						connection = new OleDbConnection(realConnectionStr);
						connection.Open();
					}
					catch
					{
						// The replacement seems to not work, throw the initial exception:
						throw ex;
					}
				}
				else if (realConnectionStr.Contains("Microsoft.Jet.OLEDB.4.0"))
				{
					// Attempt to replace the connection string with the "Microsoft.ACE.OLEDB.12.0" provider.
					try
					{
						realConnectionStr = realConnectionStr.Replace("Microsoft.Jet.OLEDB.4.0",
								"Microsoft.ACE.OLEDB.12.0");
						connection = new OleDbConnection(realConnectionStr);
						connection.Open();
					}
					catch
					{
						// The replacement seems to not work, throw the initial exception:
						throw ex;
					}
				}
				else
				{
					throw;
				}
			}
		}

		public override DbConnection Connection
		{
			get { return connection; }
		}

		public override string GetConnectionInfo()
		{
			// The marker is added back so the returned text is again in the form OpenConnection
			// accepts.
			return "OleDB:" + connection.ConnectionString;
		}

		public override DbDataAdapter GetDataAdapter(string selectStr, FeatureTableLoader loader,
				out string readOnlyAdapterReason)
		{
			OleDbDataAdapter adapter = new OleDbDataAdapter(selectStr, connection);
			OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(adapter);
			// Each command is built on its own, and a failure leaves that command null and appends
			// its message, joined by "; ". A null reason therefore means all three were built; if
			// only update and delete fail, the reason reads "Could not determine UpdateCommand
			// (...); Could not determine DeleteCommand (...)".
			readOnlyAdapterReason = null;
			try
			{
				adapter.InsertCommand = CheckCommand(cmdBuilder.GetInsertCommand(), loader);
			}
			catch (Exception ex)
			{
				readOnlyAdapterReason += "Could not determine InsertCommand (" + ex.Message + ")";
				adapter.InsertCommand = null;
			}
			try
			{
				adapter.UpdateCommand = CheckCommand(cmdBuilder.GetUpdateCommand(), loader);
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
				adapter.DeleteCommand = CheckCommand(cmdBuilder.GetDeleteCommand(), loader);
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

		private static OleDbCommand CheckCommand(OleDbCommand command, FeatureTableLoader loader)
		{
			// A null from the builder becomes an exception, so the caller's catch records it like
			// any other failure.
			if (command == null)
			{
				throw new ArgumentException("NULL");
			}
			return command;
		}

		#region Schema
		public override string[] GetTableNames(bool includeViews)
		{
			using (ReOpenIfClosed())
			{
				// The restriction keeps only rows of type TABLE; in these rows column 1 holds the
				// schema name and column 2 the table name.
				DataTable schema = connection.GetSchema("Tables", new string[] { null, null, null, "TABLE" });
				// Excel sources are recognized by their Extended Properties text, and their sheet
				// names are bracketed for use in SQL.
				bool isExcel = connectionString.Contains("Excel 12.0") || connectionString.Contains("Excel 8.0");
				List<string> names = new List<string>(schema.Rows.Count);
				for (int index = 0; index < schema.Rows.Count; index++)
				{
					if (isExcel)
					{
						names.Add("[" + schema.Rows[index][2] + "]");
					}
					else
					{
						string schemaStr = schema.Rows[index][1].ToString();
						string table = schema.Rows[index][2].ToString();
						// Names are schema-qualified only when a schema is reported, for example
						// "dbo.Roads" instead of "Roads".
						if (schemaStr.Length > 0)
						{
							names.Add(schemaStr + "." + table);
						}
						else
						{
							names.Add(table);
						}
					}
				}
				schema.Dispose();
				// Views are skipped for Excel; if listing them fails, a warning is logged and the
				// tables found so far are still returned.
				if (includeViews && (!isExcel))
				{
					try
					{
						schema = connection.GetSchema("Views");
						for (int index = 0; index < schema.Rows.Count; index++)
						{
							names.Add(schema.Rows[index][2].ToString());
						}
						schema.Dispose();
					}
					catch (Exception ex)
					{
						GlobalLog.LogWarning(ex, "Could not get Views.");
					}
				}
				return names.ToArray();
			}
		}
		#endregion

		#region Auto Update
		public override IPrimaryKeyUpdater TryCreatePrimaryKeyUpdater(DbDataAdapter adapter, DataTable dataTable)
		{
			// If the primary key is an auto-increment field, link them to avoid duplicates in later update operations
			if (dataTable.PrimaryKey != null && dataTable.PrimaryKey.Length == 1 && dataTable.PrimaryKey[0].AutoIncrement)
			{
				// A seed and step of -1 give locally added rows temporary keys -1, -2, -3 and so
				// on until the updater stores the database value; ReadOnly is cleared so that
				// value can be written.
				dataTable.PrimaryKey[0].AutoIncrementStep = -1L;
				dataTable.PrimaryKey[0].AutoIncrementSeed = -1L;
				dataTable.PrimaryKey[0].ReadOnly = false;
				return new OleDbPrimaryKeyUpdater(connection, (OleDbDataAdapter)adapter, dataTable);
			}
			return null;
		}
		#endregion

		#region Clean-up
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CloseConnection();
				// The connection is closed and disposed only when disposing is true.
				connection.Dispose();
			}
		}
		#endregion
	}
}
