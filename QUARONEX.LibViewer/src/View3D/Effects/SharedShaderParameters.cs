/*
 * Owns the Direct3D 11 state that every effect shares: five constant buffers at registers b0 to
 * b4, fixed sampler, rasterizer and blend states, a lazily filled cache of sampler states for
 * model materials, and a six-vertex quad facing the view. Binding is kept apart from filling:
 * SetConstantBufferBindings and SetSamplers attach the buffers and samplers to fixed registers,
 * while the Set*Parameters and SetWorldMatrix methods only pass new values to the buffers'
 * SetValue. Effects call SetRasterizerState, which picks rasterizer state, blend state and
 * topology from the EffectMode. Dispose releases everything created here, including cached model
 * samplers and the shader group store.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Drawables.Components;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Effects;

public sealed partial class SharedShaderParameters : IDisposable
{
  /// <summary>
  /// 5 equals the number of buffers in constantsBinding (registers b0 to b4), so effect-specific
  /// buffers start at b5 without replacing a shared one; adding a shared buffer means moving this
  /// value.
  /// </summary>
  public const int CustomConstBufStartIndex = 5; // index after constant buffer of type: SharedConstBufIndex
  /// <summary>
  /// Sets the element count of ClipPlanes, so the array buffer holds six Vector4 planes.
  /// </summary>
  public const int MaxClipPlaneCount = 6;

  private readonly ID3D11Device device;
  public readonly ShaderGroupStore ShaderGroups;


  public readonly ConstantBuffer<CommonShaderData> CommonData;

  public readonly ArrayConstantBuffer<Vector4> ClipPlanes;

  public readonly ConstantBuffer<ViewshedShaderData> Viewsheds;

  public readonly ConstantBuffer<MaterialShaderData> Material;

  public readonly ConstantBuffer<InstanceMatrix> WorldMatrix;

  /// <summary>
  /// The array order defines the registers: CommonData b0, ClipPlanes b1, Viewsheds b2, Material
  /// b3, WorldMatrix b4. Shader register declarations must follow the same order.
  /// </summary>
  private readonly ID3D11Buffer[] constantsBinding;

  // sampler states:
  public readonly ID3D11SamplerState SamplerStateLinearWrap;
  public readonly ID3D11SamplerState SamplerStateLinearClamp;
  public readonly ID3D11SamplerState SamplerStateAnisotropicClamp;
  public readonly ID3D11SamplerState SamplerStatePointClamp;
  public readonly ID3D11SamplerState SamplerDepthMap;

  public readonly ID3D11SamplerState SamplerStateAnisotropicWrap;

  /// <summary>
  /// Vertex-shader samplers start at s0, where SamplerStatePointClamp is the only one.
  /// </summary>
  public readonly ID3D11SamplerState[] SamplerBindingVs;
  /// <summary>
  /// Pixel-shader registers in order: s0 linear wrap, s1 linear clamp, s2 anisotropic clamp, s3
  /// point clamp, s4 depth-map comparison sampler.
  /// </summary>
  public readonly ID3D11SamplerState[] SamplerBindingPs;

  /// <summary>
  /// Guards modelSamplerStates in both GetModelSamplerState and Dispose.
  /// </summary>
  private readonly object modelSamplerStatesLockObject = new object();
  /// <summary>
  /// Cache filled on demand by GetModelSamplerState. Every state stored here is owned and disposed
  /// by this class.
  /// </summary>
  private readonly Dictionary<DrawableModel.ModelSampler, ID3D11SamplerState> modelSamplerStates = new Dictionary<DrawableModel.ModelSampler, ID3D11SamplerState>();

  // rasterizer states:
  public readonly ID3D11RasterizerState DoubleSidedRasterizerState;
  public readonly ID3D11RasterizerState DoubleSidedInversedRasterizerState;
  public readonly ID3D11RasterizerState OneSidedRasterizerState;
  public readonly ID3D11RasterizerState OneSidedInversedRasterizerState;
  public readonly ID3D11RasterizerState WireframeRasterizerState;
  public readonly ID3D11RasterizerState ShadowMapRasterizerState;

  // blend states:
  public readonly ID3D11BlendState EnabledBlendState;
  public readonly ID3D11BlendState DisabledBlendState;

  // pixel shader textures:
  public readonly PixelShaderTexture<ID3D11Texture2D> PixelShaderDepthTexture;
  public readonly PixelShaderTexture<ID3D11Texture2D> PixelShaderViewshedTexture;

  public readonly PixelShaderTexture<ID3D11Texture2D> PixelShaderSkyBoxTexture;
  public readonly PixelShaderTexture<ID3D11Texture2D> PixelShaderBrdfLutTexture;

  public readonly VertexBuffer<VertexPosition> ViewAlignedQuad;


  /// <summary>
  /// Prebuilt so SetWorldMatrixToIdentity uploads it without building a matrix each call.
  /// </summary>
  private InstanceMatrix identityMatrixShaderData = InstanceMatrix.Identity;
  /// <summary>
  /// Prebuilt for SetMaterialParametersToWhite.
  /// </summary>
  private MaterialShaderData whiteMaterial = new MaterialShaderData(Color3Ex.White3);


  public SharedShaderParameters(ID3D11Device device, View3DSessionConfig sessionConfig)
  {
    this.device = device;

    this.ShaderGroups = new ShaderGroupStore(device);

    // Applied to every sampler below except SamplerDepthMap. Direct3D reads MaxAnisotropy only for
    // anisotropic filters.
    int maxAnisotropy = 8;
    // A negative LOD bias makes the sampler pick a more detailed mip level than the computed one,
    // here half a level finer.
    float mipLodBias = -0.5f;

    this.CommonData = new ConstantBuffer<CommonShaderData>(device);
    this.ClipPlanes = new ArrayConstantBuffer<Vector4>(device, MaxClipPlaneCount);
    this.Viewsheds = new ConstantBuffer<ViewshedShaderData>(device);
    this.Material = new ConstantBuffer<MaterialShaderData>(device);
    this.WorldMatrix = new ConstantBuffer<InstanceMatrix>(device);
    this.constantsBinding = new ID3D11Buffer[] 
    {
      this.CommonData,
      this.ClipPlanes,
      this.Viewsheds,
      this.Material,
      this.WorldMatrix,
    };

    // create sampler states:
    this.SamplerStateLinearWrap = device.CreateSamplerState(new SamplerDescription()
    {
      Filter = Filter.MinMagMipLinear,
      AddressU = TextureAddressMode.Wrap,
      AddressV = TextureAddressMode.Wrap,
      AddressW = TextureAddressMode.Wrap,
      MinLOD = float.MinValue,
      MaxLOD = float.MaxValue,
      MipLODBias = mipLodBias,
      MaxAnisotropy = (uint)maxAnisotropy,
      ComparisonFunc = ComparisonFunction.Never,
      BorderColor = default
    });
    // Same as the wrap sampler except texture coordinates outside 0 to 1 clamp to the edge texels.
    // MinLOD and MaxLOD at the float extremes leave the mip range unrestricted.
    this.SamplerStateLinearClamp = device.CreateSamplerState(new SamplerDescription()
    {
      Filter = Filter.MinMagMipLinear,
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      MinLOD = float.MinValue,
      MaxLOD = float.MaxValue,
      MipLODBias = mipLodBias,
      MaxAnisotropy = (uint)maxAnisotropy,
      ComparisonFunc = ComparisonFunction.Never,
      BorderColor = default
    });

    // Anisotropic filtering with up to 8 samples; edges clamp.
    this.SamplerStateAnisotropicClamp = device.CreateSamplerState(new SamplerDescription()
    {
      Filter = Filter.Anisotropic,
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      MinLOD = float.MinValue,
      MaxLOD = float.MaxValue,
      MipLODBias = mipLodBias,
      MaxAnisotropy = (uint)maxAnisotropy,
      ComparisonFunc = ComparisonFunction.Never,
      BorderColor = default
    });

    // Nearest-texel filtering with no blending between texels or mip levels.
    this.SamplerStatePointClamp = device.CreateSamplerState(new SamplerDescription()
    {
      Filter = Filter.MinMagMipPoint,
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      MinLOD = float.MinValue,
      MaxLOD = float.MaxValue,
      MipLODBias = mipLodBias,
      MaxAnisotropy = (uint)maxAnisotropy,
      ComparisonFunc = ComparisonFunction.Never,
      BorderColor = default
    });

    // Comparison sampler: each tap is compared with the reference depth using GreaterEqual, and
    // the filtered result is a 0-to-1 fraction of passing taps. MinLOD and MaxLOD of 0 restrict it
    // to the top mip, with no bias.
    this.SamplerDepthMap = device.CreateSamplerState(new SamplerDescription()
    {
      Filter = Filter.ComparisonMinMagLinearMipPoint,
      AddressU = TextureAddressMode.Clamp,
      AddressV = TextureAddressMode.Clamp,
      AddressW = TextureAddressMode.Clamp,
      MinLOD = 0.0f,
      MaxLOD = 0.0f,
      MipLODBias = 0.0f,
      MaxAnisotropy = 0,
      ComparisonFunc = ComparisonFunction.GreaterEqual,
    });

    // Created and disposed here, but it is not part of either binding array.
    this.SamplerStateAnisotropicWrap = device.CreateSamplerState(new SamplerDescription()
    {
      Filter = Filter.Anisotropic,
      AddressU = TextureAddressMode.Wrap,
      AddressV = TextureAddressMode.Wrap,
      AddressW = TextureAddressMode.Wrap,
      MinLOD = float.MinValue,
      MaxLOD = float.MaxValue,
      MipLODBias = mipLodBias,
      MaxAnisotropy = (uint)maxAnisotropy,
      ComparisonFunc = ComparisonFunction.Never,
      BorderColor = default
    });

    this.SamplerBindingVs = new ID3D11SamplerState[] { SamplerStatePointClamp };
    this.SamplerBindingPs = new ID3D11SamplerState[] { SamplerStateLinearWrap, SamplerStateLinearClamp, SamplerStateAnisotropicClamp, SamplerStatePointClamp, SamplerDepthMap };

    // One description is mutated step by step, so each state below inherits every setting made
    // earlier; reordering these lines changes the states.
    RasterizerDescription rasterizerDesc = DXHelpers.DefaultRasterizerDescription();
    // With culling off, the winding flag changes only which side the rasterizer reports as front,
    // so the inversed double-sided state differs from the plain one in facing only.
    rasterizerDesc.CullMode = CullMode.None;
    rasterizerDesc.FrontCounterClockwise = true;
    rasterizerDesc.FillMode = FillMode.Solid;
    rasterizerDesc.MultisampleEnable = false;
    rasterizerDesc.AntialiasedLineEnable = false;
    this.DoubleSidedRasterizerState = device.CreateRasterizerState(rasterizerDesc);
    rasterizerDesc.FrontCounterClockwise = false;
    this.DoubleSidedInversedRasterizerState = device.CreateRasterizerState(rasterizerDesc);
    // Back-face culling: the plain state keeps counter-clockwise triangles, and the inversed state
    // keeps clockwise ones.
    rasterizerDesc.CullMode = CullMode.Back;
    rasterizerDesc.FrontCounterClockwise = true;
    this.OneSidedRasterizerState = device.CreateRasterizerState(rasterizerDesc);
    rasterizerDesc.FrontCounterClockwise = false;
    this.OneSidedInversedRasterizerState = device.CreateRasterizerState(rasterizerDesc);
    // Wireframe turns culling back off, so wire edges of back faces still draw; counter-clockwise
    // winding is restored.
    rasterizerDesc.FrontCounterClockwise = true;
    rasterizerDesc.CullMode = CullMode.None;
    rasterizerDesc.FillMode = FillMode.Wireframe;
    rasterizerDesc.MultisampleEnable = true;
    this.WireframeRasterizerState = device.CreateRasterizerState(rasterizerDesc);

    // The shadow state inherits CullMode None and counter-clockwise winding from the wireframe
    // step. It then goes back to solid fill and negates the default depth bias and clamp from
    // DXHelpers, with a slope-scaled bias of -1.
    rasterizerDesc.FillMode = FillMode.Solid;
    rasterizerDesc.MultisampleEnable = false;
    rasterizerDesc.DepthBias *= -1;
    rasterizerDesc.DepthBiasClamp *= -1;
    rasterizerDesc.SlopeScaledDepthBias = -1.0f;
    this.ShadowMapRasterizerState = device.CreateRasterizerState(rasterizerDesc);


    // standard alpha blending:
    BlendDescription blendDesc = DXHelpers.DefaultBlendDescription();
    // Colour = src * srcAlpha + dst * (1 - srcAlpha). For example, src 1.0 with alpha 0.25 over
    // dst 0.0 gives 0.25.
    blendDesc.RenderTarget[0].BlendEnable = true;
    blendDesc.RenderTarget[0].BlendOperation = BlendOperation.Add;
    blendDesc.RenderTarget[0].SourceBlend = Blend.SourceAlpha;
    blendDesc.RenderTarget[0].DestinationBlend = Blend.InverseSourceAlpha;
    blendDesc.RenderTarget[0].BlendOperationAlpha = BlendOperation.Add;
    // Alpha is added with factor One on both sides, so the stored alpha is srcAlpha + dstAlpha.
    blendDesc.RenderTarget[0].SourceBlendAlpha = Blend.One;
    blendDesc.RenderTarget[0].DestinationBlendAlpha = Blend.One;
    blendDesc.RenderTarget[0].RenderTargetWriteMask = ColorWriteEnable.All;
    this.EnabledBlendState = device.CreateBlendState(blendDesc);
    // DisabledBlendState is built from a fresh default description, so none of the settings above
    // carry into it.
    blendDesc = DXHelpers.DefaultBlendDescription();
    this.DisabledBlendState = device.CreateBlendState(blendDesc);

    // These shared textures take pixel-shader registers t7 to t10.
    this.PixelShaderDepthTexture = new PixelShaderTexture<ID3D11Texture2D>(7); // starting from t7
    this.PixelShaderViewshedTexture = new PixelShaderTexture<ID3D11Texture2D>(8); // starting from t8
    this.PixelShaderSkyBoxTexture = new PixelShaderTexture<ID3D11Texture2D>(9); // t9
    this.PixelShaderBrdfLutTexture = new PixelShaderTexture<ID3D11Texture2D>(10); // t10
    // Six vertices form two triangles; SetCommonAndClipPlanesParameters rewrites them on every
    // call.
    this.ViewAlignedQuad = new VertexBuffer<VertexPosition>(device, 6, false);
  }

  /// <summary>
  /// Only the plain point and line list or strip topologies count; every other value, including
  /// adjacency variants, returns false.
  /// </summary>
  private static bool IsLineOrPoint(PrimitiveTopology primitiveTopology)
  {
    switch (primitiveTopology)
    {
      case PrimitiveTopology.PointList:
      case PrimitiveTopology.LineList:
      case PrimitiveTopology.LineStrip:
        return true;
      default:
        return false;
    }
  }

  /// <summary>
  /// Depth-only mode takes priority over all other flags: it always gets the shadow rasterizer with
  /// blending off, whatever the wireframe, facing or alpha flags say. Otherwise, wireframe mode or
  /// any point or line topology selects the wireframe state, so points and lines are never culled.
  /// For example, TriangleList with OneSided and InversedFacing selects
  /// OneSidedInversedRasterizerState. Blending is enabled only when HasAlphaBlending is true. The
  /// topology is set here as well, so callers need no separate call.
  /// </summary>
  public void SetRasterizerState(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode effectMode)
  {
    ID3D11RasterizerState rasterizerState;
    ID3D11BlendState blendState;

    if (effectMode.IsDepthOnly())
    {
      rasterizerState = this.ShadowMapRasterizerState;
      blendState = this.DisabledBlendState;
    }
    else
    {
      if (effectMode.IsWireframe() || IsLineOrPoint(primitiveTopology))
        rasterizerState = this.WireframeRasterizerState;
      else if (effectMode.IsOneSided())
      {
        if (effectMode.IsInversedFacing())
          rasterizerState = this.OneSidedInversedRasterizerState;
        else
          rasterizerState = this.OneSidedRasterizerState;
      }
      else
      {
        if (effectMode.IsInversedFacing())
          rasterizerState = this.DoubleSidedInversedRasterizerState;
        else
          rasterizerState = this.DoubleSidedRasterizerState;
      }

      if (effectMode.HasAlphaBlending())
        blendState = this.EnabledBlendState;
      else
        blendState = this.DisabledBlendState;
    }

    context.RSSetState(rasterizerState);

    context.OMSetBlendState(blendState);

    context.IASetPrimitiveTopology(primitiveTopology);
  }

  /// <summary>
  /// Binds the same five buffers to both stages at b0 to b4. It only needs repeating if something
  /// else rebinds those registers.
  /// </summary>
  public void SetConstantBufferBindings(ID3D11DeviceContext context)
  {
    context.VSSetConstantBuffers(0, (uint)constantsBinding.Length, constantsBinding);
    context.PSSetConstantBuffers(0, (uint)constantsBinding.Length, constantsBinding);
  }

  /// <summary>
  /// Fills s0 for the vertex stage and s0 to s4 for the pixel stage from the binding arrays.
  /// </summary>
  public void SetSamplers(ID3D11DeviceContext context)
  {
    context.VSSetSamplers(0, (uint)this.SamplerBindingVs.Length, this.SamplerBindingVs);
    context.PSSetSamplers(0, (uint)this.SamplerBindingPs.Length, this.SamplerBindingPs);
  }

  /// <summary>
  /// Lookup and creation run under one lock, so two threads asking for an equal key get the same
  /// state instead of creating two. Keys the dictionary treats as equal share one state. Callers
  /// must not dispose the result, because Dispose releases it.
  /// </summary>
  public ID3D11SamplerState GetModelSamplerState(DrawableModel.ModelSampler modelSampler)
  {
    lock (this.modelSamplerStatesLockObject)
    {
      ID3D11SamplerState samplerState;
      if (this.modelSamplerStates.TryGetValue(modelSampler, out samplerState))
        return samplerState;
      ID3D11SamplerState newSamplerState = this.device.CreateSamplerState(modelSampler.Description);
      this.modelSamplerStates.Add(modelSampler, newSamplerState);
      return newSamplerState;
    }
  }

  public unsafe void SetCommonAndClipPlanesParameters(ID3D11DeviceContext context, ViewSettings view, ShadowMaps shadowMaps, QUARONEX.LibViewer.View3D.Helpers.ContentLoading.Viewsheds viewsheds)
  {
    this.SetCommonParameters(context, view, shadowMaps);
    this.SetClipPlanesParameters(context, view);

    // Without the viewshed flag, the Viewsheds buffer keeps whatever it last held.
    if (view.EffectMode.HasViewsheds())
      this.SetViewshedParameters(context, view, viewsheds);

    // render quad (for albedo group render geometry):
    Vector3* viewAlignedQuadData = (Vector3*)context.Map(this.ViewAlignedQuad, MapMode.WriteDiscard).DataPointer;
    // Corners are vLook ± vRight ± vUp, with no eye position added: 0 top-right, 1 top-left, 2
    // bottom-right, 3 bottom-left.
    viewAlignedQuadData[0] = view.vRight + view.vUp + view.vLook;
    viewAlignedQuadData[1] = -view.vRight + view.vUp + view.vLook;
    viewAlignedQuadData[2] = view.vRight - view.vUp + view.vLook;
    viewAlignedQuadData[3] = -view.vRight - view.vUp + view.vLook;
    // Vertices 3, 4 and 5 reuse corners 2 and 1, giving triangles (TR, TL, BR) and (BL, BR, TL),
    // which wind the same way.
    viewAlignedQuadData[4] = viewAlignedQuadData[2];
    viewAlignedQuadData[5] = viewAlignedQuadData[1];
    context.Unmap(this.ViewAlignedQuad, 0);
  }

  public void SetCommonParameters(ID3D11DeviceContext context, ViewSettings view, ShadowMaps shadows)
  {
    GlobalRenderOptions renderOptions = view.RenderOptions;
    CommonShaderData shaderData = new CommonShaderData();

    shaderData.ViewProj = view.viewProjMatrix;
    shaderData.EyePosition = view.vEye;

    // Fog is written only for a skybox background with fog on. Because skyFogStart is 0, FogStart
    // becomes 0 and FogDensity becomes 1 / FogMaxVisibility; a visibility of 1000 gives a density
    // of 0.001. A visibility of 0 makes the float division yield infinity.
    if (renderOptions.BackgroundMode == BackgroundMode.SkyBoxTextures && renderOptions.FogEnabled)
    {
      float skyFogStart = 0.0f;

      shaderData.FogStart = skyFogStart * renderOptions.FogMaxVisibility;
      shaderData.FogDensity = 1.0f / (renderOptions.FogMaxVisibility - shaderData.FogStart);
      shaderData.FogColor = renderOptions.BgColor;
    }

    else
    {
      // Zero density with black colour is what the shader receives in every other background or
      // fog case.
      shaderData.FogStart = 0.0f;
      shaderData.FogDensity = 0.0f;
      shaderData.FogColor = Color3Ex.Black3;
    }

    // LIGHT PARAMETERS:
    shaderData.LightDirection = -renderOptions.LightDir;
    shaderData.SkyTopColor = renderOptions.SkyTopColor.ToColor4();
    shaderData.SkyMiddleColor = renderOptions.SkyMiddleColor.ToColor4();
    shaderData.SkyBottomColor = renderOptions.SkyBottomColor.ToColor4();
    // The ambient level is converted from sRGB to linear, then splits the light colour into
    // diffuse = (1 - a) * colour and ambient = a * colour, so the two parts add up to the light
    // colour. For example, linear a = 0.2 with a white light gives diffuse 0.8 and ambient 0.2.
    float linearAmbient = MathHelper.SRgbToLinear(renderOptions.LightAmbient);
    Color3 diffuseFactor = new Color3(1.0f - linearAmbient);
    shaderData.LightDiffuseColor = Color3Extensions.Multiplied(in diffuseFactor, in renderOptions.LightColor);
    Color3 ambientFactor = new Color3(linearAmbient);
    shaderData.LightAmbientColor = Color3Extensions.Multiplied(in ambientFactor, in renderOptions.LightColor);
    // The shader receives 1 minus the option value, not the option itself.
    shaderData.AmbientSpecularMetallicScale = 1.0f - renderOptions.LightAmbientSpecularMetallicScale;

    // set viewshed/shadow map parameters:

    shaderData.m_bVisualizeCascades = false;
    shaderData.LightView = new Matrix4x4();
    shaderData.m_fMinBorderPadding = 0.0f;
    shaderData.m_fMaxBorderPadding = 0.0f;
    shaderData.m_fCascadeBlendArea = 0.0f;
    shaderData.m_fTexelSize = 0.0f;
    shaderData.m_vCascadeScale0 = new Vector4();
    shaderData.m_vCascadeOffset0 = new Vector4();
    shaderData.m_fDepthBias0 = 0.0f;
    shaderData.m_vCascadeScale1 = new Vector4();
    shaderData.m_vCascadeOffset1 = new Vector4();
    shaderData.m_fDepthBias1 = 0.0f;
    shaderData.m_vCascadeScale2 = new Vector4();
    shaderData.m_vCascadeOffset2 = new Vector4();
    shaderData.m_fDepthBias2 = 0.0f;

    if (view.EffectMode.HasShadow())
    {
      shaderData.m_bVisualizeCascades = shadows.VisualizeShadowMapCascades;
      // System.Numerics multiplies row vectors, so the translation from getLocalFromWorld is
      // applied before the light's view matrix.
      shaderData.LightView = Matrix4x4.CreateTranslation(view.Transform.getLocalFromWorld(shadows.LightViewSettings.vOrigin, view.vOrigin)) * shadows.LightViewSettings.viewMatrix;
      // For a 2048-texel cascade: min padding 2/2048 ≈ 0.00098, max padding 2046/2048 ≈ 0.99902,
      // texel size 1/2048. The paddings bound a region two texels in from each edge.
      shaderData.m_fMinBorderPadding = 2.0f / shadows.CascadeTextureSize;
      shaderData.m_fMaxBorderPadding = (shadows.CascadeTextureSize - 2) / (float) shadows.CascadeTextureSize;
      shaderData.m_fCascadeBlendArea = shadows.BlendBetweenCascadesAmount;
      shaderData.m_fTexelSize = 1.0f / shadows.CascadeTextureSize;

      // Together these map clip-space x and y from -1..1 to texture 0..1 with y flipped: x' = 0.5x
      // + 0.5 and y' = -0.5y + 0.5, so clip (1, 1) becomes texture (1, 0).
      Matrix4x4 cascadeScale = Matrix4x4.CreateScale(0.5f, -0.5f, 1.0f);
      Matrix4x4 cascadeTranslation = Matrix4x4.CreateTranslation(0.5f, 0.5f, 0.0f);

      for (int index = 0; index < shadows.CascadeCount; ++index)
      {
        Matrix4x4 proj = shadows.GetCascadeProjectionMatrix(index);
        Matrix4x4 finalMatrix = proj * cascadeScale * cascadeTranslation;
        // Only the diagonal and the translation row of the combined matrix are kept; any
        // off-diagonal terms of the cascade projection are dropped.
        Vector4 scale = new Vector4(finalMatrix.M11, finalMatrix.M22, finalMatrix.M33, 1.0f);
        Vector4 translation = new Vector4(finalMatrix.Translation, 0.0f);
        // The per-cascade bias is scaled by 3 and by the global ShadowMapBias.
        float depthBias = shadows.GetDepthBias(index) * 3.0f * shadows.ShadowMapBias;
        // Only cascades 0 to 2 have fields; for a higher index the values are computed and then
        // discarded.
        switch (index)
        {
          case 0:
            shaderData.m_vCascadeScale0 = scale;
            shaderData.m_vCascadeOffset0 = translation;
            shaderData.m_fDepthBias0 = depthBias;
            break;
          case 1:
            shaderData.m_vCascadeScale1 = scale;
            shaderData.m_vCascadeOffset1 = translation;
            shaderData.m_fDepthBias1 = depthBias;
            break;
          case 2:
            shaderData.m_vCascadeScale2 = scale;
            shaderData.m_vCascadeOffset2 = translation;
            shaderData.m_fDepthBias2 = depthBias;
            break;
        }
      }
    }

    // The whole struct is uploaded in one SetValue call, after all fields are final.
    this.CommonData.SetValue(context, shaderData);
  }

  public void SetViewshedParameters(ID3D11DeviceContext context, ViewSettings view, QUARONEX.LibViewer.View3D.Helpers.ContentLoading.Viewsheds viewsheds)
  {
    // Copies the precomputed viewshed data unchanged.
    this.Viewsheds.SetValue(context, viewsheds.ShaderData);
  }

  public void SetMaterialParametersToWhite(ID3D11DeviceContext context)
  {
    this.Material.SetValue(context, this.whiteMaterial);
  }

  public void SetMaterialParameters(ID3D11DeviceContext context, Color3 color)
  {
    // A new MaterialShaderData is built from the colour on each call; the white variant above
    // reuses a cached one instead.
    MaterialShaderData shaderData = new MaterialShaderData(color);
    this.Material.SetValue(context, shaderData);
  }

  public void SetWorldMatrixToIdentity(ID3D11DeviceContext context)
  {
    this.WorldMatrix.SetValue(context, this.identityMatrixShaderData);
  }

  /// <summary>
  /// The overloads differ only in how the InstanceMatrix is built: translation only, uniform scale,
  /// per-axis scale, or a full matrix. Each then uploads the result to b4.
  /// </summary>
  public void SetWorldMatrix(ID3D11DeviceContext context, in Vector3 translation)
  {
    InstanceMatrix.Translation(translation, out InstanceMatrix shaderData);
    this.WorldMatrix.SetValue(context, shaderData);
  }

  public void SetWorldMatrix(ID3D11DeviceContext context, float scale, in Vector3 translation)
  {
    InstanceMatrix.ScalingTranslation(scale, translation, out InstanceMatrix shaderData);
    this.WorldMatrix.SetValue(context, shaderData);
  }

  public void SetWorldMatrix(ID3D11DeviceContext context, in Vector3 scale, in Vector3 translation)
  {
    InstanceMatrix.ScalingTranslation(scale, translation, out InstanceMatrix shaderData);
    this.WorldMatrix.SetValue(context, shaderData);
  }

  public void SetWorldMatrix(ID3D11DeviceContext context, in Matrix4x4 matrix)
  {
    InstanceMatrix.Create(matrix, out InstanceMatrix shaderData);
    this.WorldMatrix.SetValue(context, shaderData);
  }

  /// <summary>
  /// Every state, buffer and the shader store created in the constructor is released. The cache is
  /// emptied under the same lock that GetModelSamplerState uses, so disposal does not run in the
  /// middle of a cache insert.
  /// </summary>
  public void Dispose()
  {
    this.ShaderGroups.Dispose();
    this.CommonData.Dispose();
    this.ClipPlanes.Dispose();
    this.Viewsheds.Dispose();
    this.Material.Dispose();
    this.WorldMatrix.Dispose();
    this.SamplerStateLinearWrap.Dispose();
    this.SamplerStateLinearClamp.Dispose();
    this.SamplerStateAnisotropicClamp.Dispose();
    this.SamplerStatePointClamp.Dispose();
    this.SamplerDepthMap.Dispose();
    this.SamplerStateAnisotropicWrap.Dispose();
    this.DoubleSidedRasterizerState.Dispose();
    this.DoubleSidedInversedRasterizerState.Dispose();
    this.OneSidedRasterizerState.Dispose();
    this.OneSidedInversedRasterizerState.Dispose();
    this.WireframeRasterizerState.Dispose();
    this.ShadowMapRasterizerState.Dispose();
    this.EnabledBlendState.Dispose();
    this.DisabledBlendState.Dispose();
    this.ViewAlignedQuad.Dispose();
    lock (this.modelSamplerStatesLockObject)
    {
      foreach (ID3D11SamplerState samplerState in this.modelSamplerStates.Values)
        samplerState.Dispose();
      this.modelSamplerStates.Clear();
    }
  }
}
