/*
 * Drapes one raster layer onto the DEM surface as a texture. It holds two shared level usages for
 * the layer, one raw and one projected. These are taken in the constructor, retaken by
 * UpdateTextureInfo and released on Dispose. For RPC rasters, the constructor maps the surface
 * corners through the RPC model to raster pixel coordinates to derive the resolution offset; other
 * rasters use their projected cell size. Tile textures come from CreateTexture (ortho) or
 * CreateRpcTexture. Cache removal events recreate the texture on the view form's thread. Equality
 * by layer lets SurfaceDrawableMosaic tell whether a texture list changed.
 */
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;

public class RasterTextureDrawable : TextureDrawable
{
    public RasterLayer RasterLayer { get; }

    /// <summary>
    /// Raw levels feed both texture builders; projected levels supply cell size and extent for
    /// non-RPC rasters.
    /// </summary>
    private SharedUsage<ManagedRasterLevels> rasterLevelsUsage;
    private SharedUsage<ManagedRasterLevels> projectedLevelsUsage;

    /// <summary>
    /// Map-space extent of the raster; stays empty when projecting the RPC extent fails.
    /// </summary>
    public Extent RasterExtent;

    public RasterTextureDrawable(SurfaceDrawable surface, RasterLayer rasterLayer) : base(surface)
    {
        RasterLayer = rasterLayer;

        // check whether RPC is present
        RasterLayer.CheckRpcDem(null);

        // Removed again in Dispose.
        RasterLayer.LayerCacheRemovedEvent += rasterLayer_LayerCacheRemovedEvent;

        rasterLevelsUsage = RasterLayer.GetRasterLevelsUsageOffer()
            .Take();
        projectedLevelsUsage = RasterLayer.GetProjectedLevelsUsageOffer()
            .Take();

        var fullRasterInfo = rasterLevelsUsage.Resource.FullRasterInfo;
        RpcParameters = fullRasterInfo.RpcParameters;
        Width = fullRasterInfo.Width;
        Height = fullRasterInfo.Height;

        ToSatDirection = RasterLayer.GetToSatDirection();

        if (RpcParameters != null)
        {
            RpcTransform = new RpcTransform(fullRasterInfo, RpcParameters);

            var actualDemLevelInfo = surface.ActualFullLevelInfo;
            // The scale factor below assumes square surface cells.
            Debug.Assert(actualDemLevelInfo.CellSize.X == actualDemLevelInfo.CellSize.Y);

            // Corners move to WGS84 only when a transform exists; otherwise they are used as they
            // are.
            var demCorners = actualDemLevelInfo.Extent.getCorners();
            var to84Trans = RasterLayer.Main.ToWgs84Transform;
            if (to84Trans != null)
            {
                for (var i = 0; i < demCorners.Length; i++)
                {
                    demCorners[i] = to84Trans.Transform(demCorners[i]);
                }
            }

            // Bounding box of the four corners in raster file coordinates, rounded to integers,
            // with a default height passed to the RPC model.
            var cornerIndexExtent = IndexExtent.Empty;
            foreach (var demCorner in demCorners)
            {
                RpcTransform.transformToFileCoord(demCorner.X, demCorner.Y, default, out var fileCoordX,
                    out var fileCoordY);
                cornerIndexExtent.Include(QUARONEX.LibGo.Helpers.Round.Int(fileCoordX),
                    QUARONEX.LibGo.Helpers.Round.Int(fileCoordY));
            }

            // Map units per raster pixel, taking the smaller axis; e.g. a 1000-wide extent
            // spanning 500 pixels gives 2, and an 800-high extent spanning 200 pixels gives 4, so
            // 2 is used.
            var toRpcFac = Math.Min(actualDemLevelInfo.Extent.Width / cornerIndexExtent.Width,
                actualDemLevelInfo.Extent.Height / cornerIndexExtent.Height);

            MaxTextureResolution = DetermineSuggestDemLevelOffset(actualDemLevelInfo.MinCellSize, toRpcFac);

            try
            {
                RasterExtent =
                    RasterLayer.RpcExtent.ProjectExtent(RasterLayer.Main.FromWgs84Transform);
            }
            catch (Exception ex)
            {
                RasterExtent = Extent.Empty;
                GlobalLog.LogWarning(ex);
            }
        }
        else
        {
            MaxTextureResolution = DetermineSuggestDemLevelOffset(surface.ActualFullLevelInfo.MinCellSize,
                projectedLevelsUsage.Resource.FullRasterInfo.MinCellSize);

            RasterExtent = projectedLevelsUsage.Resource.FullRasterInfo.Extent;

            // RPC rasters leave the preferred cell size unchanged here.
            preferredRenderedCellSize = projectedLevelsUsage.Resource.FullRasterInfo.CellSize.X;
        }

        // A negative offset is stored as 0 for the preferred resolution.
        PreferredTextureResolution = MaxTextureResolution > 0 ? MaxTextureResolution : 0;
    }

    /// <summary>
    /// A fixed size wins; otherwise RPC rasters use 0 and others use their projected X cell size.
    /// The map scale is updated in every case.
    /// </summary>
    public override void SetPreferredRenderedCellSize(double? fixedCellSize)
    {
        if (fixedCellSize.HasValue)
        {
            preferredRenderedCellSize = fixedCellSize.Value;
        }
        else if (RpcParameters != null)
        {
            preferredRenderedCellSize = 0;
        }
        else
        {
            preferredRenderedCellSize = projectedLevelsUsage.Resource.FullRasterInfo.CellSize.X;
        }

        UpdateMapScale();
    }

    /// <summary>
    /// The result never exceeds 0; e.g. MaxTextureResolution 2, ActualDemLevelOffset 5 and level 1
    /// give -2, while level 4 gives min(0, 1) = 0.
    /// </summary>
    public override int determineTexLevelOffset(int level)
    {
        return Math.Min(0, MaxTextureResolution - surface.ActualDemLevelOffset + level);
    }

    /// <summary>
    /// Ignored for layers with no parent node. Off the form's thread, the work is queued with
    /// BeginInvoke and runs later.
    /// </summary>
    private void rasterLayer_LayerCacheRemovedEvent(RasterLayer layer)
    {
        if (layer.ParentNode != null)
        {
            if (surface.Session.View3DForm.InvokeRequired)
            {
                surface.Session.View3DForm.BeginInvoke(
                    new Action<RasterLayer>(rasterLayer_LayerCacheRemovedEventInternal), layer);
                return;
            }

            rasterLayer_LayerCacheRemovedEventInternal(layer);
        }
    }

    /// <summary>
    /// RPC info is refreshed on the surface before the texture is recreated, then a render is
    /// requested.
    /// </summary>
    private void rasterLayer_LayerCacheRemovedEventInternal(RasterLayer layer)
    {
        if (RpcParameters != null)
        {
            surface.UpdateRpcInfo();
        }

        RecreateTexture();
        surface.Session.Viewer.RequestRender();
    }

    /// <summary>
    /// The scratch image is disposed when the method returns. An empty result yields a 1x1
    /// transparent texture, so callers always receive a view.
    /// </summary>
    public override ShaderResourceView<ID3D11Texture2D> CreateTexture(SurfaceTile tile, int texMipMapLevels,
        out Vector2 texOffset, out Vector2 texScale)
    {
        var rasterLayer = RasterLayer;

        var tileRasterIndexInfo = getTileTextureInfo(tile);

        View3DSession session = surface.Session;

        using var scratchImage = RasterTextureCreation.CreateOrthoTexture(rasterLayer,
            projectedLevelsUsage.Resource, rasterLevelsUsage.Resource, 
            session.Config.MaxTexSize,
            tileRasterIndexInfo, mapScale, false, out texOffset, out texScale);

        // Unordered access is always allowed; compression with sRGB is added only when surface
        // compression is configured.
        return scratchImage == null
            ? TextureHelpers.createTransparentTexture2D(session.D3dDevice, 1, 1)
            : TextureHelpers.createTexture2D(session.D3dDevice, scratchImage,
                new(
                    texMipMapLevels,
                    QUARONEX.LibGo.Data.DirectXTex.TextureFlags.AllowUnorderedAccess |
                    (session.Config.CompressSurfaceTextures
                        ? QUARONEX.LibGo.Data.DirectXTex.TextureFlags.CompressionAllowed |
                          QUARONEX.LibGo.Data.DirectXTex.TextureFlags.SrgbInCompression
                        : QUARONEX.LibGo.Data.DirectXTex.TextureFlags.Nothing),
                    compressionAlphaThreshold: 0.1f), out _, out _, out _);
    }

    /// <summary>
    /// Works on raster index extents at the given level and returns its texture transform through
    /// texTrans. The mip level count comes from config rather than from the caller.
    /// </summary>
    public ShaderResourceView<ID3D11Texture2D> CreateRpcTexture(IndexExtent indexExtent, int level, out Vector4 texTrans)
    {
        View3DSession session = surface.Session;
        using var scratchImage = RasterTextureCreation.CreateRpcTexture(RasterLayer, 
                rasterLevelsUsage.Resource, session.Config.MaxTexSize, indexExtent, 
                3, false, level, out texTrans);

        return scratchImage == null
            ? TextureHelpers.createTransparentTexture2D(session.D3dDevice, 1, 1) 
            : TextureHelpers.createTexture2D(session.D3dDevice, scratchImage,
                new(
                    session.Config.CreateMipMaps ? 0 : 1,
                    QUARONEX.LibGo.Data.DirectXTex.TextureFlags.AllowUnorderedAccess |
                    (session.Config.CompressSurfaceTextures
                        ? QUARONEX.LibGo.Data.DirectXTex.TextureFlags.CompressionAllowed |
                          QUARONEX.LibGo.Data.DirectXTex.TextureFlags.SrgbInCompression
                        : QUARONEX.LibGo.Data.DirectXTex.TextureFlags.Nothing),
                    compressionAlphaThreshold: 0.1f), out _, out _, out _);
    }

    public override bool IsTopRpc => RasterLayer.IsTopRpc;
    public override float RpcTextureBias => RasterLayer.RpcTextureBias;

    /// <summary>
    /// Old usages are released before new ones are taken, so at most one pair is held.
    /// </summary>
    public override void UpdateTextureInfo()
    {
        MiscHelpers.Dispose(ref rasterLevelsUsage);
        MiscHelpers.Dispose(ref projectedLevelsUsage);

        rasterLevelsUsage = RasterLayer.GetRasterLevelsUsageOffer().Take();
        projectedLevelsUsage = RasterLayer.GetProjectedLevelsUsageOffer().Take();
    }

    /// <summary>
    /// Base cleanup runs first, then the event is removed and both usages are released.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        RasterLayer.LayerCacheRemovedEvent -= rasterLayer_LayerCacheRemovedEvent;

        MiscHelpers.Dispose(ref rasterLevelsUsage);
        MiscHelpers.Dispose(ref projectedLevelsUsage);
    }

    /// <summary>
    /// Only another raster texture for the same layer (compared with ==) is equal; any other
    /// texture type never is.
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public override bool Equals(TextureDrawable other)
    {
        return other is QUARONEX.LibViewer.View3D.Drawables.TextureDrawables.RasterTextureDrawable castOther &&
               castOther.RasterLayer == RasterLayer;
    }
}
