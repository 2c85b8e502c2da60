/*
 * Draws a tiled terrain surface built from raster elevation levels. Imagery covers it as one
 * draped texture or as a set of RPC textures, and the class also chooses which tiles the streaming
 * system should load. SetTextures sorts the incoming textures and recomputes the DEM level offset
 * from their preferred resolutions. When that offset changes, every level is rebuilt; otherwise
 * textures are re-applied to the existing tiles. Each pass, ComputePriorities marks visited tiles
 * with a rolling stream index, fills the priority list and prunes empty unvisited tiles.
 * RenderItem then draws only this surface's tiles whose resource state is WillBeDrawn.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Drawables.Components.SurfaceTextures;
using QUARONEX.LibViewer.View3D.Drawables.Elevation.ElVis;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.HeightReading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using SharpGen.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibViewer.Rendering;
using Bool = SharpGen.Runtime.RawBool;
using SurfaceTextures = QUARONEX.LibViewer.View3D.Drawables.Components.SurfaceTextures;

namespace QUARONEX.LibViewer.View3D.Drawables
{
    /// <summary>
    /// Drawable for digital terrain models, with imagery stretched over a 3D surface. Everything is drawn using tiles.
    /// </summary>
    public sealed partial class SurfaceDrawable : IRenderItem, IBaseSurface, IDisposable
    {
        /// <summary>
        /// Sentinel for levelOfDetail meaning tiles of any level may be streamed and drawn; any
        /// other value pins streaming and drawing to one level.
        /// </summary>
        public const int DynamicLOD = int.MinValue;

        public const float MaxAutoSimplifyMeshTolerance = 10;


        /// <summary>
        /// Owning session; streaming, transforms, content, configuration and the HUD are all
        /// reached through it.
        /// </summary>
        private readonly View3DSession session;

        public readonly SurfaceProps Props;

        public View3DSession Session => session;
        public List<TextureDrawable> RpcTextures { get; }

        /// <summary>
        /// Per-RPC-texture shader data passed to the surface effect; RenderItem indexes it in
        /// parallel with RpcTextures when it picks a single best texture.
        /// </summary>
        SurfaceRpcInfo[] rpcInfos;
        private readonly IndexExtent? indexExtent;
        private readonly IndexExtent fullRasterIndexExtent;

        public readonly bool AllowCracks;

        /// <summary>
        /// Recomputed by SetTextures: true when any assigned texture is a RenderedTextureDrawable.
        /// </summary>
        public bool HasRenderedTexture;

        public TextureDrawable CurrentSatPic;

        /// <summary>
        /// Rolling pass counter for ComputePriorities; a tile whose StreamIdx equals it has already
        /// been handled in the current pass.
        /// </summary>
        private uint streamIdx;

        public DVector2 CellSize => ActualFullLevelInfo.CellSize;

        public int ActualDemLevelOffset { get; private set; }

        /// <summary>
        /// Either DynamicLOD or a level index that is later shifted by ActualDemLevelOffset before
        /// it is used against Levels.
        /// </summary>
        private int levelOfDetail { get; set; }

        public bool SingleLevelOnly => levelOfDetail != DynamicLOD;

        /// <summary>
        /// Example: levelOfDetail 3 with a DEM level offset of 2 selects Levels[5]. This is
        /// meaningless when levelOfDetail is DynamicLOD.
        /// </summary>
        public int AdjustedLevelOfDetail => levelOfDetail + ActualDemLevelOffset;

        /// <summary>
        /// In dynamic mode this reports 0 instead of adding the offset to the int.MinValue
        /// sentinel.
        /// </summary>
        public int BestShownLevel
        {
            get
            {
                if (!SingleLevelOnly)
                    return 0;
                return AdjustedLevelOfDetail;
            }
        }

        /// <summary>
        /// Separate, uncombined textures force the transparent path even at zero surface
        /// transparency; otherwise only a positive SurfaceTransparency does.
        /// </summary>
        public bool IsTransparent
        {
            get
            {
                if ((RpcTextures.Count > 0 || CurrentSatPic != null) && !Props.CombineTexture)
                    return true;
                return Props.SurfaceTransparency > 0;
            }
        }

        /// <summary>
        /// Returns the preferred <c>RenderedTextureDrawable</c> associated with this <c>SurfaceDrawable</c>.
        ///
        /// This method searches both <c>RpcTextures</c> and <c>CurrentSatPic</c> for instances of <c>RenderedTextureDrawable</c>.
        /// If <c>CurrentSatPic</c> is a <c>RenderedTextureDrawable</c>, it is returned immediately.
        /// Otherwise, the first <c>RenderedTextureDrawable</c> found in <c>RpcTextures</c> is returned.
        ///
        /// Note: Since only <c>RpcTextures</c>[0] is rendered for a surface, the method will likely return the first 
        /// valid <c>RenderedTextureDrawable</c> encountered.
        /// </summary>
        /// <returns>The first <c>RenderedTextureDrawable</c> found, or <c>null</c> if none exist.</returns>
        public RenderedTextureDrawable GetRenderedTextureDrawable()
        {
            // Pattern match skips a null CurrentSatPic and falls through to the RPC list.
            if (CurrentSatPic is RenderedTextureDrawable d1)
                return d1;
            return RpcTextures.OfType<RenderedTextureDrawable>().FirstOrDefault();
        }

        /// <summary>
        /// Returns all texture drawables associated with a surface
        /// </summary>
        /// <returns></returns>
        public List<TextureDrawable> GetTextures()
        {
            // The draped texture, if any, comes first, followed by the RPC textures in list order.
            List<TextureDrawable> textures = new List<TextureDrawable>();

            if (CurrentSatPic != null)
                textures.Add(CurrentSatPic);

            textures.AddRange(RpcTextures);

            return textures;
        }

        /// <summary>
        /// Takes ownership of newTextures: every current texture is disposed first, so none of them
        /// may appear in the new list.
        /// </summary>
        public void SetTextures(List<TextureDrawable> newTextures)
        {
            MiscHelpers.Dispose(ref CurrentSatPic);

            foreach (var tex in RpcTextures)
                tex.Dispose();

            HasRenderedTexture = false;

            RpcTextures.Clear();
            // Two or more textures, or a single one carrying RpcParameters, go to the RPC list. A
            // single texture without RPC parameters becomes the draped CurrentSatPic, and an empty
            // list leaves both empty.
            if (newTextures.Count > 1 || (newTextures.Count == 1 && newTextures[0].RpcParameters != null))
            {
                foreach (var tex in newTextures)
                {
                    RpcTextures.Add(tex);
                    HasRenderedTexture |= tex is RenderedTextureDrawable;
                }
            }
            else
            {
                if (newTextures.Count == 1)
                {
                    CurrentSatPic = newTextures[0];
                    HasRenderedTexture |= CurrentSatPic is RenderedTextureDrawable;
                }
            }

            // Map scale is refreshed before the Props texture info is set.
            UpdateTextureMapScale();
            Props.SetTextureInfo(CurrentSatPic != null || RpcTextures.Count > 0, RpcTextures.Count > 1);

            // The clamp cell size must be current before setDemLevelOffset reads it.
            UpdateClampTextureCellSize();
            // When the offset changes, setDemLevelOffset rebuilds levels and already updates RPC
            // info. Only an unchanged offset needs this explicit refresh of RPC info and tile
            // textures, with old tile textures disposed.
            if (!setDemLevelOffset())
            {
                UpdateRpcInfo();
                setTilesExtTex(true);
            }

            // Whatever path was taken above, streaming is asked to re-request resources for the
            // new texture set.
            Session.Streaming.RequestResources();
        }

        /// <summary>
        /// Publishes a rounded map scale for the texture to Props, or null when no texture reports
        /// one; failures are logged as warnings, not thrown.
        /// </summary>
        public void UpdateTextureMapScale()
        {
            try
            {

                double? preferredRenderedResolution = null;
                // Null preferred resolution leaves the choice to the texture. Otherwise the user
                // resolution is converted to world units first.
                if (!Props.AutoTextureResolution)
                {
                    preferredRenderedResolution = GetWorldResolution();
                }

                double? clampCellSize = null;


                // The draped texture takes precedence; RPC textures are only consulted when there
                // is none.
                if (CurrentSatPic != null)
                {
                    CurrentSatPic.SetPreferredRenderedCellSize(preferredRenderedResolution);
                    clampCellSize = CurrentSatPic.GetMapScale();
                } else if (RpcTextures != null)
                {
                    foreach (var t in RpcTextures)
                    {
                        t.SetPreferredRenderedCellSize(preferredRenderedResolution);
                        // Every RPC texture gets the preferred size, but only the first non-null
                        // map scale is kept.
                        clampCellSize ??= t.GetMapScale();
                    }
                }
                if (clampCellSize != null)
                    Props.SetTextureMapScale(new MapScale((int)MathNet.Numerics.Precision.Round(clampCellSize.Value, 0), false).ToString());
                else
                    Props.SetTextureMapScale(null);

            }
            catch (Exception ex)
            {
                GlobalLog.LogWarning(ex);
            }
        }

        /// <summary>
        /// Derives a scale from the steepest-looking non-top RPC view. With maxZ as the largest Z
        /// of the satellite direction, the factor is max(0.25, sin(acos(maxZ))). Example: maxZ 0.8
        /// gives sin(acos 0.8) = 0.6. A straight-down view (maxZ 1) hits the 0.25 floor. With no
        /// RPC textures, only top RPC textures, or maxZ ≤ 0, the factor stays 1.
        /// </summary>
        public void UpdateTextureResolutionFactor()
        {
            this.TextureResolutionFactor = 1;
            
            if (this.RpcTextures.Count > 0)
            {
                float maxZ = Single.MinValue;
                
                foreach (TextureDrawable td in this.RpcTextures)
                {
                    if (!td.IsTopRpc)
                    {
                        maxZ = Math.Max(maxZ, td.ToSatDirection.Z);
                    }
                }
                
                if (maxZ > 0)
                {
                    float angle = (float)Math.Acos(maxZ);
                    this.TextureResolutionFactor = Math.Max(0.25f, (float)Math.Sin(angle));
                }
            }
        }

        /// <summary>
        /// Re-applies external textures to every existing tile of every level while loading is
        /// paused. ResumeLoading sits in finally so an exception cannot leave streaming stopped.
        /// </summary>
        public void setTilesExtTex(bool disposeOldTextures)
        {
            Session.Streaming.TerminateLoading();
            try
            {
                foreach (var st in RpcTextures)
                    st.UpdateTextureInfo();

                CurrentSatPic?.UpdateTextureInfo();

                // Texture info is updated on all textures before tiles are touched, so tiles pick
                // up current texture state.
                foreach (SurfaceLevelData level in this.Levels)
                {
                    foreach (SurfaceTile tile in level.Tiles.EnumerateTiles())
                    {
                        tile.SetExtTexture(disposeOldTextures);
                    }
                }

                Session.Streaming.SetScheduledOrStreamedResourcesChanged();
            }
            finally
            {
                Session.Streaming.ResumeLoading();
            }
        }

        /// <summary>
        /// The last entry of Levels holds the root tiles that the recursive tile walks start from;
        /// Levels must be non-null and non-empty.
        /// </summary>
        public IEnumerable<SurfaceTile> EnumerateTopLevelTiles()
        {
            return Levels[^1].Tiles.EnumerateTiles();
        }

        /// <summary>
        /// Pauses streaming around DisposeStreamedResources so the loader does not work on tiles
        /// while they are being disposed and removed.
        /// </summary>
        public void DisposeStreamedResourcesWrapped()
        {
            Session.Streaming.TerminateLoading();
            try
            {
                DisposeStreamedResources();
            }
            finally
            {
                Session.Streaming.ResumeLoading();
            }
        }

        /// <summary>
        /// Refreshes tile textures, keeping the old ones, only when the given drawable belongs to
        /// this surface, whether as an RPC texture or as the draped texture.
        /// </summary>
        public void ReCreateExtTex2(TextureDrawable newSatPicDrawable)
        {
            foreach (TextureDrawable rpcTexture in this.RpcTextures)
            {
                if (rpcTexture == newSatPicDrawable)

                {
                    this.setTilesExtTex(false);
                    break;
                }
            }

            if (this.CurrentSatPic == newSatPicDrawable)
            {
                this.setTilesExtTex(false);
            }
        }

        /// <summary>
        /// Raster levels come from a shared usage handle that Dispose releases.
        /// </summary>
        public ManagedRasterLevels RasterLevels => rasterLevelsUsage.Resource;

        public SurfaceTextures.BestRpcExtTexture BestRpcTex;

        MaterialShaderData materialShaderData;
        /// <summary>
        /// Per-level tile stores; replaced as a whole by setDemLevelOffset when the DEM level
        /// offset changes.
        /// </summary>
        public SurfaceLevelData[] Levels;
        public readonly bool SimplifyMesh;
        public readonly float SimplifyMeshTolerance;
        public readonly float SimplifyMeshToleranceExponent;
        public readonly float MaxSimplifyMeshTolerance;
        public readonly bool ApplySimplificationToMorph;
        private SharedUsage<ManagedRasterLevels> rasterLevelsUsage;

        // RPC scaling so the the surface look nicer (minor fix)
        public float TextureResolutionFactor;

        

        /// <summary>
        /// World-space cell size limit for texture detail; double.MaxValue stands for automatic
        /// resolution, meaning no limit.
        /// </summary>
        double clampTextureCellSize;

        /// <summary>
        /// Returns true only when the stored value actually changed. Callers use that to skip
        /// needless level rebuilds.
        /// </summary>
        private bool UpdateClampTextureCellSize()
        {
            double value = Props.AutoTextureResolution ? double.MaxValue : GetWorldResolution();
            if (clampTextureCellSize != value)
            {
                clampTextureCellSize = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Short-circuits: the offset is only re-evaluated when the clamp value changed. It returns
        /// true only if the levels were rebuilt.
        /// </summary>
        public bool CheckClampTextureCellSize()
        {
            return UpdateClampTextureCellSize() && setDemLevelOffset();
        }

        /// <summary>
        /// Chooses how many levels finer than the raster's own levels the DEM is subdivided to
        /// match texture detail. When the result differs from the current offset, all levels are
        /// rebuilt under paused streaming. Returns whether a rebuild happened.
        /// </summary>
        private bool setDemLevelOffset()
        {
            int demLevelOffset;
            // The largest preferred resolution among RPC textures wins; otherwise the draped
            // texture's value is used, and no texture means offset 0.
            if (RpcTextures.Count > 0 || CurrentSatPic != null)
            {
                if (RpcTextures.Count > 0)
                {
                    demLevelOffset = 0;
                    foreach (var st in RpcTextures)
                        demLevelOffset = Math.Max(demLevelOffset, st.PreferredTextureResolution);
                }
                else
                    demLevelOffset = CurrentSatPic.PreferredTextureResolution;
                // Caps the finest level at 22. Example: MaxLevel 15 with preferred 9 would reach
                // 24, so the offset becomes 7. If MaxLevel already exceeds 22, the negative result
                // is lifted to 0 by the clamp below.
                if (RasterLevels.MaxLevel + demLevelOffset > 22)
                    demLevelOffset = 22 - RasterLevels.MaxLevel;
                demLevelOffset = demLevelOffset.Clamp(0, 10);
                // With a fixed user resolution, the suggested offset from the finest cell size and
                // the clamp size can only lower the texture-derived offset, never raise it.
                if (demLevelOffset > 0 && clampTextureCellSize != double.MaxValue)
                    demLevelOffset = TextureDrawable.DetermineSuggestDemLevelOffset(ActualFullLevelInfo.MinCellSize, clampTextureCellSize).Clamp(0, demLevelOffset);
            }
            else
                demLevelOffset = 0;
            // Unchanged offset: nothing is rebuilt and the caller handles any texture refresh
            // itself.
            if (ActualDemLevelOffset == demLevelOffset)
                return false;
            Session.Streaming.TerminateLoading();
            try
            {
                // Streamed tile resources are disposed before the levels themselves, while Levels
                // is still available to enumerate the root tiles.
                if (Levels != null)
                {
                    DisposeStreamedResources();
                    foreach (var level in Levels)
                        level.Dispose();
                    Levels = null;
                }

                // Reports the effective resolution to Props in user units. Each offset step halves
                // the cell size; example: cell size 1 with offset 2 gives 0.25.
                Props.SetAutoTextureResolutionValue(GetUserResolution(CellSize.X / (1 << demLevelOffset)).ToString());
                // The new offset is stored before levels are initialized and RPC info is
                // refreshed.
                ActualDemLevelOffset = demLevelOffset;

                initializeLevels();

                UpdateRpcInfo();

                foreach (var st in RpcTextures)
                    st.UpdateTextureInfo();
                CurrentSatPic?.UpdateTextureInfo();

                Session.Streaming.SetScheduledOrStreamedResourcesChanged();
            }
            finally
            {
                Session.Streaming.ResumeLoading();
            }

            return true;
        }

        /// <summary>
        /// Converts the metric texture resolution into world units when the spatial reference is
        /// geographic; otherwise the value is returned unchanged. GetUserResolution below does the
        /// reverse conversion.
        /// </summary>
        public double GetWorldResolution()
        {
            if (Session.Transform.SpatialReference != null && Session.Transform.SpatialReference.IsGeographic())
                return Session.Transform.getWorldFromMetricXYLen(Props.TextureResolution);
            return Props.TextureResolution;
        }

        public double GetUserResolution(double worldResolution)
        {
            if (Session.Transform.SpatialReference != null && Session.Transform.SpatialReference.IsGeographic())
                return Session.Transform.getMetricFromWorldXYLen(worldResolution);
            return worldResolution;
        }

        /// <summary>
        /// Disposes streamed tile resources before the levels, then the textures, and finally
        /// releases the shared raster levels handle.
        /// </summary>
        public void Dispose()
        {
            Props.RemoveDemInfo();
            DisposeStreamedResources();
            foreach (var level in Levels)
                level.Dispose();
            MiscHelpers.Dispose(ref CurrentSatPic);
            foreach (var st in RpcTextures)
                st.Dispose();
            RpcTextures.Clear();
            rasterLevelsUsage.Dispose();
            rasterLevelsUsage = null;
        }

        /// <summary>
        /// Only ever widens the vertical extent of worldBBox. Each widened bound is also passed to
        /// the session transform.
        /// </summary>
        public void UpdateActualZMinZMax(float zMin, float zMax)
        {
            if (zMin < this.worldBBox.Min.Z)
            {
                this.worldBBox.Min.Z = zMin;
                this.session.Transform.InvalidateWorldBBoxIfNeeded(zMin);
            }
            if (zMax > this.worldBBox.Max.Z)
            {
                this.worldBBox.Max.Z = zMax;
                this.session.Transform.InvalidateWorldBBoxIfNeeded(zMax);
            }
        }

        public string RenderInfoName { get; set; }

        public DBoundingBox WorldBBox => this.worldBBox;

        public readonly DBoundingBox OrigWorldBBox;
        public DBoundingBox worldBBox;
        public readonly QUARONEX.LibGo.Raster.RasterInformation ActualFullLevelInfo;
        private readonly float actualMeterResolution;

        public QUARONEX.LibGo.Raster.RasterInformation FullLevelInfo;

        public readonly SurfaceRenderInfo RenderInfo;

        /// <summary>
        /// Contributes to a shadow map set-up shared across drawables: grows the accumulated box by
        /// this surface and lowers the preferred resolution to the smaller cell dimension. The
        /// viewDependent flag is left untouched, and surfaces without shadows contribute nothing.
        /// </summary>
        public void DetermineShadowMapBBox(ref DBoundingBox bbox, ref float preferredResolution, ref bool viewDependent)
        {
            if (this.Props.CastAndReceiveShadows)
            {
                DBoundingBox surfaceBBox = this.WorldBBox;
                DBoundingBoxExtensions.Include(ref bbox, ref surfaceBBox);
                var c = this.ActualFullLevelInfo.CellSize;
                preferredResolution = Math.Min(preferredResolution, (float)Math.Min(c.X, c.Y));
            }
        }



        /// <summary>
        /// Maps world X/Y to fractional pixel coordinates of the given raster, relative to the
        /// given pixel offset; Z is passed through unchanged.
        /// </summary>
        private Vector3 GetPixelPos(RasterInformation rasterInfo, int offsetX, int offsetY, DVector3 wpos)
        {
            wpos.X = rasterInfo.MapToDPixelX(wpos.X);
            wpos.Y = rasterInfo.MapToDPixelY(wpos.Y);
            wpos.X -= offsetX;
            wpos.Y -= offsetY;
            return wpos.ToVector(); //make an explicit cast to far to float
        }

        /// <summary>
        /// Reads heights from the level at index ActualDemLevelOffset.
        /// </summary>
        public IHeightReader getHeightReader()
        {
            return getHeightReader(ActualDemLevelOffset);
        }

        public HeightReaderSurfaceDrawable getHeightReader(int lvl)
        {
            var level = Levels[lvl];
            DataRaster raster = level.DataRaster;

            // Inclusive pixel extent of the level's data, shifted by the level's data offset;
            // example: width 256 at offset 512 spans 512..767.
            var indexExtent = new IndexExtent(level.DataOffsetX, level.DataOffsetY, level.LevelInfo.Width - 1 + level.DataOffsetX, level.LevelInfo.Height - 1 + level.DataOffsetY);

            // Height limits are padded by 30% of the Z range on each side; example: Z 100..200
            // gives 70..230.
            double range = worldBBox.Max.Z - worldBBox.Min.Z;
            return new HeightReaderSurfaceDrawable(raster[0], indexExtent, (float)(worldBBox.Min.Z - 0.3 * range), (float)(worldBBox.Max.Z + 0.3 * range));
        }

        /// <summary>
        /// Rough GPU memory estimate per 256×256 tile: float heights, plus 32-bit colour when a
        /// draped texture exists, plus a third for mipmaps. Example: with texture and mipmaps,
        /// 524288 + 174762 = 699050 bytes.
        /// </summary>
        private int getEstimatedSizePerTileInBytes()
        {
            int size = 256 * 256 * sizeof(float);
            if (CurrentSatPic != null)
                size += 256 * 256 * sizeof(uint);
            if (session.Config.CreateMipMaps)
                size += (size * 1) / 3;
            return size;
        }

        /// <summary>
        /// Transparent surfaces are queued with their bounding-box centre in local coordinates for
        /// a later sorted pass; opaque ones are drawn immediately.
        /// </summary>
        public void RenderWrapped(ViewSettings view, ID3D11DeviceContext context)
        {
            if (IsTransparent)
            {
                Vector3 vCenter;
                vCenter = view.Transform.getLocalFromWorld(in view.vOrigin, WorldBBox.getCenter());
                view.AddTransparentObject(this, vCenter, view.EffectMode);
            }
            else
            {
                RenderItem(view, context, view.EffectMode);
            }
        }

        /// <summary>
        /// Binds textures, colour ramp, material and surface constants, then draws this surface's
        /// tiles in streaming order. It can optionally overlay the bounding box of each rendered
        /// tile.
        /// </summary>
        public void RenderItem(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
        {
            bool useExtTexture = false;
            // Shadow map passes skip surfaces that do not cast shadows; the frustum test below
            // culls surfaces entirely out of view.
            if (view.vpType == VPType.vpShadowMap && !Props.CastAndReceiveShadows)
                return;

            BoundingBox bb = session.Transform.getLocalFromWorld(in view.vOrigin, in worldBBox);

            if (!Collision.FrustumIntersectsBox(in view.Frustum, in bb))
                return;

            SurfaceEffect effect = session.Content.EffectSurface;

            SurfaceBaseShaderData sdata = new SurfaceBaseShaderData();
            int rpcLength = RpcTextures.Count;

            // With several RPC textures and only one to be shown, the texture whose satellite
            // direction, scaled by exaggeration, best matches the view direction plus its bias is
            // chosen. Its RPC info is then sent alone as a one-entry set.
            if (rpcLength > 1 && Props.OnlyShowOneRpcTexture)
            {
                if (BestRpcTex == null)
                    BestRpcTex = new SurfaceTextures.BestRpcExtTexture();
                int j = 0;
                Vector3 vLook = view.vLook;
                float maxVal = float.MinValue;
                for (int i = 0; i < RpcTextures.Count; i++)
                {
                    Vector3 rpcPos = RpcTextures[i].ToSatDirection.ScaledZ(session.Transform.Exaggeration).NormalizedSafe();
                    // Higher dot product means the satellite looked more along the current view;
                    // RpcTextureBias shifts the preference per texture.
                    float ia = Vector3.Dot(vLook, rpcPos) + RpcTextures[i].RpcTextureBias;
                    if (ia > maxVal)
                    {
                        j = i;
                        maxVal = ia;
                    }
                }
                BestRpcTex.BestIndex = j;
                BestRpcTex.RpcInfo[0] = rpcInfos[BestRpcTex.BestIndex];
                rpcLength = 1;
            }
            else
                BestRpcTex = null;
            // Without RPC textures the draped texture is used if present; otherwise the external
            // texture slot is cleared with empty shader data.
            if (rpcLength == 0)
            {
                if (CurrentSatPic != null)
                {
                    useExtTexture = true;
                    sdata.combineColorFromTex = Props.CombineTexture;
                }
                else
                {
                    effect.SetExtTexture(context, null, new SurfaceExtTexShaderData());
                    sdata.combineColorFromTex = false;
                }
                // The -1 value is used for rpcTopThresh whenever top-RPC thresholding does not
                // apply.
                sdata.rpcTopThresh = -1;
            }
            else
            {
                if (this.BestRpcTex != null)
                {
                    effect.SetRpcInfos(context, BestRpcTex.RpcInfo);
                }
                else
                    effect.SetRpcInfos(context, rpcInfos);
                // The top threshold is only set when all RPC textures are shown, there are
                // several, and at least one is a top RPC. The threshold vector is unscaled by
                // exaggeration before its normalized Z is used.
                if (!this.Props.OnlyShowOneRpcTexture && this.RpcTextures.Count > 1 && RpcTextures.Any(r => r.IsTopRpc))
                {
                    Vector3 vrpcTopThresh = Props.rpcTopThreshVec.InvScaledZ(session.Transform.Exaggeration);
                    sdata.rpcTopThresh = vrpcTopThresh.NormalizedSafe().Z;
                }
                else
                    sdata.rpcTopThresh = -1;

                sdata.combineColorFromTex = Props.CombineTexture;
                useExtTexture = true;
            }

            //setup the base extension data parameter (uniform or caco class texture where the extension are keys into texColTrans
            //for colorizing the DEM. 
            ShaderResourceView<ID3D11Texture1D> ext = Props.GetColorTrans(view.Content);

            // Maps local height to ramp coordinate t = z * tScale + tStart, so usedZMin gives 0
            // and usedZMax gives 1. Example: uStart 10, uEnd 30 gives tScale 0.05, tStart -0.5,
            // and z 20 maps to 0.5.
            float uStart = view.Transform.getLocalFromWorldZ(view.vOrigin.Z, Props.usedZMin);
            float uEnd = view.Transform.getLocalFromWorldZ(view.vOrigin.Z, Props.usedZMax);
            sdata.tScale = 1.0f / (uEnd - uStart);
            sdata.tStart = -uStart * sdata.tScale;

            effect.texColTrans.SetResource(context, ext);

            //clear all tiles that will be rendered
            RenderInfo.Clear();

            // All tiles share one vertex buffer from session content.
            context.IASetVertexBuffer(0, session.Content.VbSurfaceTile, session.Content.VbSurfaceTile.ElementSize);

            //setup the effects and matrices
            EffectMode effectMode3;
            // Lighting, shadow/viewshed and alpha blending are switched on the effect mode from
            // the surface properties before the cull mode is applied.
            effectMode3 = effectMode.WithLight(this.Props.Shading).WithShadowOrViewshed(this.Props.CastAndReceiveShadows).AddAlphaBlending(this.IsTransparent);

            SharedShaderParameters shaderParameter = session.Content.SharedShaderParameters;
            materialShaderData.OpacityFactor = 1.0f - this.Props.SurfaceTransparency / 100;
            materialShaderData.RoughnessFactor = this.Props.Roughness;
            materialShaderData.MetallicFactor = this.Props.Metallic;
            
            CullModeExHelper.Apply(this.Props.CullModeEx, ref effectMode3);
            
            shaderParameter.Material.SetValue(context, in materialShaderData);
            shaderParameter.SetWorldMatrixToIdentity(context);

            // Lets the shader undo the view-origin shift and the vertical exaggeration.
            sdata.hOffset = (float)view.vOrigin.Z;
            sdata.hScale = 1.0f / this.session.Transform.Exaggeration;
            effect.SurfaceData.SetValue(context, in sdata);

            //get the primitive and vertex layout in the shader
            effect.SetShaders(context, rpcLength, PrimitiveTopology.TriangleList, effectMode3);

            //set the level of the tiles to render, -1 renders all levels
            int levelOfDetail2 = SingleLevelOnly ? levelOfDetail + ActualDemLevelOffset : -1;
            // SortedResources is walked in order and stops at the first resource whose request was
            // not sent. Only tiles of this surface marked WillBeDrawn are drawn, filtered to one
            // level in single-level mode.
            foreach (IDXResource resource in session.Streaming.SortedResources)
            {
                if (resource.State == ResourceState.RequestNotSend)
                    break;
                if (resource.State == ResourceState.WillBeDrawn)
                {
                    SurfaceTile st = resource as SurfaceTile;
                    if (st != null && st.LevelData.Surface == this)
                        st.renderTileEx(view, context, effect, useExtTexture, levelOfDetail2);
                }
            }

            //if required draw ground boxes for all rendered tiles
            if (Props.ShowRenderInfo && RenderInfo.TileCount > 0 && view.vpType != VPType.vpShadowMap)
            {
                // Render-info overlay: each rendered tile's local box becomes an instance matrix
                // that scales and places the shared box-line geometry.
                shaderParameter.SetMaterialParameters(context, Color3Ex.White3);
                shaderParameter.SetWorldMatrixToIdentity(context);

                PositionInstancedEffect positionInstancedEffect = this.session.Content.EffectInstancedPosition;
                positionInstancedEffect.SetShadersInstanced(context, PrimitiveTopology.LineList, effectMode.NoShadowOrViewshed());

                var rt = RenderInfo.RenderedTiles;
                var boxMats = new InstanceMatrix[rt.Count];
                for (int i = 0; i < boxMats.Length; i++)
                {
                    var wBB = session.Transform.getLocalFromWorld(in view.vOrigin, rt[i].WorldBBox);
                    Vector3 size = wBB.Max - wBB.Min;
                    InstanceMatrix.ScalingTranslation(size, wBB.Min, out boxMats[i]);
                }
                // The instance buffer is built for this draw only and disposed right after.
                using (var numBoxInstanceMats = VertexBuffer.New(session.D3dDevice, boxMats))
                    positionInstancedEffect.DrawInstanced(context, numBoxInstanceMats, session.Content.VbBoxLines01);
                HeadsUpDisplay hud = session.HUD;
                // HUD line order: name, triangle count, tile count, then minimum level. RenderInfo
                // is cleared again so the tiles are not counted twice.
                hud.AddRenderInfo(string.Format("{0}: {3} Triangles; {1} tiles down to level {2}", RenderInfoName, RenderInfo.TileCount, RenderInfo.MinLevel, RenderInfo.TriangleCount));
                RenderInfo.Clear();
            }
        }

        /// <summary>
        /// Fills resourcePriorities for this surface. When drawn, it follows a triangle budget:
        /// best-first descent in dynamic mode, or region growth at the target level in single-level
        /// mode. Every remaining tile is then added or pruned.
        /// </summary>
        public void ComputePriorities(List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum, bool isDrawn)
        {
            // Before the counter overflows, all tiles are reset to 0 and counting restarts at 1,
            // so stale marks from earlier passes cannot match.
            if (streamIdx == uint.MaxValue)
            {
                resetTileStreamIdx(EnumerateTopLevelTiles());
                streamIdx = 1;
            }
            else
                streamIdx++;
            // Only two cases produce budgeted work: dynamic mode with more than one level, or
            // single-level mode. Dynamic mode with one level only gets the top tiles and the
            // remaining-tile sweep.
            bool singleLevelOnly = SingleLevelOnly;
            int actualLod = singleLevelOnly ? levelOfDetail + ActualDemLevelOffset : 0;
            if (isDrawn)
            {
                int tilesPerFrame;
                int lodStreamBalance = session.UsedPerformanceRating;
                int perfFactor = session.StreamPerfRatingFactor;
                // Tile budget: performance factor × rating (doubled in dynamic mode), limited by
                // how many tiles fit in the graphics cache. In single-level mode it is also
                // limited by that level's tile count, and it is never below 1. Example: 512 MB
                // cache with 512 KB tiles allows 1024 tiles.
                if (singleLevelOnly)
                    tilesPerFrame = (int)Math.Min(Levels[levelOfDetail + ActualDemLevelOffset].TileCntX * (long)Levels[levelOfDetail + ActualDemLevelOffset].TileCntY,
                      Math.Max(1, Math.Min(perfFactor * lodStreamBalance, 1024 * session.Config.MaxGraCacheMB / (getEstimatedSizePerTileInBytes() / 1024))));
                else
                    tilesPerFrame = Math.Max(1, Math.Min(2 * perfFactor * lodStreamBalance, 1024 * session.Config.MaxGraCacheMB / (getEstimatedSizePerTileInBytes() / 1024)));
                // while we don't draw batches we trying to stream: TileCntX * TileCntY tiles from lod
                long maxPriority = tilesPerFrame * 115200L;
                // Running sum of PrimitiveCount, compared against the budget derived from
                // tilesPerFrame.
                long calcPriority = 0;

                // In dynamic mode the root tiles are always requested, with 20000 subtracted from
                // their priority. Lists here sort ascending with the most important first, so this
                // moves them ahead. They are marked visited so the loop below does not add them
                // twice.
                if (!singleLevelOnly)
                {
                    foreach (SurfaceTile st in EnumerateTopLevelTiles())
                    {
                        DXResourcePriority drp = st.ComputePriority(in origin, in frustum, true, false);
                        st.StreamIdx = streamIdx;
                        resourcePriorities.Add(new DXResourcePriority(drp.Resource, true, false, drp.Priority - 20000));
                        calcPriority += st.PrimitiveCount;
                    }

                }

                if (!singleLevelOnly && Levels.Length > 1)
                {
                    //first we add the top level level tiles to the list like in the "old" routine
                    //then we take one from the list compute the neighbours and add them again to the list. 
                    //we filter the tiles by prio, to have always the most important tile in the front
                    //when we found enough high prio tiles we stop. (calcPriority >= maxPriority)
                    LinkedList<DXResourcePriority> resources = new LinkedList<DXResourcePriority>();
                    // Best-first walk: the most important drawn tile is taken off the front, added
                    // if not yet visited, and its drawn subtiles are merged into the sorted list.
                    // The walk stops once the primitive budget is reached.
                    AddToSortedList(resources, EnumerateTopLevelTiles(), in origin, in frustum, true);

                    while (resources.First is not null)
                    {
                        DXResourcePriority rd = resources.First.Value;
                        SurfaceTile st = (SurfaceTile)rd.Resource;
                        resources.RemoveFirst();
                        // Already-visited tiles are not added again, but their subtiles are still
                        // expanded.
                        if (st.StreamIdx != streamIdx)
                        {
                            st.StreamIdx = streamIdx;
                            resourcePriorities.Add(rd);
                            calcPriority += st.PrimitiveCount;
                            if (calcPriority >= maxPriority)
                                break;
                        }
                        AddToSortedList(resources, st.EnumerateSubTiles(true, false), in origin, in frustum, true);
                    }
                }
                else if (singleLevelOnly || Levels.Length > 1)
                {
                    //first we add the top level level tiles to the list like in the "old" routine
                    //take one from the list check if we found level == levelOfDetail add all neighbours up to 512 tiles the list
                    //followed by all parent tiles.
                    //To protect the loops we add a flag to the tile structure.
                    LinkedList<DXResourcePriority> resources = new LinkedList<DXResourcePriority>();
                    // In single-level mode, the walk descends best-first, without the scheduled
                    // bonus, until it reaches a tile on the target level. It then grows a region
                    // of neighbours from that tile and stops.
                    AddToSortedList(resources, EnumerateTopLevelTiles(), in origin, in frustum, false);

                    while (resources.First is not null)
                    {
                        SurfaceTile tile = (SurfaceTile)resources.First.Value.Resource;
                        resources.RemoveFirst();
                        if (tile.LevelData.Level == actualLod)
                        {
                            growRegion(resourcePriorities, maxPriority, tile, in origin, in frustum, streamIdx);
                            if (singleLevelOnly)
                                break;
                            //now take all parent tiles
                            SurfaceTile parentSt = tile.ParentTile;
                            while (parentSt != null)
                            {
                                tile = parentSt;
                                growRegion(resourcePriorities, maxPriority, tile, in origin, in frustum, streamIdx);
                                parentSt = tile.ParentTile;
                            }
                            break;
                        }
                        AddToSortedList(resources, tile.EnumerateSubTiles(true, false), in origin, in frustum, false);
                    }
                }
            }

            int levelOfDetail2 = singleLevelOnly ? levelOfDetail + ActualDemLevelOffset : -1;
            // Sweeps the whole tile tree for tiles not visited this pass; in single-level mode
            // only tiles of that level are added.
            addAllRemainingTiles(EnumerateTopLevelTiles(), resourcePriorities, in origin, in frustum, levelOfDetail2, streamIdx);
        }

        /// <summary>
        /// Inserts the drawn tiles into an ascending priority list, smallest value first. A tie
        /// goes before the existing equal entries; example: inserting 8 into 5,8 gives 5,8(new),8.
        /// Tiles not drawn are dropped.
        /// </summary>
        private static void AddToSortedList(LinkedList<DXResourcePriority> list, IEnumerable<SurfaceTile> tiles, in DVector3 origin, in BoundingFrustumEx frustum, bool addAlreadyScheduledBonus)
        {
            foreach (SurfaceTile tile in tiles)
            {
                DXResourcePriority st = tile.ComputePriority(in origin, in frustum, true, addAlreadyScheduledBonus);
                if (st.IsDrawn)
                {
                    LinkedListNode<DXResourcePriority> ln = list.First;
                    while (ln != null && st.Priority > ln.Value.Priority)
                        ln = ln.Next;
                    if (ln == null)
                        list.AddLast(st);
                    else
                        list.AddBefore(ln, st);
                }
            }
        }

        /// <summary>
        /// Flood fill over drawn neighbours starting at startTile, expanding the lowest priority
        /// value first. Each newly visited neighbour is added to resourcePriorities whether drawn
        /// or not, but only drawn ones are expanded and counted toward maxTriCount.
        /// </summary>
        private static void growRegion(List<DXResourcePriority> resourcePriorities, long maxTriCount, SurfaceTile startTile, in DVector3 origin, in BoundingFrustumEx frustum, uint currentStreamIdx)
        {
            LinkedList<DXResourcePriority> priorities = new LinkedList<DXResourcePriority>();
            startTile.StreamIdx = currentStreamIdx;
            DXResourcePriority resourcePriority = startTile.ComputePriority(in origin, in frustum, true, true);
            resourcePriorities.Add(resourcePriority);
            priorities.AddFirst(resourcePriority);
            // Starts at 1 rather than the start tile's primitive count; once the budget is reached
            // the queue is drained without further expansion.
            long numTriangles = 1;

            while (priorities.First is not null)
            {
                resourcePriority = priorities.First.Value;
                priorities.RemoveFirst();
                if (numTriangles >= maxTriCount)
                    continue;
                foreach (SurfaceTile nb in ((SurfaceTile)resourcePriority.Resource).EnumerateNeighbours(true, false))
                {
                    if (nb.StreamIdx != currentStreamIdx)
                    { //tile not visited yet => handle it
                        nb.StreamIdx = currentStreamIdx;
                        resourcePriority = nb.ComputePriority(in origin, in frustum, true, true);
                        resourcePriorities.Add(resourcePriority);
                        if (resourcePriority.IsDrawn)
                        {
                            numTriangles += nb.PrimitiveCount;

                            // Scans from the back so a tied priority is inserted after existing
                            // equal entries, keeping the list ascending.
                            LinkedListNode<DXResourcePriority> ln = priorities.Last;
                            while (ln != null && resourcePriority.Priority < ln.Value.Priority)
                                ln = ln.Previous;
                            if (ln == null)
                                priorities.AddFirst(resourcePriority);
                            else
                                priorities.AddAfter(ln, resourcePriority);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets StreamIdx for the entire subtree under the given tiles, recursing into subtiles.
        /// </summary>
        private static void resetTileStreamIdx(IEnumerable<SurfaceTile> tiles)
        {
            foreach (SurfaceTile tile in tiles)
            {
                tile.StreamIdx = 0;
                resetTileStreamIdx(tile.EnumerateSubTiles(false, false));
            }
        }

        /// <summary>
        /// Post-order walk returning how many of the given tiles were kept. Unvisited tiles with no
        /// kept children and nothing loaded are removed from their level, so empty branches
        /// collapse upward. Other unvisited tiles are kept and, when the level matches or
        /// levelOfDetail is negative, added without the drawn flag.
        /// </summary>
        private static int addAllRemainingTiles(IEnumerable<SurfaceTile> tiles, List<DXResourcePriority> resourcePriorities, in DVector3 origin, in BoundingFrustumEx frustum, int levelOfDetail, uint currentStreamIdx)
        {
            int result = 0;
            foreach (SurfaceTile tile in tiles)
            {
                // Children are handled first so a parent sees whether any child survived.
                int res = addAllRemainingTiles(tile.EnumerateSubTiles(false, false), resourcePriorities, in origin, in frustum, levelOfDetail, currentStreamIdx);
                if (tile.StreamIdx != currentStreamIdx)
                {
                    if (res == 0 && tile.CurrentBytesLoaded == 0) //no child tile available and parent tile empty => remove this tile
                    {
                        tile.LevelData.Tiles.RemoveTile(tile);
                    }
                    else
                    {
                        if (levelOfDetail < 0 || tile.LevelData.Level == levelOfDetail)
                        {
                            resourcePriorities.Add(tile.ComputePriority(in origin, in frustum, false, true));
                        }
                        // Kept tiles count even when their level filter prevented adding a
                        // priority.
                        result++;
                    }
                }
                else result++;
            }
            return result;
        }

        /// <summary>
        /// Disposes and removes all tiles bottom-up from the root level; Levels themselves stay
        /// allocated.
        /// </summary>
        public void DisposeStreamedResources()
        {
            disposeStreamedResources(EnumerateTopLevelTiles());
        }

        private static void disposeStreamedResources(IEnumerable<SurfaceTile> tiles)
        {
            foreach (SurfaceTile tile in tiles)
            {
                disposeStreamedResources(tile.EnumerateSubTiles(false, false));
                tile.DisposeStreamedResources();
                tile.LevelData.Tiles.RemoveTile(tile);
            }
        }

        /// <summary>
        /// Rebuilds tile textures, disposing the old ones, refreshes the map scale, and signals
        /// property changes on the session's DEM layers.
        /// </summary>
        public void RenderedTextureSettingsChanged()
        {
            setTilesExtTex(true);
            UpdateTextureMapScale();
            foreach (RasterLayer demLayer in session.Main.DemLayers)
                demLayer.GetPropBag()?.OnPropBagChanged();
        }

        /// <summary>
        /// Only reacts when one of the RPC textures is drawn from the given raster layer. RPC info
        /// is updated and resources requested once, even if several textures match.
        /// </summary>
        public void RpcSettingsChanged(RasterLayer rasterLayer)
        {
            foreach (var rpcTexture in RpcTextures)
                if (rpcTexture is RasterTextureDrawable rsdt && rsdt.RasterLayer == rasterLayer)
                {
                    UpdateRpcInfo();
                    session.Streaming.RequestResources();
                    return;
                }
        }

        #region IBaseSurface Members

        /// <summary>
        /// Explicit interface member forwarding to the class's own Intersect with the same
        /// arguments.
        /// </summary>
        bool IBaseSurface.Intersect(ViewSettings view, in DRay getWorldFromLocal, IntersectMode skipPoints, out IntersectInformation ii)
        {
            return Intersect(view, in getWorldFromLocal, skipPoints, out ii);
        }


        #endregion
    }


}
