/*
 * Writes one correlation point to a GeoPackage with `PointCreator4` and reads it back through
 * `GetCorrelInfo`, checking that the band columns, the point index and the slave coordinate come
 * through the table unchanged.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Processing.Correlator;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Tests;

public class CorrelPointsTableTests
{
    static CorrelPointsTableTests()
    {
        GdalTestSetup.EnsureInitialized();
        FeatureTableLoader.AddProvider(new GDALFeatureTableLoaderProvider(1000));
    }

    // A point written by PointCreator4 (its band columns are doubles) reads back through GetCorrelInfo.
    [Fact]
    public void WrittenPoint_ReadsBackWithItsBands()
    {
        var folder = Directory.CreateTempSubdirectory("correlpoints");
        try
        {
            var spatRef = SpatRefHelpers.CreateFromEpsg(32633);
            // Master and slave bands, and the slave and master coordinates, differ from each
            // other. A swapped or wrong column therefore fails the assertions instead of passing
            // by chance.
            var info = new CorrelInfo
            {
                master = "input.tif", slave = "reference.tif", m_uniqueN = "input", s_uniqueN = "reference",
                masterMapCoord = new DVector2(500100, 5000100), slaveMapCoord = new DPoint(500130, 5000080, spatRef),
                pointIx = 7, multiPointIx = 7, sectorIx = 1, m_band = 2, s_band = 3,
            };
            using var points = PointCreator4.CreatePointShape([info], Path.Combine(folder.FullName, "valuables.gpkg"), spatRef, false);

            var read = PointCreator4.GetCorrelInfo(points.Rows.Cast<FeatureRow>().Single());

            Assert.Equal((2, 3, 7), (read.m_band, read.s_band, read.pointIx));
            Assert.Equal(500130, read.slaveMapCoord.X);
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
