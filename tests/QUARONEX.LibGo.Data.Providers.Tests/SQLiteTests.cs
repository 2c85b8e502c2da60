/*
 * Checks the SQLite provider. One test creates and fills a table over a connection registered by
 * prefix, adds a row through the loader's editable feature table, and reads all rows again with a
 * new loader. The other test saves a tile in the SQLite tile cache and finds it with a second
 * storage of the same name. Each test uses a GUID-named file or folder in the temp path, removed
 * in finally.
 */
using System.Buffers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Raster;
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
        // The provider must be registered before OpenConnection can resolve the "SQLite:" prefix.
        WrappedDBConnection.AddConnectionProvider(new WrappedSQLiteConnectionProvider(750));
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        // After the prefix comes a SQLite connection string naming the database file.
        string connection = "SQLite:Data Source=" + path;
        try
        {
            using (var db = WrappedDBConnection.OpenConnection(connection))
            {
                db.ExecuteNonQuery("CREATE TABLE places (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, height REAL)");
                // Values go in as parameters rather than text in the SQL.
                using var insert = db.CreateCommand("INSERT INTO places (name, height) VALUES (@name, @height)");
                var name = insert.CreateParameter();
                name.ParameterName = "@name";
                name.Value = "A";
                var height = insert.CreateParameter();
                height.ParameterName = "@height";
                height.Value = 1.5;
                insert.Parameters.Add(name);
                insert.Parameters.Add(height);
                // AUTOINCREMENT gives this first row id 1.
                insert.ExecuteNonQuery();
            }

            using (var table = FeatureTableLoader.CreateLoader(connection, "places").OpenExisting(ProcessInfo.NoDialog))
            {
                // Changes are made between StartEditing and StopEditing. After StopEditing the new
                // row carries id 2, read as a long because SQLite integers are 64-bit.
                table.StartEditing();
                var row = table.CreateAndAttachNewFeature();
                row["name"] = "B";
                row["height"] = 2.5;
                table.StopEditing(ProcessInfo.NoDialog, true);
                Assert.Equal(2L, row["id"]);
            }

            using var reread = FeatureTableLoader.CreateLoader(connection, "places").OpenExisting(ProcessInfo.NoDialog);
            // Rows are sorted by id before comparing, so the read order does not matter.
            var rows = reread.Rows.Cast<FeatureRow>().OrderBy(r => (long)r["id"]).ToList();
            Assert.Equal(["A", "B"], rows.Select(r => (string)r["name"]));
            Assert.Equal(2.5, rows[1]["height"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // The tile cache the program registers at start stores a tile in its SQLite database under the
    // TMS cache folder; a second storage of the same name finds it there.
    [Fact]
    public void SQLiteTileCache_SavesAndFindsTile()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        // The cache folder is set before the provider is used, so the tile database lands under
        // the temporary folder.
        RasterHelpers.SetTmsChacheFolderPath(folder);
        TileCacheStorageHelpers.AddProvider(new DatabaseTileCacheStorageFactory(100));
        byte[] tile = [1, 2, 3, 4, 5];
        try
        {
            using (var storage = TileCacheStorageHelpers.GetTileCacheStorage("test layer", "SQLite", false)!)
            {
                // A rented buffer can be longer than requested, so SlicedOwner limits Memory to
                // the tile's 5 bytes.
                var owner = MemoryPool<byte>.Shared.Rent(tile.Length);
                tile.CopyTo(owner.Memory.Span);
                storage.Resource.SaveTile(3, 4, 5, new SlicedOwner(owner, tile.Length));
            }

            using var reopened = TileCacheStorageHelpers.GetTileCacheStorage("test layer", "SQLite", false)!;
            Assert.True(reopened.Resource.HasTileCached(3, 4, 5));
            // The same numbers in another order must not match, so the cache key depends on their
            // order.
            Assert.False(reopened.Resource.HasTileCached(3, 5, 4));
            using var buffer = BufferHandler.CreateTemp<byte>();
            Assert.True(reopened.Resource.GetTile(3, 4, 5, buffer));
            Assert.Equal(tile, buffer.GetSpan().ToArray());
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Exposes only the first length bytes of a rented owner, and passes Dispose through to it.
    /// </summary>
    private sealed class SlicedOwner(IMemoryOwner<byte> owner, int length) : IMemoryOwner<byte>
    {
        public Memory<byte> Memory => owner.Memory[..length];
        public void Dispose() => owner.Dispose();
    }
}
