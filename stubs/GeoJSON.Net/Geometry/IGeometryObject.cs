// Stand-in for GeoJSON.Net's IGeometryObject: a GeoJSON geometry, told apart by its type.
namespace GeoJSON.Net.Geometry
{
    public interface IGeometryObject
    {
        GeoJSONObjectType Type { get; }
    }
}
