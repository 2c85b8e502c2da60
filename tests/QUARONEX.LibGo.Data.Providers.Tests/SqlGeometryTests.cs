using Microsoft.SqlServer.Types;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.SqlGeometry;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Providers.Tests;

public class SqlGeometryTests
{
    // A geography column written for a table without a spatial reference takes the geometry's own (WGS 84).
    [Fact]
    public void SqlGeography_WithoutSpatRef_TakesTheGeometrysOwn()
    {
        Assert.True(GDALInitializer.InitializeDefault());
        var geography = (SqlGeography)new SqlGeographyConverter().ToSource(new DPoint(11, 48, SpatRefHelpers.GcsWgs84), null);
        Assert.Equal(4326, geography.STSrid.Value);
        Assert.Equal(48, geography.Lat.Value);
    }
}
