/*
 * Creates the helper that adds missing vertices for this collection.
 */
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override IAddMissingVertices PrepareMissingVertices()
    {
        return new GeometryCollectionMissingVertices(this);
    }
}
