/*
 * Builds the 3D terrain surface from the raster layers marked as DEM that are currently rendered,
 * and attaches texture drawables from the layers checked for texturing. CheckDem drives all of
 * this and consumes dirty flags: SetCheckDemLayers and SetCheckTextureLayers set them, and the
 * settings events set them in forced mode. When the DEM set changes, the surface is rebuilt. When
 * only the texture set changes, the textures are swapped. Otherwise only the texture cell size
 * clamp is rechecked. Surface replacement and disposal run between TerminateLoading and
 * ResumeLoading on the session's streaming. Rendering, priorities and map refreshes are forwarded
 * to the current surface and its rendered texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Vector;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector.Helpers;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Drawables;

public partial class SurfaceDrawableMosaic : IDXResourceContainer, IDisposable
{
    private readonly MapViewerManager Main;
    private readonly SurfaceProps demProps;
    /// <summary>
    /// DEM layers the current surface was built from, in reversed Main.RasterLayers order; null
    /// means not yet computed or disposed, which forces a rebuild on the next CheckDem.
    /// </summary>
    private List<RasterLayer> usedDems;
    /// <summary>
    /// Texture drawables currently set on demSurface; null forces the texture phase of CheckDem to
    /// recompute even if no flag is set.
    /// </summary>
    private List<TextureDrawable> usedTextures;
    private SurfaceDrawable demSurface;

    public SurfaceDrawable DemSurface => demSurface;
    /// <summary>
    /// Taken from the surface after each texture change; only used to forward map refresh events.
    /// </summary>
    private RenderedTextureDrawable renderedTexture;

    /// <summary>
    /// Dirty flags start true so the first CheckDem builds everything; the Forced variants make
    /// CheckDem rebuild even when the recomputed layer set equals the current one.
    /// </summary>
    private bool checkDemLayers = true;
    private bool checkDemLayersForced = true;
    private bool checkTextureLayers = true;
    private bool checkTextureLayersForced = true;

    /// <summary>
    /// Recursive walk that skips an unchecked layer together with its whole subtree. RPC rasters
    /// are collected separately, tested by their RPC extent projected from WGS84 into the map.
    /// Other rasters are tested by their projected extent and need a positive width and height of
    /// overlap. Non-raster layers need only a non-empty intersection.
    /// </summary>
    private static void GetLayersRelevantForSurfaceTexture(BaseLayer layer, LayerTextureStates checkStates, in Extent surfaceExtent, List<RasterLayer> rpcRasterLayers, List<BaseLayer> otherLayers)
    {
        if (!checkStates.IsChecked(layer)) return;

        if (layer is GroupLayer or GraphicsGroupLayer)
        {
            foreach (var subnode in layer.SubNodes)
            {
                GetLayersRelevantForSurfaceTexture(subnode, checkStates, surfaceExtent, rpcRasterLayers, otherLayers);
            }
        }
        else if (layer is RasterLayer rasterLayer)
        {
            // Rasters without projected levels are skipped, including RPC ones.
            if (rasterLayer.ProjectedLevels == null) return;

            if (rasterLayer.RasterLevels.FullRasterInfo.RpcParameters != null)
            {
                try
                {
                    Extent projRasterExtent = rasterLayer.RpcExtent.ProjectExtent(rasterLayer.Main.FromWgs84Transform);
                    Extent intersection = Extent.Intersect(ref projRasterExtent, in surfaceExtent);
                    if (intersection.Width > 0 && intersection.Height > 0)
                    {
                        rpcRasterLayers.Add(rasterLayer);
                    }
                }
                catch (Exception e)
                {
                    // A projection failure only logs a warning and leaves this layer out of both
                    // lists.
                    GlobalLog.LogWarning(e);
                }
            }
            else
            {
                Extent projRasterExtent = rasterLayer.ProjectedLevels.FullRasterInfo.Extent;
                Extent intersection = Extent.Intersect(ref projRasterExtent, in surfaceExtent);
                if (intersection.Width > 0 && intersection.Height > 0)
                {
                    otherLayers.Add(rasterLayer);
                }
            }
        }
        else
        {
            Extent layerMapExtent = layer.GetMapExtent(checkStates);
            Extent intersection = Extent.Intersect(ref layerMapExtent, in surfaceExtent);

            if (!intersection.isEmpty)
            {
                otherLayers.Add(layer);
            }
        }
    }

    /// <summary>
    /// Order-sensitive, by reference; a null list always counts as different, so the first
    /// comparison after a reset triggers a rebuild.
    /// </summary>
    private static bool AreDifferent(List<RasterLayer> a, List<RasterLayer> b)
    {
        if (a == null || b == null || a.Count != b.Count) return true;
        for (int i = 0; i < a.Count; i++)
        {
            if (!ReferenceEquals(a[i], b[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses TextureDrawable.Equals, which for raster textures compares their layer, so fresh
    /// drawables for the same layers in the same order count as unchanged.
    /// </summary>
    private static bool AreDifferent(List<TextureDrawable> a, List<TextureDrawable> b)
    {
        if (a == null || b == null || a.Count != b.Count) return true;
        for (int i = 0; i < a.Count; i++)
        {
            if (!a[i].Equals(b[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// New texture drawables for the surface from the layers checked for textures that overlap
    /// it: one per RPC raster, in tree order, then one rendered texture for all other layers when
    /// there are any.
    /// </summary>
    private List<TextureDrawable> getNewTextureDrawables(SurfaceDrawable surface)
    {
        var states = Main.View3dExtension.Session.TextureNodeStates;
        var rpcRasterLayers = new List<RasterLayer>();
        var otherLayers = new List<BaseLayer>();
        GetLayersRelevantForSurfaceTexture(Main.RootLayer, states, surface.ActualFullLevelInfo.Extent, rpcRasterLayers, otherLayers);

        // One extra slot for the rendered texture.
        var textures = new List<TextureDrawable>(rpcRasterLayers.Count + 1);
        foreach (var rasterLayer in rpcRasterLayers)
        {
            textures.Add(new RasterTextureDrawable(surface, rasterLayer));
        }
        // otherLayers is used only for its count; the rendered texture is given the check states
        // rather than this list.
        if (otherLayers.Count > 0)
        {
            textures.Add(new RenderedTextureDrawable(surface, states, surface.GetWorldResolution()));
        }
        return textures;
    }

    /// <summary>
    /// Events subscribed here are removed in Dispose, not in DisposeMosaic.
    /// </summary>
    public SurfaceDrawableMosaic(MapViewerManager main)
    {
        this.Main = main;
        demProps = Main.View3dExtension.DemProps;
        demProps.MeshSettingsChanged += DemProps_OnMeshSettingsChanged;
        demProps.TextureSettingsChanged += DemProps_OnTextureSettingsChanged;
    }

    /// <summary>
    /// Mesh setting changes force a surface rebuild even when the same DEM layers are in use.
    /// </summary>
    private void DemProps_OnMeshSettingsChanged()
    {
        SetCheckDemLayers(true);
    }

    private void DemProps_OnTextureSettingsChanged()
    {
        SetCheckTextureLayers(true);
    }

    /// <summary>
    /// Without forced, the next CheckDem recomputes the DEM set but rebuilds only if it differs.
    /// </summary>
    public void SetCheckDemLayers(bool forced = false)
    {
        checkDemLayers = true;
        if (forced) checkDemLayersForced = true;
    }

    public void SetCheckTextureLayers(bool forced = false)
    {
        checkTextureLayers = true;
        if (forced) checkTextureLayersForced = true;
    }

    /// <summary>
    /// Call repeatedly; each call does only the work the flags and null lists demand.
    /// </summary>
    public void CheckDem()
    {
        var session = Main.View3dExtension.Session;

        if (usedDems == null || checkDemLayers)
        {
            // Read before the flags are cleared below.
            var forcedDemLayerRecalc = checkDemLayersForced || usedDems == null;
            checkDemLayers = false;
            checkDemLayersForced = false;
            var demLayers = Main.RasterLayers.Where(r => r.UseAsDem && r.IsRendered(session.LayerNodeStates))
                .ToList();
            
            // With no DEMs and no surface, nothing has to be disposed; storing the empty list
            // keeps usedDems non-null so later calls skip the rebuild until flagged.
            if (demLayers.Count == 0 && demSurface == null)
            {
                usedDems = demLayers;
                usedTextures = null;
                return;
            }

            // Both the comparison and usedDems use the reversed order, e.g. RasterLayers [A, B]
            // becomes [B, A].
            demLayers.Reverse();

            if (forcedDemLayerRecalc || AreDifferent(usedDems, demLayers))
            {
                usedDems = demLayers;
                // Streaming stays stopped while the surface is replaced; finally resumes it even
                // if construction throws or the early return below runs.
                session.Streaming.TerminateLoading();
                try
                {
                    MiscHelpers.Dispose(ref demSurface);
                    if (usedDems.Count > 0)
                    {
                        if (usedDems.Count == 1)
                        {
                            // Stays null when clipping to the loaded world extent is off.
                            IndexExtent? clippedRasterIndexExtent = default;
                            if (session.Transform.ClipWithLoadedWorldExtent)
                            {
                                clippedRasterIndexExtent = usedDems[0].ProjectedLevels.FullRasterInfo
                                    .getIndexExtent(session.Transform.LoadedWorldExtent);
                            }

                            demSurface = new SurfaceDrawable(session, usedDems[0].GetProjectedLevelsUsageOffer(),
                                clippedRasterIndexExtent, demProps, usedDems[0].Name);
                        }
                        else
                        {
                            // Cache capacity is two per DEM, e.g. 3 DEMs give 6. The local usage
                            // is released at block end, while the reader keeps the share passed
                            // through OfferShare.
                            using var rasterCache = new SharedResourcePool<RasterCatalogCache>()
                                .MakeShared(new RasterCatalogCache(2 * usedDems.Count));

                            // The same no-data value is passed to GetMosaicInformation below.
                            rasterCache.Resource.CatalogNoDataValue = float.MinValue;
                            rasterCache.Resource.OnTheFlyResampleType = ResamplingTypes.Default; 
                                // Default is the default. But mosaic requires this to be specified!

                            var vrList = new List<VirtualRasterItem>(usedDems.Count);
                            // Each DEM joins the mosaic through its projected levels, in usedDems
                            // order.
                            foreach (var demLayer in usedDems)
                            {
                                var vr = new VirtualRasterItem(rasterCache.Resource, demLayer.Name,
                                    demLayer.DataSource, null, null);
                                vr.SetRasterLevels(demLayer.GetProjectedLevelsUsageOffer());
                                vrList.Add(vr);
                            }

                            // One band of float pixels in the map's spatial reference.
                            var mosaicInfo = RasterCreator.GetMosaicInformation(vrList, 1,
                                RasterPixelType.PT_FLOAT, rasterCache.Resource.CatalogNoDataValue, Main.SpatialReference,
                                out var vrs, true);

                            var reader = MosaicRasterReader.CreateMosaicRasterReader(
                                "DEMMosaic", mosaicInfo, rasterCache.OfferShare(), vrs);

                            // The second argument is true only when the mosaic has at least one
                            // virtual raster.
                            var demLevels = ManagedRasterLevels.Create(reader
                                , vrs.Count > 0, rasterCache.Resource.OnTheFlyResampleType, null);

                            using var demLevelsUsage = SharedRasterLevelsPool.Default
                                .MakeShared(demLevels);

                            IndexExtent? clippedRasterIndexExtent = default;
                            if (session.Transform.ClipWithLoadedWorldExtent)
                            {
                                // Clipping uses the mosaic's combined raster info rather than a
                                // single layer's.
                                clippedRasterIndexExtent = demLevelsUsage.Resource.FullRasterInfo
                                    .getIndexExtent(session.Transform.LoadedWorldExtent);
                            }

                            demSurface = new SurfaceDrawable(session, demLevelsUsage.OfferShare(),
                                clippedRasterIndexExtent, Main.View3dExtension.DemProps, "DEMMosaic");
                        }
                    }
                    else
                    {
                        // The DEM set became empty: the old surface was already disposed above, so
                        // texture state is cleared and its flags consumed before returning.
                        usedTextures = null;
                        renderedTexture = null;
                        checkTextureLayers = false;
                        checkTextureLayersForced = false;
                        return;
                    }

                    // A new surface always gets fresh textures. Clearing the texture flags means
                    // the texture phase below takes its else branch, which only rechecks the cell
                    // size clamp.
                    usedTextures = getNewTextureDrawables(demSurface);

                    if (usedTextures.Count > 0)
                        demSurface.SetTextures(usedTextures);

                    renderedTexture = demSurface.GetRenderedTextureDrawable();

                    checkTextureLayers = false;
                    checkTextureLayersForced = false;
                    foreach (RasterLayer demLayer in Main.DemLayers)
                    {
                        demLayer.UpdateSurfaceLevelOfDetails(true);
                    }
                }
                finally
                {
                    session.Streaming.ResumeLoading();
                }
            }
        }

        // Texture phase: runs with the surface just built or with the existing one.
        if (demSurface != null)
        {
            if (usedTextures == null || checkTextureLayers)
            {
                // Forced when flagged or when no textures exist yet.
                var forcedTexture = checkTextureLayersForced || usedTextures == null;

                checkTextureLayers = false;
                checkTextureLayersForced = false;

                // Candidates are real drawables; they are either installed or disposed below.
                var newTextures = getNewTextureDrawables(demSurface);

                if (forcedTexture || AreDifferent(newTextures, usedTextures))
                {
                    session.Streaming.TerminateLoading();
                    try
                    {
                        usedTextures = newTextures;
                        demSurface.SetTextures(newTextures);

                        renderedTexture = demSurface.GetRenderedTextureDrawable();

                        foreach (RasterLayer demLayer in Main.DemLayers)
                        {
                            demLayer.UpdateSurfaceLevelOfDetails(true);
                        }
                    }
                    finally
                    {
                        session.Streaming.ResumeLoading();
                    }
                }
                else
                {
                    // Texture set unchanged: level of detail is updated only when the clamp check
                    // reports a change, and with false rather than true.
                    if (demSurface.CheckClampTextureCellSize())
                    {
                        foreach (RasterLayer demLayer in Main.DemLayers)
                        {
                            demLayer.UpdateSurfaceLevelOfDetails(false);
                        }
                    }

                    // The existing drawables stay, so the equal candidates must be disposed, which
                    // also releases their layer usages and event subscriptions.
                    foreach (var t in newTextures)
                    {
                        t.Dispose();
                    }
                }
            }
            else
            {
                if (demSurface.CheckClampTextureCellSize())
                {
                    foreach (RasterLayer demLayer in Main.DemLayers)
                    {
                        demLayer.UpdateSurfaceLevelOfDetails(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks DEM layers and RPC raster textures only; layers drawn through the rendered texture
    /// are not reported.
    /// </summary>
    public bool IsRasterLayerUsed(RasterLayer rasterLayer)
    {
        if (usedDems != null && usedDems.Contains(rasterLayer)) return true;

        if (usedTextures != null)
        {
            if (usedTextures.OfType<RasterTextureDrawable>().Any(d => d.RasterLayer == rasterLayer)) return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike Dispose, keeps the settings subscriptions; nulling the lists makes the next CheckDem
    /// rebuild from scratch.
    /// </summary>
    public void DisposeMosaic()
    {
        var session = Main.View3dExtension.Session;
        session.Streaming.TerminateLoading();
        try
        {
            MiscHelpers.Dispose(ref demSurface);

            usedDems = null;
            usedTextures = null;
            renderedTexture = null;
        }
        finally
        {
            session.Streaming.ResumeLoading();
        }
    }

    public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin,
        in BoundingFrustumEx frustum)
    {
        demSurface?.ComputePriorities(resourcePriorities, in origin, in frustum, true);
    }

    public void DisposeStreamedResources()
    {
        demSurface?.DisposeStreamedResources();
    }

    /// <summary>
    /// Render exceptions are logged and swallowed so the caller continues.
    /// </summary>
    public void TryRender(ViewSettings view, ID3D11DeviceContext context)
    {
        try
        {
            DemSurface?.RenderWrapped(view, context);
        }
        catch (Exception e)
        {
            GlobalLog.LogError(e);
        }
    }

    /// <summary>
    /// Unsubscribes first so no settings event can flag work on a disposed mosaic.
    /// </summary>
    public void Dispose()
    {
        demProps.MeshSettingsChanged -= DemProps_OnMeshSettingsChanged;
        demProps.TextureSettingsChanged -= DemProps_OnTextureSettingsChanged;
        MiscHelpers.Dispose(ref demSurface);

        usedDems = null;
        usedTextures = null;
        renderedTexture = null;
    }

    public void MapRefreshed(MapRefresh mapRefresh)
    {
        renderedTexture?.MapRefreshedEvent(mapRefresh);
    }
}
