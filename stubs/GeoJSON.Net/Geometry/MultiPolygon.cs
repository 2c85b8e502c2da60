// Stand-in for GeoJSON.Net's MultiPolygon: its polygons as read-only coordinates.
using System.Collections.ObjectModel;

namespace GeoJSON.Net.Geometry
{
    public class MultiPolygon : IGeometryObject
    {
        public MultiPolygon(IEnumerable<Polygon> coordinates)
        {
            Coordinates = new ReadOnlyCollection<Polygon>(coordinates.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiPolygon;

        public ReadOnlyCollection<Polygon> Coordinates { get; }
    }
}
