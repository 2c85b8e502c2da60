/*
 * Writes database-generated identity values back into newly inserted DataTable rows. The
 * constructor hooks the adapter's RowUpdated event. After each successful insert, SELECT
 * @@IDENTITY runs on the same connection and its result is stored in the table's first primary-key
 * column. When updates run inside a transaction, SetTransaction must attach it to the query first.
 * Dispose unhooks the event and releases the command.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.Versioning;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.OleDb
{
	[SupportedOSPlatform("Windows7.0")]
	public sealed class OleDbPrimaryKeyUpdater : WrappedDBConnection.IPrimaryKeyUpdater, IDisposable
	{
		private DataTable dataTable;
		private OleDbDataAdapter adapter;
		private DbCommand idCMD;

		public OleDbPrimaryKeyUpdater(OleDbConnection connection, OleDbDataAdapter adapter, DataTable dataTable)
		{
			this.dataTable = dataTable;
			this.adapter = adapter;
			idCMD = new OleDbCommand("SELECT @@IDENTITY", connection);
			this.adapter.RowUpdated += DBAdapter_RowUpdated;
		}

		private void DBAdapter_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			// Updates, deletes and rows that failed are left untouched.
			if (e.Status == UpdateStatus.Continue && e.StatementType == StatementType.Insert)
			{
				e.Row[dataTable.PrimaryKey[0]] = idCMD.ExecuteScalar();
			}
		}

		public void SetTransaction(DbTransaction transaction)
		{
			idCMD.Transaction = transaction;
		}

		public void Dispose()
		{
			if (adapter != null)
			{
				adapter.RowUpdated -= DBAdapter_RowUpdated;
			}
			adapter = null;
			dataTable = null;
			if (idCMD != null)
			{
				idCMD.Dispose();
				idCMD = null;
			}
		}
	}
}
