using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Odbc;
using QUARONEX.LibGo.Data.SQLite;

namespace QUARONEX.LibGo.Data.Providers.Tests;

// Runs through unixODBC and Debian's SQLite3 driver (libsqliteodbc, which .ci/run installs), and is
// skipped when the driver is not registered.
public sealed class SqliteOdbcFactAttribute : FactAttribute
{
    public SqliteOdbcFactAttribute()
    {
        if (!File.Exists("/etc/odbcinst.ini") || !File.ReadAllText("/etc/odbcinst.ini").Contains("[SQLite3]"))
            Skip = "Debian's SQLite3 ODBC driver (libsqliteodbc) is not installed";
    }
}

public class OdbcTests
{
    // The tables of a SQLite file are listed once each through the ODBC connection.
    [SqliteOdbcFact]
    public void OdbcTableNames_ListEachTableOnce()
    {
        WrappedDBConnection.AddConnectionProvider(new WrappedSQLiteConnectionProvider(750));
        WrappedDBConnection.AddConnectionProvider(new WrappedOdbcConnectionProvider(802));
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        try
        {
            using (var db = WrappedDBConnection.OpenConnection("SQLite:Data Source=" + path))
            {
                db.ExecuteNonQuery("CREATE TABLE roads (id INTEGER PRIMARY KEY)");
                db.ExecuteNonQuery("CREATE TABLE rivers (id INTEGER PRIMARY KEY)");
            }
            using var odbc = WrappedDBConnection.OpenConnection("ODBC.NET:Driver={SQLite3};Database=" + path);
            Assert.Equal(["rivers", "roads"], odbc.GetTableNames(false).Order());
        }
        finally
        {
            File.Delete(path);
        }
    }
}
