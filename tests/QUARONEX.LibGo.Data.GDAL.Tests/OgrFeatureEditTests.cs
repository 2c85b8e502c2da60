/*
 * Tests opening, editing and filtering vector tables through the GDAL loader provider that the
 * static constructor registers. Source files are built with raw OGR calls and then opened with
 * `FeatureTableLoader.CreateLoader` by path and layer name. The first test edits a shapefile and
 * reads it back with a new loader. The second filters a GeoPackage with a geometry in another
 * spatial reference, and the third opens a shapefile that has no fields of its own.
 */
using System.Data;
using OSGeo.GDAL;
using OSGeo.OGR;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

public class OgrFeatureEditTests
{
    static OgrFeatureEditTests()
    {
        GdalTestSetup.EnsureInitialized();
        FeatureTableLoader.AddProvider(new GDALFeatureTableLoaderProvider(1000));
    }

    // A shapefile opened through the registered GDAL loader is edited (attribute, geometry, a new
    // and a deleted feature), saved and read again by a new loader.
    [Fact]
    public void ShapefileEdits_SavedAndReadAgain()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "points.shp");
            using (var driver = Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("points", GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference, OGRwkbGeometryType.wkbPoint, null);
                using (var field = new FieldDefn("name", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                // Three named points, A, B and C, to receive one kind of edit each.
                foreach (var (name, wkt) in new[] { ("A", "POINT (1 2)"), ("B", "POINT (3 4)"), ("C", "POINT (5 6)") })
                {
                    using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                    feature.SetFieldString(0, name);
                    feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt(wkt));
                    layer.CreateFeature(feature);
                }
            }

            using (var table = FeatureTableLoader.CreateLoader(path, "points").OpenExisting(ProcessInfo.NoDialog))
            {
                var rows = table.Rows.Cast<FeatureRow>().ToList();
                // The rows are listed before editing starts, and all changes are made between
                // `StartEditing` and `StopEditing`.
                table.StartEditing();
                rows[0]["name"] = "A2";
                // The new geometry is given in the table's `DestSpatRef`.
                rows[1].Geometry = new DPoint(30, 40, table.DestSpatRef);
                rows[2].Delete();
                var added = table.CreateAndAttachNewFeature();
                added["name"] = "D";
                added.Geometry = new DPoint(7, 8, table.DestSpatRef);
                // With true, the edits are written to the file, which the second loader then
                // reads.
                table.StopEditing(ProcessInfo.NoDialog, true);
            }

            using var reread = FeatureTableLoader.CreateLoader(path, "points").OpenExisting(ProcessInfo.NoDialog);
            // Keyed by name, so C's absence and D's presence both show up in the comparison.
            var read = reread.Rows.Cast<FeatureRow>().ToDictionary(r => (string)r["name"], r => ((DPoint)r.Geometry).Vec2);
            // A2 keeps A's original point, B has moved, C is gone and D has been added.
            Assert.Equal(new Dictionary<string, DVector2> { ["A2"] = new(1, 2), ["B"] = new(30, 40), ["D"] = new(7, 8) }, read);
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // A GeoPackage table opened through its loader with a filter geometry in another spatial reference (a square of the
    // layer's UTM zone, given in WGS84 as a map in WGS84 hands it on) holds only the features that meet it.
    [Fact]
    public void GeoPackageWithFilterGeometry_HoldsOnlyTheFeaturesItMeets()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            var path = Path.Combine(folder.FullName, "points.gpkg");
            var utm = GDALSpatRef.CreateFromEpsg(32633);
            using (var driver = Gdal.GdalGetDriverByName("GPKG"))
            using (var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("points", utm.OsrSpatialReference, OGRwkbGeometryType.wkbPoint, null);
                using (var field = new FieldDefn("name", OGRFieldType.OFTString))
                    layer.CreateField(field, 1);
                foreach (var (name, wkt) in new[] { ("A", "POINT (500100 5000100)"), ("B", "POINT (500500 5000500)"), ("C", "POINT (500900 5000900)") })
                {
                    using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                    feature.SetFieldString(0, name);
                    feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt(wkt));
                    layer.CreateFeature(feature);
                }
            }
            using var toWgs84 = SpatRefHelpers.GetReprojectionTransform(utm, SpatRefHelpers.GcsWgs84);
            // The square covers 500000–500600 on both axes, which contains A (500100) and B
            // (500500) but not C (500900). It is transformed to WGS84 before being handed to the
            // loader.
            var filter = GeometryConverter.WktConverter.FromSource("MULTIPOLYGON (((500000 5000000, 500000 5000600, 500600 5000600, 500600 5000000, 500000 5000000)))", utm)
                .CreateTransformed(toWgs84);

            using var table = FeatureTableLoader.CreateLoader(path, "points", filterWhereClause: null, env: filter).OpenExisting(ProcessInfo.NoDialog);
            Assert.Equal(["A", "B"], table.Rows.Cast<FeatureRow>().Select(r => (string)r["name"]).Order());
        }
        finally
        {
            folder.Delete(true);
        }
    }

    // A shapefile created without fields gets a "FID" field from the shapefile driver; it opens
    // beside the table's own FID column under the next free name.
    [Fact]
    public void ShapefileWithoutFields_Opens()
    {
        var folder = Directory.CreateTempSubdirectory("gdaltest");
        try
        {
            // No field is created, so the only attribute is the one the shapefile driver adds
            // itself.
            var path = Path.Combine(folder.FullName, "nofields.shp");
            using (var driver = Gdal.GdalGetDriverByName("ESRI Shapefile"))
            using (var created = driver.Create(path, 0, 0, 0, GDALDataType.GDT_Unknown, null))
            {
                var layer = created.CreateLayer("nofields", GDALSpatRef.CreateFromEpsg(32632).OsrSpatialReference, OGRwkbGeometryType.wkbPoint, null);
                using var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                feature.SetGeometryDirectlyAndDispose(Ogr.GeometryCreateFromWkt("POINT (1 2)"));
                layer.CreateFeature(feature);
            }

            using var table = FeatureTableLoader.CreateLoader(path, "nofields").OpenExisting(ProcessInfo.NoDialog);
            // Only the geometry is checked, because the test's point is that the table opens and
            // reads its single feature.
            Assert.Equal(new DVector2(1, 2), ((DPoint)table.Rows.Cast<FeatureRow>().Single().Geometry).Vec2);
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
