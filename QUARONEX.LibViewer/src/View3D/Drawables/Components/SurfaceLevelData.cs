/*
 * Binds a typed data raster to one surface level and creates that level's tiles, each covering a
 * window of the raster that starts at a multiple of SurfaceTile.TILE_SIZE and is clipped to the
 * level and raster extent.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Raster;
using System;
using System.Linq;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public class SurfaceLevelData<TPixelType, TBandData> : SurfaceLevelData
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        public readonly DataRaster<TPixelType, TBandData> DataRaster;

        public SurfaceLevelData(View3DSession session, SurfaceDrawable surface, int lvl, float resolution,
            RasterInformation levelInfo, Index2 levelDataOffset,
            int tileCntX, int tileCntY, DataRaster<TPixelType, TBandData> raster, bool disposeRaster)
            : base(session, surface, lvl, resolution, levelInfo, levelDataOffset, tileCntX, tileCntY, raster, disposeRaster)
        {
            DataRaster = raster;
            // The product is taken in long so large tile counts cannot overflow; above
            // VdbSurfaceService.MAX_TILES_IN_ARRAY tiles are kept in a dictionary, otherwise in an
            // array.
            if ((TileCntX * (long)TileCntY) > VdbSurfaceService.MAX_TILES_IN_ARRAY)
                Tiles = new DictionarySurfaceTileProvider(this);
            else Tiles = new ArraySurfaceTileProvider(this);
        }

        public override SurfaceTile CreateSurfaceTile(int x, int y)
        {
            // The usable extent is the level size clipped to what the raster holds beyond the data
            // offset.
            var maxXSize = Math.Min(LevelInfo.Width, DataRaster.Width - DataOffsetX);
            var maxYSize = Math.Min(LevelInfo.Height, DataRaster.Height - DataOffsetY);

            var posX = x * SurfaceTile.TILE_SIZE;
            var posY = y * SurfaceTile.TILE_SIZE;

            // Tiles span up to TILE_RENDER_SIZE samples but are cut short at the edge, e.g. with
            // 100 samples left from posX, sizeX is at most 100.
            var sizeX = Math.Min(SurfaceTile.TILE_RENDER_SIZE, maxXSize - posX);
            var sizeY = Math.Min(SurfaceTile.TILE_RENDER_SIZE, maxYSize - posY);

            var r = new SurfaceTile<TPixelType, TBandData>(session, this, x, y, posX, posY, sizeX, sizeY);
            r.SetExtTexture(true);
            return r;
        }
    }
}
