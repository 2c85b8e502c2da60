/*
 * Renders the map's layers into one texture per surface tile. Each tile gets a premultiplied GDI+
 * bitmap sized from its texture raster, with a DPI scaled from the preferred rendered cell size.
 * Background, foreground, labels and, if enabled, selections are drawn onto it, and it is uploaded
 * as a Direct3D 11 texture. Label placement is computed once and reused across tiles until a label
 * refresh or texture info update clears it. Map refresh events decide whether the surface must
 * rebuild the textures.
 */
using System;
using System.Buffers;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;
using Vortice.DXGI;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using System.Numerics;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Numerics;
using Vortice.Mathematics;
using QUARONEX.LibGo.Data;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;

namespace QUARONEX.LibViewer.View3D.Drawables.TextureDrawables
{
    public class RenderedTextureDrawable : TextureDrawable
    {
        /// <summary>
        /// These are the refresh kinds that invalidate rendered textures. The variant without
        /// Selection applies when the surface does not draw selections, so a selection-only refresh
        /// then leaves textures alone.
        /// </summary>
        public const MapRefresh MapRefreshFilterWoSelection = MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background;
        public const MapRefresh MapRefreshFilter = MapRefresh.Selection | MapRefresh.Labels | MapRefresh.Foreground | MapRefresh.Background;
        private readonly LayerTextureStates nodeCheckStates;
        private readonly WrappedLayerTextureStates wrappedLayerTextureStates;
        public WrappedLayerTextureStates WrappedLayerTextureStates => wrappedLayerTextureStates;
        /// <summary>
        /// Holds the label placement shared by all tiles. Null means the next CreateTexture call
        /// places labels again.
        /// </summary>
        private LabelManager labelManager;

        public RenderedTextureDrawable(SurfaceDrawable surface, LayerTextureStates nodeCheckStates, double preferredRenderedCellSize)
            : base(surface)
        {
            this.nodeCheckStates = nodeCheckStates;
            this.wrappedLayerTextureStates = new WrappedLayerTextureStates(this.nodeCheckStates);
            this.preferredRenderedCellSize = preferredRenderedCellSize;
            // The levels remaining below 22 are capped to 0..10. For example, a raster max level
            // of 15 gives 7.
            MaxTextureResolution = (22 - surface.RasterLevels.MaxLevel).Clamp(0, 10);

            // This is the level offset from the finest full-level cell size to the preferred cell
            // size, clamped to 0..MaxTextureResolution, so a negative suggestion becomes 0.
            PreferredTextureResolution = DetermineSuggestDemLevelOffset(surface.ActualFullLevelInfo.MinCellSize, preferredRenderedCellSize)
                .Clamp(0, MaxTextureResolution);
        }

        public override void SetPreferredRenderedCellSize(double? fixedCellSize)
        {
            UpdateMapScale();
        }

        public override int determineTexLevelOffset(int level)
        {
            // Zero keeps each tile's raster at SurfaceTile.DATA_TEX_SIZE pixels per side in
            // getTileTextureInfo.
            return 0;
        }

        public void MapRefreshedEvent(MapRefresh mapRefresh)
        {
            // Discarding the manager forces labels to be placed again on the next tile.
            if (labelManager != null && (mapRefresh & MapRefresh.Labels) != 0)
            {
                labelManager = null;
            }

            if ((mapRefresh & (surface.Props.DrawSelections ? MapRefreshFilter : MapRefreshFilterWoSelection)) != 0)
            {
                RecreateTexture();
            }
        }

        public override void UpdateTextureInfo()
        {
            // Label placement depends on the level information, so it is dropped before the base
            // update.
            this.labelManager = null;
            base.UpdateTextureInfo();
        }

        public override ShaderResourceView<ID3D11Texture2D> CreateTexture(SurfaceTile tile, int texMipMapLevels,
            out Vector2 texOffset, out Vector2 texScale)
        {
            var session = surface.Session;
            var texInfo = getTileTextureInfo(tile);
            texOffset = new Vector2(0, 0);
            texScale = new Vector2(1, 1);

            // The DPI rises as the tile's cells shrink, so a symbol covers the same ground
            // distance at every tile resolution.
            float dpi = getRenderedDpi(texInfo.CellSize.X);

            var drawingInfo = new DrawMapInfo(texInfo, surface.ActualFullLevelInfo.Extent, dpi, false);

            using var bmp = new Bitmap(drawingInfo.Width, drawingInfo.Height, PixelFormat.Format32bppPArgb);
            
            var gfx = Graphics.FromImage(bmp);

            gfx.Clear(Color.Transparent);
            
            gfx.FillRectangle(Brushes.White, 0, 0, 1, 1);
            gfx.FillRectangle(Brushes.Transparent, 0, 0, 1, 1);

            var renderer = session.Main.RenderingCore.StartRendering(SymbolCacheInstance.DefaultSymbolCacheInstance, gfx, true,
                RendererFlag.RenderHybrid
            );

            // Drawing order matters, because each later pass paints over the earlier ones.
            session.Main.RootLayer.DrawBgGraphicsWrapped(wrappedLayerTextureStates, drawingInfo, renderer);
            session.Main.RootLayer.DrawFgGraphicsWrapped(wrappedLayerTextureStates, drawingInfo, renderer);

            var labelManager = this.labelManager;
            // Placement runs over getRenderedTextureInfo, which covers the whole best shown level
            // rather than this tile, so every tile draws from one consistent placement.
            if (labelManager == null)
            {
                var fullRenderedTextureInfo = getRenderedTextureInfo();
                this.labelManager = labelManager = new LabelManager(renderer.CacheInstance, fullRenderedTextureInfo, renderer.Flags,
                    session.Main.ViewingSettings.GetLabelManagerMode(), session.Main.ViewingSettings.LabelShiftStepSize,
                    session.Main.ViewingSettings.GetPossibleLabelShifts());

                session.Main.RootLayer.PlaceLabels(wrappedLayerTextureStates, labelManager);
            }
            labelManager.DrawLabels(drawingInfo, renderer);
            
            // Selections are drawn only when the props ask for them, matching the filter chosen in
            // MapRefreshedEvent.
            if (surface.Props.DrawSelections)
            {
                session.Main.RootLayer.DrawSelections(wrappedLayerTextureStates, drawingInfo, renderer);
            }

            renderer.Dispose();

            // Compression is allowed only when the session config enables it.
            return TextureHelpers.createTexture2D(session.D3dDevice, bmp,
                new TextureOptions(
                    texMipMapLevels,
                    TextureFlags.Shared
                    | (surface.Session.Config.CompressSurfaceTextures ? TextureFlags.CompressionAllowed : TextureFlags.Nothing),
                    0.1f),
                out _);
        }

        private float getRenderedDpi(double cellSizeX)
        {
            // For example, SymbolScale 1, preferred cell size 2 and tile cell size 0.5 give 1 * 96
            // * 4 = 384 dpi.
            return surface.Props.SymbolScale * 96f * (float)(preferredRenderedCellSize / cellSizeX);
        }

        public DrawMapInfo getRenderedTextureInfo()
        {
            var levelInfo = surface.Levels[surface.BestShownLevel].LevelInfo;
            float dpi = getRenderedDpi(levelInfo.CellSize.X);

            return new DrawMapInfo(levelInfo.Width, levelInfo.Height, levelInfo.Origin, levelInfo.CellSize, levelInfo.SpatRef, dpi);
        }

        public override bool Equals(TextureDrawable? other)
        {
            if (!(other is RenderedTextureDrawable t))
                return false;

            // Label state is ignored. Two drawables are equal when their node check states compare
            // equal with == and their preferred cell sizes match.
            return nodeCheckStates == t.nodeCheckStates
                   && preferredRenderedCellSize == t.preferredRenderedCellSize;
        }
    }
}
