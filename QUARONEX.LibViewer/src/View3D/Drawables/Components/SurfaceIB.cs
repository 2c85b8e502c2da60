/*
 * Builds Direct3D 11 index buffers of 16-bit indices that triangulate one surface tile's vertex
 * grid, whose rows are addressed with a stride of SurfaceTile.TILE_RENDER_SIZE whatever the tile's
 * own width. One constructor covers the whole sizeX by sizeY grid. One drops cells whose corners
 * lack data according to a mask. One takes its triangles from MeshSimplification and keeps a copy
 * of those indices. Each fills a temporary list from CreateIdxBuffer, derives triCnt from its
 * length and uploads it, and Dispose releases the GPU buffer and the kept copy.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibViewer.View3D.Drawables.Elevation.ElVis;
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vortice.Direct3D11;
using Vortice.DXGI;
using static System.Net.Mime.MediaTypeNames;
using PinnedSpan = QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public sealed class SurfaceIB : IDisposable
    {
        /// <summary>
        /// Left null by the masked and simplified constructors when they produce no triangles,
        /// which Dispose tolerates.
        /// </summary>
        public readonly IndexBuffer<ushort> ib;
        public readonly int triCnt;
        /// <summary>
        /// Set only by the simplified constructor, holding a 16-byte aligned copy of the uploaded
        /// indices.
        /// </summary>
        public IMemoryOwner<ushort> simplifiedIndices;

        /// <summary>
        /// Capacity is six indices, two triangles, per cell of a TILE_SIZE square.
        /// </summary>
        public static PinnedList<ushort> CreateIdxBuffer()
        {
            return PinnedList.CreateTemp<ushort>(SurfaceTile.TILE_SIZE*SurfaceTile.TILE_SIZE*6);
        }

        /// <summary>
        /// Packs both sizes into one int, e.g. sizeX 3 and sizeY 5 give 3*256+5 = 773; pairs stay
        /// distinct while sizeY is below 256.
        /// </summary>
        public static int getKey(int sizeX, int sizeY)
        { return sizeX * 256 + sizeY; }

        public SurfaceIB(ID3D11Device device, int sizeX, int sizeY)
        {
            using var idxBuffer = CreateIdxBuffer();
            var verticesXM1 = sizeX - 1;
            var verticesYM1 = sizeY - 1;
            // Each cell gets two triangles split along the diagonal from its (x, y+1) corner to
            // its (x+1, y) corner, so a sizeX by sizeY grid yields 2*(sizeX-1)*(sizeY-1)
            // triangles.
            for (int y = 0; y < verticesYM1; y++)
                for (int x = 0; x < verticesXM1; x++)
                {
                    idxBuffer.Add((ushort)(x + (y + 1) * SurfaceTile.TILE_RENDER_SIZE));
                    idxBuffer.Add((ushort)(x + 1 + y * SurfaceTile.TILE_RENDER_SIZE));
                    idxBuffer.Add((ushort)(x + y * SurfaceTile.TILE_RENDER_SIZE));
                    idxBuffer.Add((ushort)(x + 1 + y * SurfaceTile.TILE_RENDER_SIZE));
                    idxBuffer.Add((ushort)(x + (y + 1) * SurfaceTile.TILE_RENDER_SIZE));
                    idxBuffer.Add((ushort)(x + 1 + (y + 1) * SurfaceTile.TILE_RENDER_SIZE));
                }
            ib = IndexBuffer.New(device, idxBuffer.GetSpanUnsafe());
            triCnt = idxBuffer.Count / 3;
        }

        public SurfaceIB(View3DSession session, BitArray hasDataMask, int sizeX, int sizeY)
        {
            using var idxBuffer = CreateIdxBuffer();
            var verticesXM1 = sizeX - 1;
            var verticesYM1 = sizeY - 1;

            ushort idx00;
            ushort idx10;
            ushort idx11;
            ushort idx01;
            bool has00;
            bool has10;
            bool has01;
            bool has11;
            int dataCount;

            // With R = TILE_RENDER_SIZE, the cell at x=2, y=1 has idx00 = R+2, idx10 = R+3, idx01
            // = 2R+2 and idx11 = 2R+3.
            for (int y = 0; y < verticesYM1; y++)
            {
                idx00 = (ushort)(SurfaceTile.TILE_RENDER_SIZE * y);
                idx10 = (ushort)(1 + SurfaceTile.TILE_RENDER_SIZE * y);
                idx11 = (ushort)(1 + SurfaceTile.TILE_RENDER_SIZE * (y + 1));
                idx01 = (ushort)(SurfaceTile.TILE_RENDER_SIZE * (y + 1));
                // The mask uses sizeX as its row stride, unlike the vertex indices; the left
                // column's flags are read once per row and then carried along.
                has00 = hasDataMask[y * sizeX];
                has01 = hasDataMask[(y + 1) * sizeX];

                for (int x = 0; x < verticesXM1; x++)
                {
                    has10 = hasDataMask[x + 1 + y * sizeX];
                    has11 = hasDataMask[x + 1 + (y + 1) * sizeX];

                    dataCount = 0;
                    if (has00) dataCount++;
                    if (has10) dataCount++;
                    if (has11) dataCount++;
                    if (has01) dataCount++;

                    // Four corners with data use the same split as the full grid, three give the
                    // single triangle through them, and fewer skip the cell.
                    if (dataCount == 4)
                    {
                        idxBuffer.Add(idx01);
                        idxBuffer.Add(idx10);
                        idxBuffer.Add(idx00);
                        idxBuffer.Add(idx01);
                        idxBuffer.Add(idx11);
                        idxBuffer.Add(idx10);
                    }
                    else if (dataCount == 3)
                    {
                        if (!has00)
                        {
                            idxBuffer.Add(idx01);
                            idxBuffer.Add(idx11);
                            idxBuffer.Add(idx10);
                        }
                        else if (!has10)
                        {
                            idxBuffer.Add(idx01);
                            idxBuffer.Add(idx11);
                            idxBuffer.Add(idx00);
                        }
                        else if (!has11)
                        {
                            idxBuffer.Add(idx01);
                            idxBuffer.Add(idx10);
                            idxBuffer.Add(idx00);
                        }
                        else if (!has01)
                        {
                            idxBuffer.Add(idx11);
                            idxBuffer.Add(idx10);
                            idxBuffer.Add(idx00);
                        }
                    }
                    // else leave it out
                    idx00++;
                    idx10++;
                    idx11++;
                    idx01++;
                    has00 = has10;
                    has01 = has11;
                }
            }
            triCnt = idxBuffer.Count / 3;
            // A fully masked tile gets no GPU buffer.
            if (triCnt > 0)
                ib = IndexBuffer.New(session.D3dDevice, idxBuffer.GetSpanUnsafe());
        }

        public unsafe SurfaceIB(View3DSession session, bool[] hasDataMask, float* texCacheF, IndexExtent dataIndexExtent, float tolerance, PrepareMorphFlags prepareMorph)
        {
            using var idxBuffer = CreateIdxBuffer();
            using (MeshSimplification meshSimplification = new(PinnedSpan.PinnedAllocator.TempMemMode))
                meshSimplification.ComputeSimplification<float>(texCacheF, tolerance, hasDataMask, dataIndexExtent, idxBuffer, prepareMorph);

            triCnt = idxBuffer.Count / 3;
            if (triCnt > 0)
            {
                // The indices are copied out because idxBuffer is a temporary list disposed when
                // the constructor ends, while this copy lives until Dispose.
                simplifiedIndices = AlignedManagedMemoryBufferAllocator<ushort>.Align16.Allocate(idxBuffer.Count);

                var span = simplifiedIndices.Memory.Span;
                idxBuffer.GetSpanUnsafe().CopyTo(span);
                // The span is pinned only while the buffer is created from its address.
                fixed (ushort* pCube = &span.GetPinnableReference())
                    ib = new IndexBuffer<ushort>(session.D3dDevice, (nint)pCube, idxBuffer.Count);
            }
        }
        public void Dispose()
        {
            ib?.Dispose();
            simplifiedIndices?.Dispose();
        }
    }
}
