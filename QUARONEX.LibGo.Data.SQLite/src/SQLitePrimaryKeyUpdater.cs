/*
 * Hooks into a SQLite data adapter so that rows inserted during an update get their real database
 * id written back. After each successful insert it asks the same connection for the last inserted
 * rowid and stores it in the table's single primary-key column, replacing the temporary value.
 * Disposing unhooks the event.
 */
using QUARONEX.LibGo.Data.Feature;
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace QUARONEX.LibGo.Data.SQLite;

/// <summary>
/// A class for updating the primary key columns in a DataTable after updating the database.
/// </summary>
public sealed class SQLitePrimaryKeyUpdater : WrappedDBConnection.IPrimaryKeyUpdater, IDisposable
{
	private DataTable dataTable;

	private SQLiteDataAdapter adapter;

	private DbCommand idCMD;

	public SQLitePrimaryKeyUpdater(SQLiteConnection connection, SQLiteDataAdapter adapter, DataTable dataTable)
	{
		this.dataTable = dataTable;
		this.adapter = adapter;
		idCMD = new SQLiteCommand("select last_insert_rowid();", connection);
		this.adapter.RowUpdated += adapter_RowUpdated;
	}

	private void adapter_RowUpdated(object sender, RowUpdatedEventArgs e)
	{
		if (e.Status == UpdateStatus.Continue && e.StatementType == StatementType.Insert)
		{
			// Runs right after the insert on the same connection, so last_insert_rowid belongs to
			// this row; only the first primary-key column is written.
			e.Row[dataTable.PrimaryKey[0]] = idCMD.ExecuteScalar();
		}
	}

	public void SetTransaction(DbTransaction transaction)
	{
		// Must be called with the adapter's transaction so the id query runs inside the same
		// transaction as the inserts.
		idCMD.Transaction = transaction;
	}

	public void Dispose()
	{
		if (adapter != null)
		{
			adapter.RowUpdated -= adapter_RowUpdated;
		}
		adapter = null;
		dataTable = null;
	}
}
