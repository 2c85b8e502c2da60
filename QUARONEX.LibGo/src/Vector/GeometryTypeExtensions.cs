namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Static class that holds the extension methods for the <see cref="GeometryType"/> enumeration.
/// </summary>
public static class GeometryTypeExtensions
{
    /// <summary>
    /// Determines the dimension this geometry type would have according to the information given in its description at
    /// https://doc.arcgis.com/en/arcgis-online/reference/geometries.htm
    /// </summary>
    /// <param name="geometryType">Geometry type to determine the dimension for.</param>
    /// <returns>Dimension of the geometry type according to its description at https://doc.arcgis.com/en/arcgis-online/reference/geometries.htm,
    /// -1 for <see cref="GeometryType.None"/> and 3 if no documentation reference is available.</returns>
    public static int ToDimension(this GeometryType geometryType)
    {
        // The dimension follows the topological meaning: 0 for points, 1 for lines and rings, 2
        // for areas.
        switch (geometryType)
        {
            // None gets -1 so that it sorts below every real dimension when compared.
            case GeometryType.None:
                return -1;
            case GeometryType.Point:
            case GeometryType.MultiPoint:
                return 0;
            case GeometryType.Path:
            case GeometryType.Polyline:
            case GeometryType.Ring:
                return 1;
            case GeometryType.SinglePolygon:
            case GeometryType.Polygon:
            case GeometryType.Envelope:
            // A geometry collection is counted as an area type here, although it may hold parts of
            // lower dimension.
            case GeometryType.GeometryCollection:
                return 2;
            // Any type without a case here, such as Unknown, returns 3, which is above every real
            // dimension, so a check like "dimension >= 2" is also true for it.
            default:
                return 3;
        }
    }

    /// <summary>
    /// Checks if a geometry can have a Z dimension.
    /// </summary>
    /// <param name="geometryType">Geometry type to check for.</param>
    /// <returns>False for <see cref="GeometryType.GeometryCollection"/> and <see cref="GeometryType.Unknown"/>, true for all other geometry types.</returns>
    public static bool HasFixDimension(this GeometryType geometryType)
    {
        // Only Unknown and GeometryCollection are excluded, because their members may differ from
        // each other; every other type, None included, returns true.
        return geometryType != GeometryType.Unknown && geometryType != GeometryType.GeometryCollection;
    }
}
