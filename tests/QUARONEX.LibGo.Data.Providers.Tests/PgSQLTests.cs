using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.PgSQL;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Providers.Tests;

// Runs against the PostgreSQL database with the postgis extension that QUARONEX_TEST_PGSQL names (an
// Npgsql connection string; .ci/run starts a throwaway server on 127.0.0.1 and sets it), and is skipped
// when it is unset.
public sealed class PostgisFactAttribute : FactAttribute
{
    public PostgisFactAttribute()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QUARONEX_TEST_PGSQL")))
            Skip = "QUARONEX_TEST_PGSQL is not set (no PostgreSQL/PostGIS server; see .ci/postgis)";
    }
}

public class PgSQLTests
{
    // A PostGIS point table is read through the PgSQL loader as the program registers it (the
    // geometry column found through geometry_columns), one row's name and point are edited, a row is
    // added (its serial key read back by the primary-key updater), and the table is read again.
    [PostgisFact]
    public void PostgisTable_ReadEditedAndSavedThroughRegisteredProvider()
    {
        // Spatial references come from GDAL (Debian's libgdal32), as the program registers them.
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (Assembly assembly, string name) =>
            NativeLibrary.TryLoad(name == "gdal" ? "libgdal.so.32" : name, out var handle) ? handle : IntPtr.Zero;
        SpatRefHelpers.Initialize(new GDALSpatRefFactory(1000), new GDALReprojectionFactory(1000));
        WrappedDBConnection.AddConnectionProvider(new WrappedPgSQLConnectionProvider(700));
        string connection = "PostgreSQL:" + Environment.GetEnvironmentVariable("QUARONEX_TEST_PGSQL");
        string table = "places_" + Guid.NewGuid().ToString("N");
        using var db = WrappedDBConnection.OpenConnection(connection);
        try
        {
            db.ExecuteNonQuery($"CREATE TABLE {table} (id serial PRIMARY KEY, name text, geom geometry(Point, 4326))");
            using (var insert = db.CreateCommand($"INSERT INTO {table} (name, geom) VALUES (@name, ST_SetSRID(ST_MakePoint(@x, @y), 4326))"))
            {
                foreach (var (name, value) in new (string, object)[] { ("name", "A"), ("x", 8.5), ("y", 47.25) })
                {
                    var parameter = insert.CreateParameter();
                    parameter.ParameterName = name;
                    parameter.Value = value;
                    insert.Parameters.Add(parameter);
                }
                insert.ExecuteNonQuery();
            }
            // The next key the server hands out (42) is not the one the table would count on to (2).
            db.ExecuteNonQuery($"ALTER SEQUENCE {table}_id_seq RESTART WITH 42");

            using (var features = FeatureTableLoader.CreateLoader(connection, table).OpenExisting(ProcessInfo.NoDialog))
            {
                var row = Assert.Single(features.Rows.Cast<FeatureRow>());
                var point = Assert.IsType<DPoint>(row.Geometry);
                Assert.Equal((8.5, 47.25), (point.X, point.Y));

                features.StartEditing();
                row["name"] = "A2";
                row.Geometry = new DPoint(9.5, 46.75, point.SpatRef);
                var added = features.CreateAndAttachNewFeature();
                added["name"] = "B";
                added.Geometry = new DPoint(7.25, 45.5, point.SpatRef);
                features.StopEditing(ProcessInfo.NoDialog, true);
                Assert.Equal(42, added["id"]);
            }

            using var reread = FeatureTableLoader.CreateLoader(connection, table).OpenExisting(ProcessInfo.NoDialog);
            var rows = reread.Rows.Cast<FeatureRow>().OrderBy(r => (int)r["id"]).ToList();
            Assert.Equal(["A2", "B"], rows.Select(r => (string)r["name"]));
            Assert.Equal([(9.5, 46.75), (7.25, 45.5)], rows.Select(r => (((DPoint)r.Geometry).X, ((DPoint)r.Geometry).Y)));
        }
        finally
        {
            db.ExecuteNonQuery($"DROP TABLE IF EXISTS {table}");
        }
    }
}
