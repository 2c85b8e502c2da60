// Stand-in for GeoJSON.Net's Polygon: its rings (the outer ring first, then the holes) as read-only coordinates.
using System.Collections.ObjectModel;

namespace GeoJSON.Net.Geometry
{
    public class Polygon : IGeometryObject
    {
        public Polygon(IEnumerable<LineString> coordinates)
        {
            Coordinates = new ReadOnlyCollection<LineString>(coordinates.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.Polygon;

        public ReadOnlyCollection<LineString> Coordinates { get; }
    }
}
