/*
 * Pairs an item with the geometry it had before cleaning; both start as the same reference, so a
 * later reference comparison shows whether cleaning replaced the geometry.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature;

public class CheckGeometryEntry<T> : ItemWithGeometry<T>
{
    public readonly DGeometry OldGeometry;
    public DMultiPolygon Difference;

    public T Key => Item;
    public DGeometry NewGeometry => Geometry;

    public CheckGeometryEntry(T item, DGeometry oldGeometry) : base(item, oldGeometry)
    {
        OldGeometry = oldGeometry;
    }
}
