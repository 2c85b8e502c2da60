/*
 * Writes server-assigned identity values back into newly inserted DataTable rows. It hooks the
 * adapter's RowUpdated event, and after each successful insert it runs SELECT @@IDENTITY on the
 * same connection and stores the result in the table's first primary key column. SetTransaction
 * must be called whenever the adapter's updates run inside a transaction, and Dispose unhooks the
 * event so the adapter stops calling into the disposed command.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.Common;

using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.SqlClient
{
    public sealed class MicrosoftSqlPrimaryKeyUpdater : WrappedDBConnection.IPrimaryKeyUpdater, IDisposable
    {
        private DataTable dataTable;
        private SqlDataAdapter adapter;
        private DbCommand idCMD;

        public MicrosoftSqlPrimaryKeyUpdater(SqlConnection connection, SqlDataAdapter adapter, DataTable dataTable)
        {
            this.dataTable = dataTable;
            this.adapter = adapter;
            idCMD = new SqlCommand("SELECT @@IDENTITY", connection);
            this.adapter.RowUpdated += DBAdapter_RowUpdated;
        }

        private void DBAdapter_RowUpdated(object sender, SqlRowUpdatedEventArgs e)
        {
            // Rows that failed or were skipped, and all updates and deletes, are left untouched.
            if (e.Status == UpdateStatus.Continue && e.StatementType == StatementType.Insert)
            {
                // @@IDENTITY is the last identity produced on this session in any scope. Writing
                // it here replaces the negative placeholder key the row was given locally.
                e.Row[dataTable.PrimaryKey[0]] = idCMD.ExecuteScalar();
            }
        }

        public void SetTransaction(DbTransaction transaction)
        {
            // SqlClient rejects a command on a connection with an open local transaction unless
            // the command is enlisted in it.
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
