// Stand-in for GeoJSON.Net's MultiPoint: its points as read-only coordinates.
using System.Collections.ObjectModel;

namespace GeoJSON.Net.Geometry
{
    /// <summary>
    /// Equality here is by reference, unlike GeoJSON.Net's coordinate equality.
    /// </summary>
    public class MultiPoint : IGeometryObject
    {
        public MultiPoint(IEnumerable<Point> coordinates)
        {
            Coordinates = new ReadOnlyCollection<Point>(coordinates.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiPoint;

        public ReadOnlyCollection<Point> Coordinates { get; }
    }
}
