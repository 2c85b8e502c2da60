// Stand-in for GeoJSON.Net's GeometryCollection: its member geometries, read-only.
using System.Collections.ObjectModel;

namespace GeoJSON.Net.Geometry
{
    public class GeometryCollection : IGeometryObject
    {
        public GeometryCollection(IEnumerable<IGeometryObject> geometries)
        {
            Geometries = new ReadOnlyCollection<IGeometryObject>(geometries.ToList());
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.GeometryCollection;

        public ReadOnlyCollection<IGeometryObject> Geometries { get; }
    }
}
