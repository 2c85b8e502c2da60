using System;

namespace QUARONEX.LibGo.Drawing.Vector;

public partial class DrawMapInfo
{
    /// <summary>
    /// Same pixel grid (size, origin, cell size, spatial reference), full extent and DPI.
    /// </summary>
    public bool Equals(DrawMapInfo other)
    {
        if (ReferenceEquals(this, other))
            return true;
        return other is not null && Width == other.Width && Height == other.Height &&
            Origin.Equals(other.Origin) && CellSize.Equals(other.CellSize) && Equals(SpatRef, other.SpatRef) &&
            FullExtent.Equals(other.FullExtent) && DPI == other.DPI && AllowAreaOfViewStretch == other.AllowAreaOfViewStretch;
    }

    public override int GetHashCode() => HashCode.Combine(Width, Height, Origin, CellSize, DPI);
}
