/*
 * Lazily computes the union of all child extents and caches it on first access.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override Extent Extent
    {
        get
        {
            // The cache is filled once and never cleared here, which relies on Geometries being
            // immutable.
            if (this.cachedExtent == null)
            {
                var extent = Extent.Empty;
                foreach (var geometry in Geometries)
                {
                    var gExtent = geometry.Extent;
                    // Union grows the extent that started as Extent.Empty.
                    extent.Union(in gExtent);
                }
                this.cachedExtent = new Cached<Extent>(extent);
            }
            return this.cachedExtent.Value;
        }
    }
}
