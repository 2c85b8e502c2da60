// Stand-in for GeoJSON.Net's GeoJSONObjectType: the geometry "type" values of GeoJSON (RFC 7946).
namespace GeoJSON.Net
{
    public enum GeoJSONObjectType
    {
        Point,
        MultiPoint,
        LineString,
        MultiLineString,
        Polygon,
        MultiPolygon,
        GeometryCollection
    }
}
