// Stand-in for GeoJSON.Net's LineString: its positions as read-only coordinates.
using System.Collections.ObjectModel;

namespace GeoJSON.Net.Geometry
{
    public class LineString : IGeometryObject
    {
        public LineString(IEnumerable<IPosition> coordinates)
        {
            // This stub accepts fewer than two positions, which GeoJSON.Net's LineString rejects
            // with an ArgumentOutOfRangeException.
            Coordinates = new ReadOnlyCollection<IPosition>(coordinates.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.LineString;

        public ReadOnlyCollection<IPosition> Coordinates { get; }
    }
}
