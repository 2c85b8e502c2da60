using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

/// <summary>
/// WKB through GDALWkbGeometryConverter.
/// </summary>
public class WkbGeometryConverterTests
{
    static WkbGeometryConverterTests() => GdalTestSetup.EnsureInitialized();

    // A measured line as PostGIS writes it (EWKB, little-endian, M flag 0x40000000 in the type word).
    [Fact]
    public void EwkbLineWithMeasure_ReadsAsLine()
    {
        var wkb = new List<byte> { 1 };
        wkb.AddRange(BitConverter.GetBytes(0x40000002));
        wkb.AddRange(BitConverter.GetBytes(2));
        foreach (var v in new double[] { 0, 0, 5, 3, 4, 10 })
            wkb.AddRange(BitConverter.GetBytes(v));

        var geometry = new GDALWkbGeometryConverter().FromSource(wkb.ToArray(), SpatRefHelpers.GcsWgs84);

        Assert.Equal([new DVector2(0, 0), new DVector2(3, 4)], Assert.IsType<DLine>(geometry).Points.ToArray());
    }
}
