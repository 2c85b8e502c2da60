using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Json.Feature;
using QUARONEX.LibGo.Data.Json.Geometry;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Providers.Tests;

public class JsonTests
{
    // The column mapping gives a geometry column only where "geometry" is an array (a GeoJSON
    // geometry object is walked into scalar columns), so the features carry coordinate arrays and
    // the layer names that column as its JSON geometry, as a user does in the layer settings.
    [Fact]
    public void GeoJsonFile_LoadsRowsAndGeometriesThroughRegisteredProvider()
    {
        // As the program registers it at start.
        FeatureTableLoader.AddProvider(new JsonFeatureTableLoaderProvider(399));
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        File.WriteAllText(path, """
            {"type":"FeatureCollection","features":[
             {"type":"Feature","properties":{"name":"A","height":1.5},"geometry":[[8.5,47.25],[9,48]]},
             {"type":"Feature","properties":{"name":"B","height":2.5},"geometry":[[1,2],[3,4]]}]}
            """);
        try
        {
            Assert.True(FeatureTableLoader.TryGetFullConnectionString(path, out var connection));
            var creator = SpecialColumnNames.CreateDefault(SpecialColumnNamesDefaultsType.FeatureTable).GetCreator();
            creator[SpecialColumn.Geometry_Json] = "geometry";
            using var table = FeatureTableLoader.CreateLoader(connection, "features", overwriteSpecialColumnNames: creator.Create(),
                shapeTypeSetting: new Setting<GeometryType>(GeometryType.Line)).OpenExisting(ProcessInfo.NoDialog);
            var rows = table.Rows.Cast<FeatureRow>().ToList();
            Assert.Equal(["A", "B"], rows.Select(r => (string)r["name"]));
            Assert.Equal(2.5, rows[1]["height"]);
            Assert.Equal([new DVector2(8.5, 47.25), new DVector2(9, 48)], Assert.IsType<DLine>(rows[0].Geometry).Points.ToArray());
            Assert.Equal([new DVector2(1, 2), new DVector2(3, 4)], Assert.IsType<DLine>(rows[1].Geometry).Points.ToArray());
        }
        finally
        {
            File.Delete(path);
        }
    }

    // A geometry collection read with its type passed explicitly, as a layer with a set shape type reads it.
    [Fact]
    public void GeometryCollection_WithExplicitType_ReadsItsMembers()
    {
        var geometry = new JsonObjectGeometryConverter().FromSource("""
            {"type":"GeometryCollection","geometries":[{"type":"Point","coordinates":[1,2]},{"type":"LineString","coordinates":[[0,0],[3,4]]}]}
            """, null, null, GeometryType.GeometryCollection, null);

        var members = Assert.IsType<DGeometryCollection>(geometry).Geometries;
        Assert.Equal(new DVector2(1, 2), Assert.IsType<DPoint>(members[0]).Vec2);
        Assert.Equal([new DVector2(0, 0), new DVector2(3, 4)], Assert.IsType<DLine>(members[1]).Points.ToArray());
    }

    // A collection whose first member has no positions keeps its other members.
    [Fact]
    public void GeometryCollection_WithEmptyFirstMember_ReadsTheOthers()
    {
        var geometry = new JsonObjectGeometryConverter().FromSource("""
            {"type":"GeometryCollection","geometries":[{"type":"LineString","coordinates":[]},{"type":"Point","coordinates":[1,2]}]}
            """, null);

        var members = Assert.IsType<DGeometryCollection>(geometry).Geometries;
        Assert.Null(members[0]);
        Assert.Equal(new DVector2(1, 2), Assert.IsType<DPoint>(members[1]).Vec2);
    }
}
