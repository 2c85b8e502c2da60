// Stand-in for GeoJSON.Net's MultiLineString: its lines as read-only coordinates.
using System.Collections.ObjectModel;

namespace GeoJSON.Net.Geometry
{
    public class MultiLineString : IGeometryObject
    {
        public MultiLineString(IEnumerable<LineString> coordinates)
        {
            Coordinates = new ReadOnlyCollection<LineString>(coordinates.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiLineString;

        public ReadOnlyCollection<LineString> Coordinates { get; }
    }
}
