/*
 * Manages the depth maps behind viewshed rendering for up to eight point layers. SetViewshedPoints
 * keeps one ViewshedEntry per layer, drops entries whose layer is no longer passed and sums the
 * views of all entries into a slice count. It rebuilds a single depth texture array when that
 * count or the per-slice size changes. Each slice gets its own depth-stencil view for rendering,
 * while one shader resource view exposes the whole array, and ShaderData receives the scale and
 * slice count. The return value tells the caller whether the maps need redrawing;
 * InvalidateViewsheds forces that on the next call, and Dispose frees the textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using D3D = Vortice.Direct3D;
using D3D11 = Vortice.Direct3D11;
using DXGI = Vortice.DXGI;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading
{
    public sealed partial class Viewsheds: IDisposable
    {
        // Depth maps

        public readonly DXContent content;
        public readonly GlobalCoordTransform transform;
        public readonly GlobalRenderOptions renderOptions;

        /// <summary>
        /// Set by InvalidateViewsheds; read and cleared by the next SetViewshedPoints.
        /// </summary>
        private bool viewshedsInvalid;
        /// <summary>
        /// Starts at -1 so the first SetViewshedPoints call sees a size change and enters the
        /// rebuild.
        /// </summary>
        private int texSize = -1;

        private D3D11.ID3D11Texture2D? depthTextureArray;
        private D3D11.ID3D11DepthStencilView[]? depthTargetViews;

        public ShaderResourceView<D3D11.ID3D11Texture2D>? depthResourceView;

        /// <summary>
        /// Number of depth slices; it is -1 while the textures are being rebuilt and then takes the
        /// new count, including 0 when no point has views.
        /// </summary>
        public int TextureCount
        {
            get;
            private set;
        }


        /// <summary>
        /// Maps projected x and y from -1..1 to texture coordinates 0..1 with y flipped;
        /// System.Numerics applies the scale before the translation, so x = -1 gives 0.5 * -1 + 0.5
        /// = 0 and y = 1 gives -0.5 * 1 + 0.5 = 0, the top-left texel.
        /// </summary>
        private Matrix4x4 viewToTexCoord =
            Matrix4x4.CreateScale(0.5f, -0.5f, 1.0f) *
            Matrix4x4.CreateTranslation(0.5f, 0.5f, 0f);

        /// <summary>
        /// Keyed by the layer, so each layer keeps its entry and views across calls.
        /// </summary>
        private readonly Dictionary<PointLayer, ViewshedEntry> entries = new();

        public QUARONEX.LibViewer.View3D.Effects.ViewshedShaderData ShaderData;

        public Viewsheds(DXContent content, GlobalCoordTransform transform, GlobalRenderOptions renderOptions)
        {
            this.content = content;
            this.transform = transform;
            this.renderOptions = renderOptions;
        }


        public void InvalidateViewsheds()
        {
            this.viewshedsInvalid = true;
        }

        public bool SetViewshedPoints<T>(IEnumerable<T> viewshedPoints, in DBoundingBox sceneBBox, out List<T>? unusedPoints) where T : PointLayer
        {
            unusedPoints = null;

            // The flag is taken and cleared at once, so one invalidation triggers exactly one
            // update.
            bool needToUpdateMapData = viewshedsInvalid;
            viewshedsInvalid = false;

            // Mark all points in dictionary as derelict
            //
            foreach (ViewshedEntry vse in entries.Values)
            {
                vse.IsUsed = false;
            }


            int texCount = 0;
            int pointCount = 0;
            var t = transform;
            var localToMetricScale = t.getMetricFromLocalVector(Vector3.One);
            // A change in the local-to-metric scale also forces a redraw of the maps.
            if (localToMetricScale != ShaderData.LocalToMetricScale)
            {
                needToUpdateMapData = true;
            }
            ShaderData.LocalToMetricScale = localToMetricScale;

            foreach (T point in viewshedPoints)
            {
                // Only the first eight points get viewsheds; later ones are collected into
                // unusedPoints, which stays null when eight or fewer are passed.
                if (pointCount == 8)
                {
                    unusedPoints ??= new();
                    unusedPoints.Add(point);
                    continue;
                }
                if (!entries.TryGetValue(point, out var entry))
                {
                    entry = new ViewshedEntry(this, point);
                    entries.Add(point, entry);
                }
                entry.IsUsed = true;
                // Any entry reporting a change makes the whole set be redrawn.
                needToUpdateMapData |= entry.UpdateInfo(in sceneBBox);
                texCount += entry.Views.Length;
                pointCount++;
            }


            // Sort out derelict points
            //
            foreach (var p in entries.Where(p => !p.Value.IsUsed).Select(p => p.Key).ToArray())
            {
                entries.Remove(p);
            }

            // Reset texture array, if necessary
            //
            int maxShadowSize = (int) content.Config.ShadowMapQuality;
            // Each factor of four above six slices halves the slice size, e.g. with a quality
            // value of 2048: 6 slices keep 2048, 7 to 27 slices give 1024 (7 -> 1), and 30 slices
            // give 512 (30 -> 7 -> 1).
            for (int i = texCount; i > 6; i /= 4)
            {
                maxShadowSize /= 2;
            }

            if (texCount != TextureCount || maxShadowSize != texSize)
            {
                // Assuming that we don't need to update the viewsheds, when the texture
                // only needs to be released due to lost device

                TextureCount = -1;
                this.texSize = maxShadowSize;

                // Free it, cannot be grown automatically by Direct3D, if larger texture is required
                disposeResources();


                // With no slices nothing is created after disposal, and TextureCount becomes 0.
                if (texCount > 0)
                {
                    needToUpdateMapData = true;

                    // Create texture array
                    //
                    depthTextureArray = content.Device.CreateTexture2D(new D3D11.Texture2DDescription()
                    {
                        Format = DXGI.Format.R24G8_Typeless,
                        ArraySize = (uint)texCount,
                        MipLevels = 1,
                        Width = (uint)texSize,
                        Height = (uint)texSize,
                        SampleDescription = new DXGI.SampleDescription(1, 0),
                        Usage = D3D11.ResourceUsage.Default,
                        BindFlags = D3D11.BindFlags.DepthStencil | D3D11.BindFlags.ShaderResource,
                        CPUAccessFlags = D3D11.CpuAccessFlags.None,
                        MiscFlags = D3D11.ResourceOptionFlags.None,
                    });

                    // -------------------------

                    // Create target views for each texture
                    //
                    depthTargetViews = new D3D11.ID3D11DepthStencilView[texCount];
                    // One view per slice, so each viewshed view renders into its own slice.
                    for (int i = 0; i < depthTargetViews.Length; i++)
                    {
                        depthTargetViews[i] = content.Device.CreateDepthStencilView(depthTextureArray,
                            new D3D11.DepthStencilViewDescription()
                            {
                                ViewDimension = D3D11.DepthStencilViewDimension.Texture2DArray,
                                Format = DXGI.Format.D24_UNorm_S8_UInt,
                                Texture2DArray = new D3D11.Texture2DArrayDepthStencilView()
                                {
                                    ArraySize = 1,
                                    FirstArraySlice = (uint)i,
                                    MipSlice = 0
                                }
                            });
                    }

                    // Create resource views for whole texture array
                    this.depthResourceView = new ShaderResourceView<D3D11.ID3D11Texture2D>(content.Device, depthTextureArray,
                        new D3D11.ShaderResourceViewDescription()
                        {
                            ViewDimension = D3D.ShaderResourceViewDimension.Texture2DArray,
                            Format = DXGI.Format.R24_UNorm_X8_Typeless,
                            Texture2DArray = new D3D11.Texture2DArrayShaderResourceView()
                            {
                                MipLevels = 1,
                                MostDetailedMip = 0,
                                ArraySize = (uint)texCount,
                                FirstArraySlice = 0
                            }
                        });

                    // -------------------------
                }

                this.TextureCount = texCount;
            }

            // Updated on every call, not only after a rebuild.
            ShaderData.ViewshedCount = TextureCount;

            // True when invalidated, when the scale changed, when an entry reported a change or
            // when the array was recreated with slices.
            return needToUpdateMapData;
        }

        private void disposeResources()
        {
            // Releases the texture, its shader view and every per-slice target view; the views
            // array is then set to null so those views are not disposed again.
            MiscHelpers.Dispose(ref depthTextureArray);
            MiscHelpers.Dispose(ref depthResourceView);
            if (depthTargetViews != null)
            {
                foreach (var depthmap in depthTargetViews)
                {
                    depthmap?.Dispose();
                }
                depthTargetViews = null;
            }
        }

        public void Dispose()
        {
            disposeResources();
        }

        public partial class ViewshedEntry
        {
            // Depth texture onlhy uses the first 24 bits as unsigned Norm, so that Vector edges are exact
            // loosing 8 bits of precension
            //
            // In addition to that, even by reconstrucing the vector / edge from the previous depth map
            // errors will occur, which is amplified depending on the eye distance.
            // As we also want to have a supersampling known from iRayCast, we want to use the additional pixel
            // to play save on the unavoidable error.


            private const float FovToleranceDeg = 0.5f;

            /// <summary>
            /// Per-layer state: the parameters its views were last built for and one shadow-map
            /// ViewSettings per view; IsUsed records whether the layer was passed in the current
            /// SetViewshedPoints call.
            /// </summary>
            private readonly Viewsheds parent;
            private readonly PointLayer pnt;

            public bool IsUsed;

            public DVector3 Position = new(double.MinValue);
            public DBoundingBox SceneBBox;
            public double MinViewShedAngle;
            public double MaxViewShedAngle;
            public double? MaxViewDistance;
            public double VerticalFov;
            public bool IsZoomedView;

            public ViewSettings[] Views;

            public ViewshedEntry(Viewsheds parent, PointLayer pnt)
            {
                this.parent = parent;
                this.pnt = pnt;
            }

            /// <summary>
            /// Recreates the views only when the count changes, so an unchanged count keeps the
            /// existing ViewSettings instances.
            /// </summary>
            private void setViewCount(int texCount)
            {
                if (this.Views == null || Views.Length != texCount)
                {
                    this.Views = new ViewSettings[texCount];
                    for (int i = 0; i < Views.Length; i++)
                    {
                        Views[i] = new ViewSettings(parent.content, parent.transform, VPType.vpShadowMap, true, parent.renderOptions, null);
                    }
                }
            }
        }
    }
}
