// Stand-in for GeoJSON.Net's Point: one position.
namespace GeoJSON.Net.Geometry
{
    public class Point : IGeometryObject
    {
        public Point(IPosition coordinates)
        {
            // A null position is kept here, unlike GeoJSON.Net, which throws.
            Coordinates = coordinates;
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.Point;

        public IPosition Coordinates { get; }
    }
}
