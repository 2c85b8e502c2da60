/*
 * Compares two collections structurally: same child count, same Z-awareness, and pairwise IsSame
 * on the children in order.
 */
namespace QUARONEX.LibGo.Vector;

partial class DGeometryCollection
{
    public override bool IsSame(DGeometry? other)
    {
        // A non-collection argument becomes null after the cast and so compares as different.
        return IsSameGeometryCollection(other as DGeometryCollection);
    }

    public bool IsSameGeometryCollection(DGeometryCollection? other)
    {
        // Reference identity short-circuits before the per-child walk.
        if (other == this) return true;
        if (other == null) return false;
        if (this.Geometries.Length != other.Geometries.Length) return false;
        if (IsZAware != other.IsZAware) return false;
        for (int i = 0; i < this.Geometries.Length; i++)
        {
            if (!this.Geometries[i].IsSame(other.Geometries[i])) return false;
        }
        return true;
    }
}
