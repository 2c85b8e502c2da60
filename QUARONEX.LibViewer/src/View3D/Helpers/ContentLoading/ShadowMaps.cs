using System.Numerics;
using D3D = Vortice.Direct3D;
using D3D11 = Vortice.Direct3D11;
using DXGI = Vortice.DXGI;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading
{
    /// <summary>
    /// Cascaded shadow maps: depth maps of the scene seen from the light, one per cascade, each an
    /// orthographic square around the view position (the last one holds the whole scene box), in
    /// one texture array that the shaders read at slot t7.
    /// </summary>
    public sealed class ShadowMaps : IDisposable
    {
        public readonly DXContent content;
        public readonly GlobalCoordTransform transform;
        public readonly GlobalRenderOptions renderOptions;

        public const int MaxCascadeCount = 3;

        /// <summary>Each cascade is this much smaller than the next one.</summary>
        private const float CascadeShrink = 0.25f;

        public int CascadeCount { get; private set; } = MaxCascadeCount;

        /// <summary>Edge length of each cascade's depth map in texels.</summary>
        public int CascadeTextureSize { get; private set; }

        /// <summary>Part of a cascade (0..1) in which it is blended with the next one.</summary>
        public float BlendBetweenCascadesAmount = 0.2f;

        /// <summary>Factor on the depth bias of every cascade.</summary>
        public float ShadowMapBias = 1f;

        public bool VisualizeShadowMapCascades = false;

        /// <summary>The light's view (origin at the scene box centre, looking along the light); the cascades share its view matrix.</summary>
        public readonly ViewSettings LightViewSettings;

        private readonly ViewSettings[] cascadeViews = new ViewSettings[MaxCascadeCount];
        private readonly Matrix4x4[] cascadeProjections = new Matrix4x4[MaxCascadeCount];
        private readonly float[] depthBiases = new float[MaxCascadeCount];

        private D3D11.ID3D11Texture2D? depthTextureArray;
        private D3D11.ID3D11DepthStencilView[]? depthTargetViews;
        private ShaderResourceView<D3D11.ID3D11Texture2D>? depthResourceView;

        private bool invalid = true;
        private Vector3 lastLightDir;
        private DBoundingBox lastBox;
        private Vector4[] lastCascades = new Vector4[MaxCascadeCount];

        public ShadowMaps(DXContent content, GlobalCoordTransform transform, GlobalRenderOptions renderOptions)
        {
            this.content = content;
            this.transform = transform;
            this.renderOptions = renderOptions;
            LightViewSettings = new ViewSettings(content, transform, VPType.vpShadowMap, false, renderOptions, null);
            for (int i = 0; i < cascadeViews.Length; i++)
                cascadeViews[i] = new ViewSettings(content, transform, VPType.vpShadowMap, false, renderOptions, null);
        }

        /// <summary>Forces the maps to be drawn again on the next <see cref="GenerateShadowMaps"/>.</summary>
        public void InvalidateShadowMaps()
        {
            invalid = true;
        }

        public Matrix4x4 GetCascadeProjectionMatrix(int index) => cascadeProjections[index];

        /// <summary>Depth of one texel of the cascade, in the cascade's depth range (0..1).</summary>
        public float GetDepthBias(int index) => depthBiases[index];

        /// <summary>
        /// Fits the cascades to the scene box and the view, and draws the depth maps (with
        /// renderObjects) when the light, the box or a cascade changed, or when generateNeeded is set.
        /// </summary>
        public void GenerateShadowMaps(ID3D11DeviceContext context, ViewSettings view, Vector3 lightDir, in DBoundingBox sceneBox,
            float preferredResolution, bool generateNeeded, Action<ViewSettings, ID3D11DeviceContext> renderObjects)
        {
            // An inverted (never included) box means there is nothing that casts shadows.
            if (!(sceneBox.Max.X >= sceneBox.Min.X) || !(sceneBox.Max.Y >= sceneBox.Min.Y) || !(sceneBox.Max.Z >= sceneBox.Min.Z))
                return;

            int size = (int) content.Config.ShadowMapQuality;
            if (size != CascadeTextureSize || depthTextureArray == null)
            {
                createTextures(size);
                generateNeeded = true;
            }

            DVector3 center = (sceneBox.Min + sceneBox.Max) * 0.5;
            float radius = Math.Max(transform.getLocalFromWorldVector(sceneBox.Max - sceneBox.Min).Length() * 0.5f, 1e-3f);
            lightDir = Vector3.Normalize(lightDir);

            var lightView = LightViewSettings;
            lightView.vOrigin = center;
            lightView.vEye = lightDir * radius;
            // ViewSettings look along -vLook.
            lightView.vLook = lightDir;
            lightView.vUp = Math.Abs(lightDir.Z) > 0.99f ? Vector3.UnitY : Vector3.UnitZ;
            lightView.initViewportSpecial(0, 0, size, size, false, Matrix4x4Ex.OrthoRH(2 * radius, 2 * radius, 2 * radius, 0), 0, 2 * radius);

            // The view position in the light's view space decides where the smaller cascades lie.
            Vector3 viewPos = transform.getLocalFromWorld(center, view.GetWorldEyePosition());
            Vector3 viewPosLight = Vector3.Transform(viewPos, lightView.viewMatrix);

            // The finest cascade is not made finer than the preferred resolution (metres per texel).
            float minExtent = preferredResolution < float.MaxValue
                ? transform.getLocalFromMetricVector(new Vector3(preferredResolution, 0, 0)).X * size * 0.5f
                : 0f;

            bool changed = generateNeeded || invalid || lightDir != lastLightDir || !sceneBox.Equals(lastBox);
            for (int i = 0; i < CascadeCount; i++)
            {
                float extent = radius * MathF.Pow(CascadeShrink, CascadeCount - 1 - i);
                extent = Math.Min(Math.Max(extent, minExtent), radius);
                float cx = 0, cy = 0;
                if (i < CascadeCount - 1)
                {
                    // Cascade centres move in whole texels, so the maps don't shimmer while the view moves.
                    float texel = 2 * extent / size;
                    cx = MathF.Round(viewPosLight.X / texel) * texel;
                    cy = MathF.Round(viewPosLight.Y / texel) * texel;
                }
                var cascade = new Vector4(cx, cy, extent, radius);
                if (cascade != lastCascades[i])
                {
                    lastCascades[i] = cascade;
                    changed = true;
                }
                cascadeProjections[i] = Matrix4x4Ex.OrthoOffCenterRH(cx - extent, cx + extent, cy - extent, cy + extent, 2 * radius, 0);
                depthBiases[i] = (2 * extent / size) / (2 * radius);
            }

            if (!changed)
                return;
            invalid = false;
            lastLightDir = lightDir;
            lastBox = sceneBox;

            content.SharedShaderParameters.PixelShaderDepthTexture.SetResource(context, null!);
            for (int i = 0; i < CascadeCount; i++)
            {
                var cascadeView = cascadeViews[i];
                cascadeView.vOrigin = lightView.vOrigin;
                cascadeView.vEye = lightView.vEye;
                cascadeView.vLook = lightView.vLook;
                cascadeView.vUp = lightView.vUp;
                cascadeView.initViewportSpecial(0, 0, size, size, false, cascadeProjections[i], 0, 2 * radius);
                cascadeView.SetEffectMode(EffectMode.None);

                context.OMSetRenderTargets(Array.Empty<D3D11.ID3D11RenderTargetView>(), depthTargetViews![i]);
                // Reversed depth: far is 0.
                context.ClearDepthStencilView(depthTargetViews[i], D3D11.DepthStencilClearFlags.Depth | D3D11.DepthStencilClearFlags.Stencil, 0f, 0);
                cascadeView.setActiveLight(context);
                renderObjects(cascadeView, context);
            }
            context.OMSetRenderTargets(Array.Empty<D3D11.ID3D11RenderTargetView>(), null);
            content.SharedShaderParameters.PixelShaderDepthTexture.SetResource(context, depthResourceView!);
        }

        private void createTextures(int size)
        {
            disposeResources();
            CascadeTextureSize = size;
            depthTextureArray = content.Device.CreateTexture2D(new D3D11.Texture2DDescription()
            {
                Format = DXGI.Format.R24G8_Typeless,
                ArraySize = (uint)CascadeCount,
                MipLevels = 1,
                Width = (uint)size,
                Height = (uint)size,
                SampleDescription = new DXGI.SampleDescription(1, 0),
                Usage = D3D11.ResourceUsage.Default,
                BindFlags = D3D11.BindFlags.DepthStencil | D3D11.BindFlags.ShaderResource,
                CPUAccessFlags = D3D11.CpuAccessFlags.None,
                MiscFlags = D3D11.ResourceOptionFlags.None,
            });
            depthTargetViews = new D3D11.ID3D11DepthStencilView[CascadeCount];
            for (int i = 0; i < depthTargetViews.Length; i++)
            {
                depthTargetViews[i] = content.Device.CreateDepthStencilView(depthTextureArray,
                    new D3D11.DepthStencilViewDescription()
                    {
                        ViewDimension = D3D11.DepthStencilViewDimension.Texture2DArray,
                        Format = DXGI.Format.D24_UNorm_S8_UInt,
                        Texture2DArray = new D3D11.Texture2DArrayDepthStencilView() { ArraySize = 1, FirstArraySlice = (uint)i, MipSlice = 0 }
                    });
            }
            depthResourceView = new ShaderResourceView<D3D11.ID3D11Texture2D>(content.Device, depthTextureArray,
                new D3D11.ShaderResourceViewDescription()
                {
                    ViewDimension = D3D.ShaderResourceViewDimension.Texture2DArray,
                    Format = DXGI.Format.R24_UNorm_X8_Typeless,
                    Texture2DArray = new D3D11.Texture2DArrayShaderResourceView() { MipLevels = 1, MostDetailedMip = 0, ArraySize = (uint)CascadeCount, FirstArraySlice = 0 }
                });
            invalid = true;
        }

        private void disposeResources()
        {
            MiscHelpers.Dispose(ref depthTextureArray);
            MiscHelpers.Dispose(ref depthResourceView);
            if (depthTargetViews != null)
            {
                foreach (var target in depthTargetViews)
                    target?.Dispose();
                depthTargetViews = null;
            }
        }

        public void Dispose()
        {
            disposeResources();
        }
    }
}
