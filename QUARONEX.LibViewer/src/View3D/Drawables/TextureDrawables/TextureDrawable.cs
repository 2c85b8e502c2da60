/*
 * Base for drawables that supply per-tile textures to a SurfaceDrawable. Subclasses choose a
 * texture level offset and create each tile's Direct3D texture. The base turns that offset into
 * the tile's raster, converts cell-size ratios into level offsets and a map scale, and hands
 * texture rebuilding to the surface. Any RPC transform it holds is released on Dispose.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D11;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibViewer.View3D.Drawables.TextureDrawables
{
    public abstract class TextureDrawable : IDisposable, IEquatable<TextureDrawable>
    {
        /// <summary>
        /// These match the literals 22 and 10 that RenderedTextureDrawable's constructor uses to
        /// cap MaxTextureResolution.
        /// </summary>
        public const int ConstMaxTotalLevelCount = 22;
        public const int ConstMaxTextureResolution = 10;
        public RpcParameters RpcParameters { get; protected set; }
        public RpcTransform RpcTransform { get; protected set; }
        protected readonly SurfaceDrawable surface;
        public double Width { get; protected set; } = -1;
        public double Height { get; protected set; } = -1;
        public double LocalHeightOffset;
        protected double preferredRenderedCellSize;
        protected double? mapScale;
        public int MaxTextureResolution { get; protected set; }
        public int PreferredTextureResolution { get; protected set; }

        public Vector3 ToSatDirection { get; protected set; } = new Vector3(0, 0, 1);


        protected TextureDrawable(SurfaceDrawable surface)
        {
            this.surface = surface;
        }

        public static int DetermineSuggestDemLevelOffset(double demCellSize, double texCellSize)
        {
            // The ratio is halved or doubled until it lies in 0.85..1.7. For example, 5 / 1 steps
            // 5, 2.5, 1.25 and returns -2, while 0.2 / 1 steps 0.4, 0.8, 1.6 and returns 3.
            double quotient = texCellSize / demCellSize;
            int levelOffset = 0;
            while (quotient > 1.7)
            {
                quotient *= 0.5;
                levelOffset--;
            }
            while (quotient < 0.85)
            {
                quotient *= 2;
                levelOffset++;
            }
            return levelOffset;
        }

        public void UpdateMapScale()
        {
            // A non-positive preferred cell size leaves no scale, so GetMapScale then returns
            // null.
            if (preferredRenderedCellSize > 0)
            {
                double factor = surface.ActualFullLevelInfo.SpatRef != null && surface.ActualFullLevelInfo.SpatRef.IsGeographic()
                    ? 420263251.60921
                    : 3780; // next:that value is 12 times 315
                // For example, in a projected system SymbolScale 1 and cell size 2 give 3780 * 1 *
                // 2 = 7560.
                mapScale = factor * surface.Props.SymbolScale * preferredRenderedCellSize;
            }
            else
                mapScale = null;
        }

        public double? GetMapScale()
        {
            return mapScale;
        }

        public void RecreateTexture()
        {
            // The surface does the rebuilding and receives this drawable.
            surface.ReCreateExtTex2(this);
        }
        
        public virtual bool IsTopRpc => true;
        public virtual float RpcTextureBias => 0f;


        public abstract void SetPreferredRenderedCellSize(double?  fixedCellSize);
        public abstract ShaderResourceView<ID3D11Texture2D> CreateTexture(SurfaceTile tile, int texMipMapLevels, out Vector2 texOffset, out Vector2 texScale);
        /// <summary>
        /// This is a hook for subclasses to drop state tied to the level information. The base does
        /// nothing.
        /// </summary>
        public virtual void UpdateTextureInfo()
        {
        }

        public abstract int determineTexLevelOffset(int level);

        /// <summary>
        /// The raster the tile's texture is made on: the tile's texture extent in RGBA pixels,
        /// DATA_TEX_SIZE wide, doubled or halved per step of determineTexLevelOffset (8 to 2048).
        /// </summary>
        protected RasterInformation getTileTextureInfo(SurfaceTile tile)
        {
            // The offset is clamped to -5..3 before the shift, so no request goes past the size
            // bounds. Each cell spans the extent divided by the pixels per side, so an extent 512
            // wide at size 256 gives cells of 2.
            int levelOffset = MiscHelpers.Clamp(determineTexLevelOffset(tile.LevelData.Level), -5, 3);
            int size = levelOffset >= 0 ? SurfaceTile.DATA_TEX_SIZE << levelOffset : SurfaceTile.DATA_TEX_SIZE >> -levelOffset;
            var extent = tile.WorldTextureExtent;
            return new RasterInformation(size, size, RasterPixelType.PT_UCHAR, null, 4, extent.Min,
                new QUARONEX.LibGo.Vector.DVector2(extent.Width / size, extent.Height / size), surface.ActualFullLevelInfo.SpatRef);
        }
        public abstract bool Equals(TextureDrawable? other);

        public virtual void Dispose()
        {
            // The RPC transform is released only if one was set.
            this.RpcTransform?.Dispose();
        }
    }
}
