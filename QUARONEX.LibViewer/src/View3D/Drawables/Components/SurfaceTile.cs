/*
 * Builds a terrain tile's GPU resources from one surface level. It samples a window of the level's
 * first raster band, the tile plus an OVERLAP1 border, into a float height buffer, then records
 * which tile vertices hold data and their height range. From that it picks an index buffer and
 * uploads the heights as an R32 float texture. Results go into base-class state (mask, index
 * buffer, ownership, byte counts, readiness).
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using Vortice.DXGI;
using System;
using System.Collections;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    /// <summary>
    /// Keeps the typed level data so code handling this tile can reach the typed raster without
    /// casting.
    /// </summary>
    public class SurfaceTile<TPixelType, TBandData> : SurfaceTile
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        public readonly SurfaceLevelData<TPixelType, TBandData> LevelData;

        public SurfaceTile(View3DSession session, SurfaceLevelData<TPixelType, TBandData> levelData, int tileX, int tileY, int posX, int posY, int sizeX, int sizeY)
            : base(session, levelData, tileX, tileY, posX, posY, sizeX, sizeY)
        {
            LevelData = levelData;
        }

        /// <summary>
        /// Reads the tile's heights with an OVERLAP1 border (clamped at the raster edge; no data
        /// becomes NO_DATA_VALUE) into the height texture, records which vertices have data and
        /// the tile's own height range, and takes the index buffer: the shared full grid, one that
        /// leaves out cells without data, or a simplified mesh.
        /// </summary>
        protected override unsafe void CreateTileRes()
        {
            var raster = LevelData.DataRaster;
            var noData = raster.NoDataInfo;
            // Indexed as tx + ty * DATA_TEX_SIZE; after upload it is kept in dataTextureData, or
            // disposed if the tile turns out empty.
            var data = AlignedManagedMemoryBufferAllocator<float>.Align16.Allocate(DATA_TEX_SIZESQ);
            var heights = data.Memory.Span;
            var mask = new BitArray(SizeX * SizeY);
            // These inverted start values let zMin > zMax after the loop mean that no vertex was
            // valid.
            float zMin = float.MaxValue, zMax = float.MinValue;
            bool anyNoData = false;

            using (var pixels = raster[0].GetPixels())
            {
                int maxX = raster.Width - 1, maxY = raster.Height - 1;
                for (int ty = 0; ty < DATA_TEX_SIZE; ty++)
                {
                    // Reads past the raster edge repeat the edge row. For example, with PosY 0 and
                    // no data offset, the first OVERLAP1 rows all read row 0.
                    int y = Math.Clamp(LevelData.DataOffsetY + PosY - OVERLAP1 + ty, 0, maxY);
                    for (int tx = 0; tx < DATA_TEX_SIZE; tx++)
                    {
                        int x = Math.Clamp(LevelData.DataOffsetX + PosX - OVERLAP1 + tx, 0, maxX);
                        // The no-data value is compared after a cast to float, so a double no-data
                        // value matches the float sample read from the raster.
                        bool valid = pixels.TryGetFloat(x, y, out float z) && !(noData.HasNoDataValue && z == (float)noData.DoubleNoDataValue) && !float.IsNaN(z);
                        heights[tx + ty * DATA_TEX_SIZE] = valid ? z : NO_DATA_VALUE;

                        // Border texels map outside 0..SizeX-1 or 0..SizeY-1, so they feed the
                        // texture but never the mask or the height range.
                        int vx = tx - OVERLAP1, vy = ty - OVERLAP1;
                        if (vx >= 0 && vy >= 0 && vx < SizeX && vy < SizeY)
                        {
                            mask[vx + vy * SizeX] = valid;
                            if (valid)
                            {
                                zMin = Math.Min(zMin, z);
                                zMax = Math.Max(zMax, z);
                            }
                            else anyNoData = true;
                        }
                    }
                }
            }

            hasNoDataPixels = anyNoData;
            if (zMin > zMax)
            {
                // No vertex of the tile has data: nothing to draw.
                data.Dispose();
                isEmpty = true;
                IsReady = true;
                return;
            }
            // A null mask tells later code that every vertex has data.
            dataMask = anyNoData ? mask : null;

            var surface = LevelData.Surface;
            if (surface.SimplifyMesh)
            {
                // The simplifier takes a bool array, so the bit mask is copied out first.
                var hasData = new bool[SizeX * SizeY];
                mask.CopyTo(hasData, 0);
                // Tolerance grows with level. For example, 0.5 with exponent 1 at level 3 gives
                // 0.5 * 2^3 = 4, then capped by MaxSimplifyMeshTolerance when that is positive.
                float tolerance = surface.SimplifyMeshTolerance * MathF.Pow(2f, LevelData.Level * surface.SimplifyMeshToleranceExponent);
                if (surface.MaxSimplifyMeshTolerance > 0)
                    tolerance = Math.Min(tolerance, surface.MaxSimplifyMeshTolerance);
                // Inclusive texel bounds of the tile's own vertices, excluding the border.
                var tileExtent = new IndexExtent(OVERLAP1, OVERLAP1, OVERLAP1 + SizeX - 1, OVERLAP1 + SizeY - 1);
                // Edges that can meet a coarser tile keep all their vertices for the morph.
                PrepareMorphFlags morph = TileX % 2 == 0 ? PrepareMorphFlags.MinX : PrepareMorphFlags.MaxX;
                morph |= TileY % 2 == 0 ? PrepareMorphFlags.MinY : PrepareMorphFlags.MaxY;
                // Pins the span so the simplifier can read heights through a pointer while it is
                // constructed.
                fixed (float* pHeights = heights)
                    surfaceIB = new SurfaceIB(session, anyNoData ? hasData : null, pHeights, tileExtent, tolerance, morph);
                ownsSurfaceIB = true;
            }
            else if (anyNoData)
            {
                surfaceIB = new SurfaceIB(session, mask, SizeX, SizeY);
                ownsSurfaceIB = true;
            }
            else
            {
                // The shared full-grid buffer belongs to the session content, so this tile must
                // not dispose it or count its bytes.
                surfaceIB = session.Content.GetIndexBuffer(SizeX, SizeY);
                ownsSurfaceIB = false;
            }
            triCount = surfaceIB.triCnt;
            // Only owned buffers count. For example, 100 triangles give 100 * 3 * 2 = 600 bytes.
            sizeIndexBuffer = ownsSurfaceIB ? triCount * 3 * sizeof(ushort) : 0;

            int mipLevels = session.Config.CreateMipMaps ? DATA_TEX_MIPMAP_LEVELS : 1;
            dataTexture = TextureHelpers.createTexture2D(session.D3dDevice, heights, DATA_TEX_SIZE, DATA_TEX_SIZE, Format.R32_Float,
                new TextureOptions(mipLevels, TextureFlags.Nothing), out _);
            dataTextureData = data;

            computedOwnZMinMax = true;
            // Marks the range as computed from this tile's own vertices before passing it on.
            UpdateZMinMax(zMin, zMax, true);

            bytesLoaded = sizeTexture + sizeIndexBuffer;
            // The loaded bytes are reported to streaming so its budget sees this tile.
            session.Streaming.AddResourceLoadedBytes(bytesLoaded);
            // With an external texture, IsReady is not set here and stays for that texture's
            // loading.
            if (!hasExtTex)
                IsReady = true;
        }

    }
}
