using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

public partial class Approximate3DTo2DTransform
{
    /// <summary>
    /// Samples the transform on a regular grid of startGrid points per axis over the box (its corners included) and
    /// doubles the points per axis, up to maxGrid, while the mean error of the table at the cell centres is above
    /// maxMeanReprojError.
    /// </summary>
    public static Approximate3DTo2DTransform Create(ProcessInfo processInfo, Func<DVector3, DVector2> transform, DBoundingBox bBox,
        Index3 startGrid, Index3 maxGrid, double maxMeanReprojError)
    {
        Index3 grid = startGrid;
        DVector3 size = bBox.Max - bBox.Min;
        while (true)
        {
            processInfo.ThrowIfCancellationRequested();
            DVector3 step = new(grid.X > 1 ? size.X / (grid.X - 1) : 0, grid.Y > 1 ? size.Y / (grid.Y - 1) : 0, grid.Z > 1 ? size.Z / (grid.Z - 1) : 0);
            DVector3 invStep = new(step.X > 0 ? 1 / step.X : 0, step.Y > 0 ? 1 / step.Y : 0, step.Z > 0 ? 1 / step.Z : 0);
            PinnedMemory3D<DVector2> lut = PinnedMemory3D.Create<DVector2>(grid, false);
            PinnedSpan3D<DVector2> span = lut.GetSpan3D();
            for (int z = 0; z < grid.Z; z++)
                for (int y = 0; y < grid.Y; y++)
                    for (int x = 0; x < grid.X; x++)
                        span.SetValueUnsafe(new Index3(x, y, z), transform(bBox.Min + step * new DVector3(x, y, z)));

            var result = new Approximate3DTo2DTransform(lut, bBox, invStep, DVector2.One, DVector2.Zero, true);
            double errorSum = 0;
            long count = 0;
            for (int z = 0; z < Math.Max(grid.Z - 1, 1); z++)
                for (int y = 0; y < Math.Max(grid.Y - 1, 1); y++)
                    for (int x = 0; x < Math.Max(grid.X - 1, 1); x++, count++)
                    {
                        DVector3 center = bBox.Min + step * new DVector3(x + 0.5, y + 0.5, z + 0.5);
                        errorSum += (result.Transform(center) - transform(center)).Length();
                    }

            bool atMax = grid.X >= maxGrid.X && grid.Y >= maxGrid.Y && grid.Z >= maxGrid.Z;
            if (errorSum / count <= maxMeanReprojError || atMax)
                return result;

            result.Dispose();
            grid = new Index3(Math.Min(grid.X * 2, maxGrid.X), Math.Min(grid.Y * 2, maxGrid.Y), Math.Min(grid.Z * 2, maxGrid.Z));
        }
    }

    /// <summary>
    /// Reads the table by trilinear interpolation between the grid points around the position (linear extrapolation
    /// outside the box), scaled by ResultScale and shifted by ResultShift.
    /// </summary>
    public DVector2 Transform(in DVector3 position)
    {
        PinnedSpan3D<DVector2> span = lut.GetSpan3D();
        DVector3 g = (position - BBox.Min) * InvStep;
        int x0 = Math.Clamp((int)Math.Floor(g.X), 0, Math.Max(span.Size.X - 2, 0)), x1 = Math.Min(x0 + 1, span.Size.X - 1);
        int y0 = Math.Clamp((int)Math.Floor(g.Y), 0, Math.Max(span.Size.Y - 2, 0)), y1 = Math.Min(y0 + 1, span.Size.Y - 1);
        int z0 = Math.Clamp((int)Math.Floor(g.Z), 0, Math.Max(span.Size.Z - 2, 0)), z1 = Math.Min(z0 + 1, span.Size.Z - 1);
        double fx = x1 > x0 ? g.X - x0 : 0, fy = y1 > y0 ? g.Y - y0 : 0, fz = z1 > z0 ? g.Z - z0 : 0;

        DVector2 lerp(DVector2 a, DVector2 b, double f) => a + (b - a) * f;
        DVector2 plane(int z) => lerp(
            lerp(span.GetValue(new Index3(x0, y0, z)), span.GetValue(new Index3(x1, y0, z)), fx),
            lerp(span.GetValue(new Index3(x0, y1, z)), span.GetValue(new Index3(x1, y1, z)), fx), fy);
        return lerp(plane(z0), plane(z1), fz) * ResultScale + ResultShift;
    }
}
