/*
 * Writes database-generated serial key values into rows after a data adapter inserts them. The
 * constructor prepares a query for the current value of the sequence behind the table's first
 * primary key column and subscribes to the adapter's RowUpdated event. After each successful
 * insert, the handler runs that query and stores the result in the row. SetTransaction must pass
 * the adapter's transaction so the query runs inside it, and Dispose unsubscribes from the
 * adapter.
 */
using System.Data;
using System.Data.Common;
using QUARONEX.LibGo.Data.Feature;
using Npgsql;

namespace QUARONEX.LibGo.Data.PgSQL;

public sealed class PgSQLPrimaryKeyUpdater : WrappedDBConnection.IPrimaryKeyUpdater, IDisposable
{
    private DataTable dataTable;

    private NpgsqlDataAdapter adapter;

    private DbCommand idCMD;

    public PgSQLPrimaryKeyUpdater(NpgsqlConnection connection, NpgsqlDataAdapter adapter,
        DataTable dataTable)
    {
        this.dataTable = dataTable;
        this.adapter = adapter;
        NpgsqlCommand npgsqlCommand = new NpgsqlCommand("SELECT currval(pg_get_serial_sequence(@table, @column));", connection);
        npgsqlCommand.Parameters.AddWithValue("table", dataTable.TableName);
        npgsqlCommand.Parameters.AddWithValue("column", dataTable.PrimaryKey[0].ColumnName);
        idCMD = npgsqlCommand;
        this.adapter.RowUpdated += adapter_RowUpdated;
    }

    private void adapter_RowUpdated(object sender, NpgsqlRowUpdatedEventArgs e)
    {
        if (e.Status == UpdateStatus.Continue && e.StatementType == System.Data.StatementType.Insert)
        {
            // currval is session-local, so it returns the value just drawn by the insert only when
            // this query runs on the same connection as the adapter.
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
            adapter.RowUpdated -= adapter_RowUpdated;
        }

        adapter = null;
        dataTable = null;
    }
}
