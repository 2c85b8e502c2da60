namespace QUARONEX.LibGo.Vector;

/// <summary>
/// Planar measures of any geometry, in the units of its coordinates.
/// </summary>
public static class DGeometryMeasures
{
    /// <summary>
    /// The area; 0 for geometries without one.
    /// </summary>
    public static double Area(this DGeometry geometry) => geometry switch
    {
        DMultiPolygon multiPolygon => multiPolygon.Area,
        DSinglePolygon polygon => polygon.Area,
        DEnvelope envelope => envelope.Extent.Area,
        _ => 0,
    };

    /// <summary>
    /// The length (the perimeter of areas); 0 for points.
    /// </summary>
    public static double Length(this DGeometry geometry) => geometry switch
    {
        DMultiPolygon multiPolygon => multiPolygon.TotalLength,
        DSinglePolygon polygon => polygon.TotalLength,
        DPolyline polyline => polyline.TotalLength,
        DPath path => path.Length,
        _ => 0,
    };
}
