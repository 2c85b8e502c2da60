/*
 * Wraps a SQLite connection for the feature data layer, which works with the connection, table
 * names, data adapters and key updaters it supplies. The constructor strips an optional "SQLite:"
 * prefix and opens the connection right away. Data adapters get generated insert, update and
 * delete commands. Any command that cannot be built is left null, and the reason is returned so
 * the caller can treat the adapter as read-only. For tables with a single auto-increment key, a
 * primary-key updater writes the database-assigned ids back after inserts.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace QUARONEX.LibGo.Data.SQLite;

public class WrappedSQLiteConnection : WrappedDBConnection
{
	private readonly SQLiteConnection connection;

	public override DbConnection Connection => connection;

	public WrappedSQLiteConnection(string connectionString)
		: base(connectionString)
	{
		// Prefix match ignores case, e.g. "sqlite:Data Source=a.db" becomes "Data Source=a.db"; a
		// string without the prefix is used unchanged.
		string connectionString2 = ((connectionString.StartsWith("SQLite:", StringComparison.InvariantCultureIgnoreCase) == true) ? connectionString.Remove(0, "SQLite:".Length) : connectionString);
		connection = new SQLiteConnection(connectionString2, parseViaFramework: true);
		connection.Open();
	}

	public override DbDataAdapter GetDataAdapter(string selectCommand, FeatureTableLoader loader, out string readOnlyAdapterReason)
	{
		SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(selectCommand, connection);
		SQLiteCommandBuilder cmdBuilder = new SQLiteCommandBuilder(dataAdapter);
		readOnlyAdapterReason = null;
		// Each command is built separately so one failure does not stop the others; failures are
		// joined with "; " into readOnlyAdapterReason, which stays null when all three succeed.
		try
		{
			dataAdapter.InsertCommand = CheckCommand(cmdBuilder.GetInsertCommand(), loader);
		}
		catch (Exception ex)
		{
			readOnlyAdapterReason += "Could not determine InsertCommand (" + ex.Message + ")";
			dataAdapter.InsertCommand = null;
		}
		try
		{
			dataAdapter.UpdateCommand = CheckCommand(cmdBuilder.GetUpdateCommand(), loader);
		}
		catch (Exception ex)
		{
			if (!string.IsNullOrEmpty(readOnlyAdapterReason))
			{
				readOnlyAdapterReason += "; ";
			}
			readOnlyAdapterReason = readOnlyAdapterReason + "Could not determine UpdateCommand (" + ex.Message + ")";
			dataAdapter.UpdateCommand = null;
		}
		try
		{
			dataAdapter.DeleteCommand = CheckCommand(cmdBuilder.GetDeleteCommand(), loader);
		}
		catch (Exception ex)
		{
			if (!string.IsNullOrEmpty(readOnlyAdapterReason))
			{
				readOnlyAdapterReason += "; ";
			}
			readOnlyAdapterReason = readOnlyAdapterReason + "Could not determine DeleteCommand (" + ex.Message + ")";
			dataAdapter.DeleteCommand = null;
		}
		return dataAdapter;
	}

	/// <summary>
	/// Turns a null command into an exception so it takes the same catch path as a failure inside
	/// the command builder.
	/// </summary>
	private static SQLiteCommand CheckCommand(SQLiteCommand command, FeatureTableLoader loader)
	{
		if (null == command)
		{
			throw new ArgumentException("NULL");
		}
		return command;
	}

	public override string[] GetTableNames(bool includeViews)
	{
		using (ReOpenIfClosed())
		{
			// The name is read from the third column of each schema row.
			DataTable schema = Connection.GetSchema("Tables");
			List<string> tableNames = new List<string>(schema.Rows.Count);
			for (int i = 0; i < schema.Rows.Count; i++)
			{
				tableNames.Add(schema.Rows[i][2].ToString());
			}
			schema.Dispose();
			if (includeViews)
			{
				// A failure to list views is logged and the table names are still returned.
				try
				{
					schema = Connection.GetSchema("Views");
					for (int j = 0; j < schema.Rows.Count; j++)
					{
						tableNames.Add(schema.Rows[j][2].ToString());
					}
					schema.Dispose();
				}
				catch (Exception ex)
				{
					GlobalLog.LogWarning(ex, "Could not get Views.");
				}
			}
			return tableNames.ToArray();
		}
	}

	public override IPrimaryKeyUpdater TryCreatePrimaryKeyUpdater(DbDataAdapter adapter, DataTable dataTable)
	{
		// Only a single-column auto-increment key can be filled from last_insert_rowid; other
		// tables get null and no updater.
		if (dataTable.PrimaryKey != null && dataTable.PrimaryKey.Length == 1 && dataTable.PrimaryKey[0].AutoIncrement)
		{
			// New rows then get local ids -1, -2, -3 and so on, which cannot clash with the
			// positive ids SQLite assigns, and the column is made writable so the updater can
			// replace them with the real id.
			dataTable.PrimaryKey[0].AutoIncrementStep = -1L;
			dataTable.PrimaryKey[0].AutoIncrementSeed = -1L;
			dataTable.PrimaryKey[0].ReadOnly = false;
			return new SQLitePrimaryKeyUpdater(connection, (SQLiteDataAdapter)adapter, dataTable);
		}
		return null;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			CloseConnection();
			connection.Dispose();
		}
	}
}
