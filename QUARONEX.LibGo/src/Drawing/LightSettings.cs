/*
 * Holds lighting parameters, with defaults from CreateDefaults, and can replace azimuth and
 * elevation with the sun position computed for date at a location. For a point with a projected
 * spatial reference, the location is first reprojected to WGS 84, and the resulting azimuth is
 * corrected by the meridian convergence at that point.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Drawing;

public struct LightSettings
{
    public bool fromDate;
    public DateTime date;

    public double azimuth;
    public double elevation;
    public double ambient;
    public double specular;
    public double shininess;
    public double shadingContrast;

    public const double DefaultAzimuth =   315;
    public const double DefaultElevation = 45;
    public const double DefaultAmbient =   0.3;
    public const double DefaultSpecular =  0.2;
    public const double DefaultShininess = 50;
    public const double DefaultShadingContrast = 5;

    public static LightSettings CreateDefaults() => new()
    {
        azimuth = DefaultAzimuth,
        elevation = DefaultElevation,
        ambient = DefaultAmbient,
        specular = DefaultSpecular,
        shininess = DefaultShininess,
        shadingContrast = DefaultShadingContrast,
    };

    /// <summary>
    /// Uses ddPoint as given, passing Y before X, with no reprojection and no convergence
    /// correction. Because this is a struct, the call writes the instance it is called on, and a
    /// copy leaves the original unchanged.
    /// </summary>
    public void SetAnglesForDate(DVector2 ddPoint) => SunPosition.CalculateSunPosition(date, ddPoint.Y, ddPoint.X, out azimuth, out elevation);

    public void SetAnglesForDate(DPoint projectedPoint)
    {
        DVector2 loc = projectedPoint.Vec2;
        // With a null SpatRef the comparison yields null, not false, so the coordinates are used
        // without reprojection.
        if (projectedPoint.SpatRef?.IsGeographic() == false) // but if projectedPoint is already in WGS 84, don't reproject it
        {
            using var transform = SpatRefHelpers.GetReprojectionTransform(projectedPoint.SpatRef, SpatRefHelpers.GcsWgs84);
            loc = transform.Transform(loc);
        }
        SunPosition.CalculateSunPosition(date, loc.Y, loc.X, out azimuth, out elevation);
        azimuth = GeometryHelpers.NormalizeAngle(azimuth + SpatRefHelpers.GetMeridianConvergence(projectedPoint));
    }
}
