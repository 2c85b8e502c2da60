/*
 * Pairs a multipolygon with an integer ID in one holder; both are set only in the constructor.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public class DMultiPolygonWithID
    {
        public readonly DMultiPolygon Polygon;
        public readonly int ID;

        public DMultiPolygonWithID(DMultiPolygon polygon, int id)
        {
            Polygon = polygon;
            ID = id;
        }
    }
}
