// Plain stand-ins for the original 3D viewer shaders, which are not in the first commit: every group gets one
// vertex and one pixel shader whose signatures and constant buffers fit the C# side, so the viewer draws its
// geometry flat-shaded (no lighting, fog, shadows, clip planes or viewsheds; of the textures only the models'
// colour texture and the terrain's draped map texture are drawn). tools/build-shaders.sh compiles them into
// ResView3DEffects.resx; this file is put in front of each shader source by that build.

// b0..b4 in the order of SharedShaderParameters.constantsBinding; the layouts follow the C# structs.
cbuffer CommonShaderData : register(b0) // Types.cs CommonShaderData (432 bytes)
{
    float4 ViewProj[4]; // row_major float4x4 (rows)
    float3 EyePosition;
    float FogDensity;
    float3 FogColor;
    float FogStart;
    float3 LightDirection;
    float AmbientSpecularMetallicScale;
    float3 LightDiffuseColor;
    float3 LightAmbientColor;
    float _pad0;
    float3 _pad1;
    bool m_bVisualizeCascades;
    float4 LightView[4];
    float m_fMinBorderPadding;
    float m_fMaxBorderPadding;
    float m_fCascadeBlendArea;
    float m_fTexelSize;
    float4 m_vCascadeOffset0;
    float4 m_vCascadeOffset1;
    float4 m_vCascadeOffset2;
    float4 m_vCascadeScale0;
    float4 m_vCascadeScale1;
    float4 m_vCascadeScale2;
    float m_fDepthBias0;
    float3 _pad2;
    float m_fDepthBias1;
    float3 _pad3;
    float m_fDepthBias2;
    float3 _pad4;
    float4 SkyTopColor;
    float4 SkyMiddleColor;
    float4 SkyBottomColor;
};

cbuffer ClipPlanes : register(b1) // ArrayConstantBuffer<Vector4>(MaxClipPlaneCount)
{
    float4 ClipPlane[6];
};

cbuffer Material : register(b3) // MaterialShaderData (48 bytes)
{
    float3 AlbedoFactor;
    float OpacityFactor;
    float3 EmissiveFactor;
    float AlphaClipOff;
    float OcclusionFactor;
    float RoughnessFactor;
    float MetallicFactor;
    float NormalMapScale;
};

cbuffer WorldMatrix : register(b4) // InstanceMatrix (112 bytes)
{
    float4 World[4];
    float4 WorldInverseTranspose[3];
};

// One interface between every vertex and pixel shader, so any pair of groups links.
struct PSIn
{
    float4 Pos : SV_Position;
    float4 Color : COLOR0;
    float2 TexC : TEXCOORD0;
};

// p times the rows of a row-major matrix (System.Numerics layout, uploaded untransposed).
#define MUL_ROWS(p, m) ((p).x * m[0] + (p).y * m[1] + (p).z * m[2] + m[3])

#define MATERIAL_COLOR float4(AlbedoFactor, OpacityFactor)
