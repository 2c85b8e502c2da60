using System;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    /// <summary>
    /// Simplifies the triangle mesh of one surface tile: the tile's quad is split in four until the
    /// heights inside a quad differ from the plane through its corners by at most the tolerance and
    /// all its cells have data. Each kept quad is drawn as a fan over every vertex that a kept quad
    /// has on its border, so quads of different sizes meet without cracks.
    /// </summary>
    public sealed unsafe class MeshSimplification : IDisposable
    {
        private readonly PinnedAllocatorMode mode;
        private PinnedData? usedVertices;
        private PinnedList<int>? quads;

        public MeshSimplification(PinnedAllocatorMode mode)
        {
            this.mode = mode;
        }

        /// <summary>
        /// heights holds the tile's height texture (row stride SurfaceTile.DATA_TEX_SIZE) and
        /// dataIndexExtent the tile's vertices in it, hasDataMask one flag per
        /// tile vertex (row stride = tile width) or null when every vertex has data. The indices
        /// address the tile vertices with a row stride of SurfaceTile.TILE_RENDER_SIZE. Edges named
        /// in prepareMorph keep all their vertices, so that they can be morphed to the parent tile.
        /// </summary>
        public void ComputeSimplification<T>(T* heights, float tolerance, bool[]? hasDataMask, IndexExtent dataIndexExtent,
            PinnedList<ushort> idxBuffer, PrepareMorphFlags prepareMorph) where T : unmanaged, INumber<T>
        {
            int sizeX = dataIndexExtent.Width;
            int sizeY = dataIndexExtent.Height;
            if (sizeX < 2 || sizeY < 2)
                return;
            int stride = SurfaceTile.DATA_TEX_SIZE;
            T* origin = heights + dataIndexExtent.Start.X + (long)dataIndexExtent.Start.Y * stride;

            usedVertices?.Dispose();
            usedVertices = PinnedAllocator.Allocate<byte>((long)sizeX * sizeY, true, mode);
            byte* used = (byte*)usedVertices.Pointer;
            quads?.Dispose();
            quads = new PinnedList<int>(256, mode);

            splitQuad(origin, stride, hasDataMask, sizeX, tolerance, 0, 0, sizeX - 1, sizeY - 1, used);

            // Morphed edges keep every vertex.
            if ((prepareMorph & PrepareMorphFlags.MinX) != 0) for (int y = 0; y < sizeY; y++) used[y * sizeX] = 1;
            if ((prepareMorph & PrepareMorphFlags.MaxX) != 0) for (int y = 0; y < sizeY; y++) used[sizeX - 1 + y * sizeX] = 1;
            if ((prepareMorph & PrepareMorphFlags.MinY) != 0) for (int x = 0; x < sizeX; x++) used[x] = 1;
            if ((prepareMorph & PrepareMorphFlags.MaxY) != 0) for (int x = 0; x < sizeX; x++) used[x + (sizeY - 1) * sizeX] = 1;

            var q = quads.GetSpanUnsafe();
            for (int i = 0; i < q.Length; i += 4)
                addQuad(q[i], q[i + 1], q[i + 2], q[i + 3], sizeX, hasDataMask, used, idxBuffer);
        }

        private void splitQuad<T>(T* origin, int stride, bool[]? hasDataMask, int sizeX, float tolerance,
            int x0, int y0, int x1, int y1, byte* used) where T : unmanaged, INumber<T>
        {
            bool single = x1 - x0 == 1 && y1 - y0 == 1;
            if (single || fits(origin, stride, hasDataMask, sizeX, tolerance, x0, y0, x1, y1))
            {
                quads!.Add(x0); quads.Add(y0); quads.Add(x1); quads.Add(y1);
                used[x0 + y0 * sizeX] = used[x1 + y0 * sizeX] = used[x0 + y1 * sizeX] = used[x1 + y1 * sizeX] = 1;
                return;
            }
            // Splits across the longer sides only, so a one cell wide strip is halved lengthwise.
            int xm = x1 - x0 > 1 ? (x0 + x1) / 2 : x1;
            int ym = y1 - y0 > 1 ? (y0 + y1) / 2 : y1;
            splitQuad(origin, stride, hasDataMask, sizeX, tolerance, x0, y0, xm, ym, used);
            if (xm < x1) splitQuad(origin, stride, hasDataMask, sizeX, tolerance, xm, y0, x1, ym, used);
            if (ym < y1) splitQuad(origin, stride, hasDataMask, sizeX, tolerance, x0, ym, xm, y1, used);
            if (xm < x1 && ym < y1) splitQuad(origin, stride, hasDataMask, sizeX, tolerance, xm, ym, x1, y1, used);
        }

        private static bool fits<T>(T* origin, int stride, bool[]? hasDataMask, int sizeX, float tolerance,
            int x0, int y0, int x1, int y1) where T : unmanaged, INumber<T>
        {
            float z00 = float.CreateTruncating(origin[x0 + (long)y0 * stride]);
            float z10 = float.CreateTruncating(origin[x1 + (long)y0 * stride]);
            float z01 = float.CreateTruncating(origin[x0 + (long)y1 * stride]);
            float z11 = float.CreateTruncating(origin[x1 + (long)y1 * stride]);
            float w = x1 - x0, h = y1 - y0;
            for (int y = y0; y <= y1; y++)
            {
                float v = (y - y0) / h;
                for (int x = x0; x <= x1; x++)
                {
                    if (hasDataMask != null && !hasDataMask[x + y * sizeX])
                        return false;
                    float u = (x - x0) / w;
                    float plane = (z00 * (1 - u) + z10 * u) * (1 - v) + (z01 * (1 - u) + z11 * u) * v;
                    if (MathF.Abs(float.CreateTruncating(origin[x + (long)y * stride]) - plane) > tolerance)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the fan from the quad's first corner over its used border vertices, walked down the
        /// left edge, along the bottom, up the right edge and back along the top (the winding of
        /// SurfaceIB). A one cell quad missing one corner's data gives the triangle of the other three.
        /// </summary>
        private static void addQuad(int x0, int y0, int x1, int y1, int sizeX, bool[]? hasDataMask, byte* used, PinnedList<ushort> idxBuffer)
        {
            if (hasDataMask != null && x1 - x0 == 1 && y1 - y0 == 1)
            {
                bool has00 = hasDataMask[x0 + y0 * sizeX], has10 = hasDataMask[x1 + y0 * sizeX];
                bool has01 = hasDataMask[x0 + y1 * sizeX], has11 = hasDataMask[x1 + y1 * sizeX];
                int count = (has00 ? 1 : 0) + (has10 ? 1 : 0) + (has01 ? 1 : 0) + (has11 ? 1 : 0);
                if (count < 3)
                    return;
                if (count == 3)
                {
                    if (!has00) addTri(idxBuffer, x0, y1, x1, y1, x1, y0);
                    else if (!has10) addTri(idxBuffer, x0, y1, x1, y1, x0, y0);
                    else if (!has11) addTri(idxBuffer, x0, y1, x1, y0, x0, y0);
                    else addTri(idxBuffer, x1, y1, x1, y0, x0, y0);
                    return;
                }
            }

            // The walk starts at the first vertex after the fan corner; triangles along the two
            // edges at the corner are vertical in 3D and close the gap to a finer neighbour there.
            int px = x0, py = y0 + 1;
            while (py < y1 && used[x0 + py * sizeX] == 0) py++;
            for (int y = py + 1; y <= y1; y++)
                if (y == y1 || used[x0 + y * sizeX] != 0) { addTri(idxBuffer, x0, y0, px, py, x0, y); py = y; }
            for (int x = x0 + 1; x <= x1; x++)
                if (x == x1 || used[x + y1 * sizeX] != 0) { addTri(idxBuffer, x0, y0, px, py, x, y1); px = x; py = y1; }
            for (int y = y1 - 1; y >= y0; y--)
                if (y == y0 || used[x1 + y * sizeX] != 0) { addTri(idxBuffer, x0, y0, px, py, x1, y); px = x1; py = y; }
            for (int x = x1 - 1; x > x0; x--)
                if (used[x + y0 * sizeX] != 0) { addTri(idxBuffer, x0, y0, px, py, x, y0); px = x; py = y0; }
        }

        private static void addTri(PinnedList<ushort> idxBuffer, int ax, int ay, int bx, int by, int cx, int cy)
        {
            idxBuffer.Add((ushort)(ax + ay * SurfaceTile.TILE_RENDER_SIZE));
            idxBuffer.Add((ushort)(bx + by * SurfaceTile.TILE_RENDER_SIZE));
            idxBuffer.Add((ushort)(cx + cy * SurfaceTile.TILE_RENDER_SIZE));
        }

        public void Dispose()
        {
            usedVertices?.Dispose();
            usedVertices = null;
            quads?.Dispose();
            quads = null;
        }
    }
}
