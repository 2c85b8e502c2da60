/*
 * Runs SatelliteSceneSearcher against a local CSV catalogue. A custom feature table loader
 * provider is registered that reads semicolon-separated scene rows as WGS84 polygons. The search
 * config's URL pattern and result filter are filled from the search settings, and the matching
 * rows are written into a temporary feature table. The test checks that only the scene passing
 * both the cloud filter and the spatial filter is kept, with its parsed date, footprint and
 * quicklook settings.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.SatelliteSceneSearch.Tests;

// A scene catalogue on disk: a CSV file per year, each scene footprint given by its four corners.
public class SceneSearchTests
{
    static SceneSearchTests()
    {
        // Spatial references come from GDAL (Debian's libgdal32, mapped as in the GDAL tests).
        AssemblyLoadContext.Default.ResolvingUnmanagedDll += (Assembly assembly, string name) =>
            NativeLibrary.TryLoad(name == "gdal" ? "libgdal.so.32" : name, out var handle) ? handle : IntPtr.Zero;
        // Spatial reference and reprojection factories must be set up before
        // SpatRefHelpers.GcsWgs84 is used below.
        SpatRefHelpers.Initialize(new GDALSpatRefFactory(1000), new GDALReprojectionFactory(1000));
    }

    /// <summary>
    /// Provider that takes only .csv connections and builds a CSV loader with the catalogue's fixed
    /// columns. Its other members add no extensions and resolve no connection strings.
    /// </summary>
    private sealed class CsvCatalogueProvider : IFeatureTableLoaderProvider
    {
        public int Priority => 0;
        public void AddSupportedFileExtensions(KnownFileExtensions extensions) { }
        public bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
        {
            fullConnectionString = null;
            return false;
        }
        public IFeatureTableInfoSource GetFeatureTableInfoSource(string connection) => null;

        public FeatureTableLoader CreateLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
        {
            // Returning null leaves other connections to the other registered providers.
            if (!connection.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                return null;
            var columns = new Dictionary<string, Type> { ["ID"] = typeof(string), ["Satellite"] = typeof(string), ["Date"] = typeof(string), ["CloudCover"] = typeof(double) };
            // The four corner columns X1..X4 and Y1..Y4 form each polygon, ';' separates fields
            // and '.' is the decimal mark. The filter geometry is passed on, so the search polygon
            // is applied while loading.
            return new CsvFeatureTableLoader(connection, ColumnSeparatorString.Semicolon, ".", ["X1", "X2", "X3", "X4"], ["Y1", "Y2", "Y3", "Y4"], [], GeometryType.Polygon, columns, SpatRefHelpers.GcsWgs84, filterGeometry, null);
        }
    }

    [Fact]
    public void OpticalSearch_RunsAgainstLocalCatalogue()
    {
        // Registration is static, so the provider stays registered for the rest of the process.
        FeatureTableLoader.AddProvider(new CsvCatalogueProvider());
        string dir = Directory.CreateTempSubdirectory().FullName;
        // A and B share the footprint (0,0)-(2,2) but have cloud cover 10 and 80; C lies at
        // (50,50)-(51,51).
        File.WriteAllText(Path.Combine(dir, "catalogue_2023.csv"),
            "ID;Satellite;Date;CloudCover;X1;Y1;X2;Y2;X3;Y3;X4;Y4\n" +
            "A;SAT-1;2023-05-01 10:00:00;10;0;0;2;0;2;2;0;2\n" +
            "B;SAT-1;2023-06-01 10:00:00;80;0;0;2;0;2;2;0;2\n" +
            "C;SAT-2;2023-07-01 10:00:00;5;50;50;51;50;51;51;50;51\n");
        // The test expects [StartDate|yyyy] to become 2023, naming the file written above, and
        // [MaxCloudCover] to become 30 in the filter.
        string config = JsonConvert.SerializeObject(new
        {
            Name = "Local",
            Url = Path.Combine(dir, "catalogue_[StartDate|yyyy].csv"),
            ResultFilter = "CloudCover <= [MaxCloudCover]",
            QuicklookInfo = new { GeoRefType = "Calculate" }
        });
        var settings = new OpticalSearchSettings
        {
            StartDate = new DateTime(2023, 1, 1, 0, 0, 0, DateTimeKind.Utc),
            EndDate = new DateTime(2023, 12, 31, 0, 0, 0, DateTimeKind.Utc),
            MaxCloudCover = 30
        };
        using var result = new TempFeatureTableLoader(GeometryType.Polygon, false, SpatRefHelpers.GcsWgs84).OpenExisting(ProcessInfo.NoDialog);
        // The result table takes its columns from the search settings, ready for the searcher to
        // fill.
        result.Columns.AddRange(settings.GetColumns(false).ToArray());

        new SatelliteSceneSearcher
        {
            // The polygon (-1,-1)-(3,3) covers the footprint of A and B but not C.
            SearchPolygon = new DMultiPolygon(new Extent(-1, -1, 3, 3), SpatRefHelpers.GcsWgs84),
            Parameters = settings,
            Configs = [config]
        }.Run(ProcessInfo.NoDialog, result);

        // B is dropped by the cloud cover filter, C lies outside the search polygon.
        var row = Assert.Single(result.ValidFeatures);
        Assert.Equal("A", row["ID"]);
        // The Date text from the CSV comes back as a DateTime.
        Assert.Equal(new DateTime(2023, 5, 1, 10, 0, 0), (DateTime)row["Date"]);
        Assert.Equal(new Extent(0, 0, 2, 2), row.Geometry.Extent);
        // The GeoRefType set in the config is stored on the row and read back from it.
        Assert.Equal(QuickLookGeoRefType.Calculate, QuicklookInfo.CreateFromFeature(row).GeoRefType);
    }
}
