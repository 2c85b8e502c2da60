/*
 * Implements the primary key updater contract with no behaviour: both setting a transaction and
 * disposing do nothing.
 */
using System.Data.Common;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.PgSQL;

public sealed class DummyPrimaryKeyUpdater : WrappedDBConnection.IPrimaryKeyUpdater, IDisposable
{
    public void SetTransaction(DbTransaction transaction)
    {
    }

    public void Dispose()
    {
    }
}
