/*
 * Validates a QuicklookRequest whose scene extent is an open two-point ring and expects a single
 * WKT error, then checks that a closed square passes.
 */
using System.ComponentModel.DataAnnotations;
using QUARONEX.LibGo.Data.GDAL.Tests;

namespace QUARONEX.LibGo.SatelliteSceneSearch.Tests;

// Parses the scene extent through GeometryConverter.WktConverter (GDAL's WKT converter, registered by GDALInitializer).
public class PolygonValidationTests
{
    /// <summary>
    /// GDAL must be set up before any test parses WKT.
    /// </summary>
    static PolygonValidationTests() => GdalTestSetup.EnsureInitialized();

    [Fact]
    public void QuicklookRequest_WithInvalidSceneExtent_IsRefused()
    {
        var request = new QuicklookRequest { FileName = "ql", QuicklookInfo = new QuicklookInfoModel(), SceneExtent = "POLYGON((0 0, 1 0))" };
        var errors = new List<ValidationResult>();

        // The final true also validates properties that are not marked required.
        Assert.False(Validator.TryValidateObject(request, new ValidationContext(request), errors, true));
        Assert.Contains("WKT", Assert.Single(errors).ErrorMessage);

        request.SceneExtent = "POLYGON((0 0, 1 0, 1 1, 0 1, 0 0))";
        // Assigning a fresh list keeps the earlier error out of this check.
        Assert.True(Validator.TryValidateObject(request, new ValidationContext(request), errors = [], true));
    }
}
