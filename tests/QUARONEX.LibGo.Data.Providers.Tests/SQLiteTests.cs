using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.SQLite;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Providers.Tests;

public class SQLiteTests
{
    // A table is created and filled over the registered connection, then a row is added through
    // the SQLite loader's editable feature table and the table is read again by a new loader.
    [Fact]
    public void SQLiteTable_WrittenAndReadThroughRegisteredProvider()
    {
        WrappedDBConnection.AddConnectionProvider(new WrappedSQLiteConnectionProvider(750));
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        string connection = "SQLite:Data Source=" + path;
        try
        {
            using (var db = WrappedDBConnection.OpenConnection(connection))
            {
                db.ExecuteNonQuery("CREATE TABLE places (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, height REAL)");
                using var insert = db.CreateCommand("INSERT INTO places (name, height) VALUES (@name, @height)");
                var name = insert.CreateParameter();
                name.ParameterName = "@name";
                name.Value = "A";
                var height = insert.CreateParameter();
                height.ParameterName = "@height";
                height.Value = 1.5;
                insert.Parameters.Add(name);
                insert.Parameters.Add(height);
                insert.ExecuteNonQuery();
            }

            using (var table = FeatureTableLoader.CreateLoader(connection, "places").OpenExisting(ProcessInfo.NoDialog))
            {
                table.StartEditing();
                var row = table.CreateAndAttachNewFeature();
                row["name"] = "B";
                row["height"] = 2.5;
                table.StopEditing(ProcessInfo.NoDialog, true);
                Assert.Equal(2L, row["id"]);
            }

            using var reread = FeatureTableLoader.CreateLoader(connection, "places").OpenExisting(ProcessInfo.NoDialog);
            var rows = reread.Rows.Cast<FeatureRow>().OrderBy(r => (long)r["id"]).ToList();
            Assert.Equal(["A", "B"], rows.Select(r => (string)r["name"]));
            Assert.Equal(2.5, rows[1]["height"]);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
