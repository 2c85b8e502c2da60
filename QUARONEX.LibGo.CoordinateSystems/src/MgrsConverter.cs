/*
 * Converts geographic points to and from MGRS grid reference strings through GeographicLib,
 * passing through UTM/UPS zone coordinates in both directions. Plain vectors are read as longitude
 * in X and latitude in Y. Points that carry a spatial reference are first reprojected to WGS84
 * geographic coordinates. Every method catches any exception and reports failure by returning
 * false with null or default outputs.
 */
using QUARONEX.LibGo.Vector;
using GeographicLib;
using GeographicLib.Geocodes;

namespace QUARONEX.LibGo.CoordinateSystems;

public static class MgrsConverter
{
    public static bool TryConvertToMgrs(DVector2 ddPoint, int precision, out string mgrsString)
    {
        while (ddPoint.X < -180) ddPoint.X += 360;
        while (ddPoint.X > 180) ddPoint.X -= 360;

        try
        {
            (int zone, bool northp, double c1, double c2) = UTMUPS.Forward(ddPoint.Y, ddPoint.X);
            mgrsString = GeographicLib.Geocodes.MGRS.Forward(zone, northp, c1, c2, precision);
            // A result of "INVALID" counts as failure, yet the out string still holds that text
            // rather than null.
            return mgrsString != "INVALID";
        }
        catch
        {
            mgrsString = null;
            return false;
        }
    }

    public static bool TryConvertToMgrs(DPoint point, int precision, out string mgrsString)
    {
        // Reprojects only when the reference differs and a transform exists; the transform is
        // disposed after use. Unlike the vector overload, longitude is not wrapped here.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(point.SpatRef, SpatRefHelpers.GcsWgs84))
        {
            using ICoordTransform t = SpatRefHelpers.GetReprojectionTransform(point.SpatRef, SpatRefHelpers.GcsWgs84);
            point = point.CreateTransformedPoint(t);
        }

        try
        {
            (int zone, bool northp, double c1, double c2) = UTMUPS.Forward(point.Y, point.X);
            mgrsString = GeographicLib.Geocodes.MGRS.Forward(zone, northp, c1, c2, precision);
            return mgrsString != "INVALID";
        }
        catch
        {
            mgrsString = null;
            return false;
        }
    }

    public static bool TryConvertFromMgrs(string mgrsString, out DVector2 ddPoint)
    {
        try
        {
            (int zone, bool northp, double x, double y, _) = GeographicLib.Geocodes.MGRS.Reverse(mgrsString);
            (double lat, double lon) = UTMUPS.Reverse(zone, northp, x, y);

            // Longitude goes into X and latitude into Y, matching the input order of the forward
            // conversion.
            ddPoint = new DVector2(lon, lat);
            return true;
        }
        catch
        {
            ddPoint = default;
            return false;
        }
    }

    public static bool TryDecodeMgrsString(string mgrsString, out string gridzone, out string quadrant,
        out string easting, out string northing)
    {
        try
        {
            (gridzone, quadrant, easting, northing) = GeographicLib.Geocodes.MGRS.Decode(mgrsString);
            return true;
        }
        catch
        {
            gridzone = null;
            quadrant = null;
            easting = null;
            northing = null;
            return false;
        }
    }
    
    public static bool TryDecodeMgrsString(string mgrsString, out string zone, out string latBand, 
        out string gridzone, out string quadrant, out string easting, out string northing)
    {
        try
        {
            (gridzone, quadrant, easting, northing) = GeographicLib.Geocodes.MGRS.Decode(mgrsString);
            
            // The last character is the latitude band; for example "33T" gives band "T" and zone
            // "33". A one-character grid zone gives a null zone, and an empty one throws, which
            // returns false.
            latBand = gridzone.Substring(gridzone.Length - 1);
            zone = gridzone.Length > 1 ? gridzone.Substring(0, gridzone.Length - 1) : null;
            return true;
        }
        catch
        {
            zone = null;
            latBand = null;
            gridzone = null;
            quadrant = null;
            easting = null;
            northing = null;
            return false;
        }
    }
}
