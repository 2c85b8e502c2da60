// ReSharper disable once CheckNamespace

using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector.Helpers;

/// <summary>
/// Grid based spacial indexing of items with a single point like features.
/// </summary>
public class PointSpatialIndex<T> : BaseSpatialIndex<T>
{
    /// <summary>
    /// Offsets to the cell itself, its right neighbor, the one below and the one below-right, in
    /// row-major order.
    /// </summary>
    private readonly int[] neighborOffset;

    public PointSpatialIndex(Extent extent, int cellCount, double tolerance) :
        base(extent, cellCount, tolerance)
    {
        this.neighborOffset = new[] { 0, 1, this.CellCountX, this.CellCountX + 1 };
    }

    public void AddEntry(T entry, DVector2 pos)
    {
        var index = GetIndex(in pos);
        var idx = index.Y * CellCountX + index.X;
        var cell = this.cells[idx];
        if (cell == null)
        {
            cell = new List<T>(1);
            this.cells[idx] = cell;
        }

        cell.Add(entry);
    }

    /// <summary>
    /// Looks only at the 2x2 block starting at the point's cell. No bounds check is done, so a
    /// point in the last row or column relies on GetIndex and the cell array to keep baseIdx plus
    /// the offset in range.
    /// </summary>
    public IEnumerable<T> GetEntriesNear(DVector2 pos)
    {
        var index = this.GetIndex(in pos);
        var baseIdx = index.Y * CellCountX + index.X;
        foreach (var offset in neighborOffset)
        {
            var cell = this.cells[baseIdx + offset];
            if (cell is not null)
            {
                foreach (var t in cell)
                {
                    yield return t;
                }
            }
        }
    }

    public IEnumerable<T> GetEntriesInside(Extent extent)
    {
        var indexExtent = GetIndexExtentSafe(in extent);
        for (var by = indexExtent.Start.Y; by <= indexExtent.End.Y; by++)
        {
            for (var bx = indexExtent.Start.X; bx <= indexExtent.End.X; bx++)
            {
                var cell = this.cells[by * CellCountX + bx];
                if (cell != null)
                {
                    foreach (var t in cell)
                    {
                        yield return t;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The extent is a copy, so expanding it leaves the caller's value unchanged.
    /// </summary>
    public IEnumerable<T> GetEntriesInsideWithTolerance(Extent extent)
    {
        extent.Expand(this.Tolerance);
        return this.GetEntriesInside(extent);
    }

    // We don't need a `RemoveEntry()` which needs to know the exact pos of the entry, that would be additional Memory to keep it.
    // It anyway needs to know where to find 'T entry' to remove it, and it is then about the same effort to remove it by 'iterate to cell and iterate to T'.
}
