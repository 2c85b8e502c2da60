/*
 * Pairs a multipolygon and its id with the border statistics computed for it, held read-only next
 * to the geometry.
 */
namespace QUARONEX.LibGo.Vector.Helpers.BorderInfo;

public class DMultiPolygonWithBorderInfo : DMultiPolygonWithID
{
    public readonly DMultiPolygonBorderInfo BorderInfo;

    public DMultiPolygonWithBorderInfo(DMultiPolygon polygon, int id, DMultiPolygonBorderInfo borderInfo) : base(
        polygon, id)
    {
        BorderInfo = borderInfo;
    }
}
