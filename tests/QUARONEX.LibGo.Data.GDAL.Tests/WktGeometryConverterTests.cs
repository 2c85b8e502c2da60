/*
 * Checks that GeometryConverter.WktConverter reads WKT into the program's geometry types and
 * writes back the exact same text, and that broken WKT throws. GDAL is set up once before any
 * conversion.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// WKT through GeometryConverter.WktConverter, the OGR converter the program registers.
/// </summary>
public class WktGeometryConverterTests
{
    static WktGeometryConverterTests() => GdalTestSetup.EnsureInitialized();

    /// <summary>
    /// The round trip compares strings exactly, so each input is written in the converter's own
    /// output form, such as "0 0,1 1" with no space after commas. Note that MULTILINESTRING maps to
    /// DPolyline.
    /// </summary>
    [Theory]
    [InlineData("POINT (1 2)", typeof(DPoint))]
    [InlineData("POINT (1 2 3)", typeof(DPoint))]
    [InlineData("LINESTRING (0 0,1 1,2 0)", typeof(DLine))]
    [InlineData("LINESTRING (0 0 1,1 1 2)", typeof(DLine))]
    [InlineData("POLYGON ((0 0,10 0,10 10,0 10,0 0),(2 2,2 4,4 4,4 2,2 2))", typeof(DSinglePolygon))]
    [InlineData("MULTIPOINT (1 2,3 4)", typeof(DMultiPoint))]
    [InlineData("MULTILINESTRING ((0 0,1 1),(2 2,3 3))", typeof(DPolyline))]
    [InlineData("MULTIPOLYGON (((0 0,1 0,1 1,0 0)),((5 5,6 5,6 6,5 5)))", typeof(DMultiPolygon))]
    [InlineData("GEOMETRYCOLLECTION (POINT (1 2),LINESTRING (0 0,1 1))", typeof(DGeometryCollection))]
    public void WktRoundTrip(string wkt, Type kind)
    {
        var geometry = GeometryConverter.WktConverter.FromSource(wkt, SpatRefHelpers.GcsWgs84);

        Assert.IsType(kind, geometry);
        Assert.Equal(wkt, GeometryConverter.WktConverter.ToSource(geometry, SpatRefHelpers.GcsWgs84));
    }

    [Fact]
    public void MalformedWktThrows()
    {
        // The polygon ring is cut off before it closes. The exception message must carry OGR's
        // CORRUPT_DATA error name.
        var ex = Assert.ThrowsAny<Exception>(() => GeometryConverter.WktConverter.FromSource("POLYGON ((0 0, 1 0", SpatRefHelpers.GcsWgs84));

        Assert.Contains("CORRUPT_DATA", ex.Message);
    }
}
