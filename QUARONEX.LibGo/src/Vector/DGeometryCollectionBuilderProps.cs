/*
 * Creates builders seeded from this collection; the base-typed override forwards to the typed one.
 */
namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public DGeometryCollectionBuilder CreateGeometryCollectionBuilder() => new DGeometryCollectionBuilder(this);
    public override DGeometryBuilder CreateBuilder() => CreateGeometryCollectionBuilder();
}
