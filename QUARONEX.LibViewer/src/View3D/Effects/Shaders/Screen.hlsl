// Plain stand-in (not the original shader): a screen quad that shows the texture at t0 unchanged (texture
// copy, eye-dome lighting without its darkening, stereo image without its colour modes).
// COPYQUAD: POSITION in unit space (CopyTextureEffect); INDEXQUAD: corner indices (StereoCombineEffect);
// otherwise POSITION in clip space (EyeDomeLightingEffect).
Texture2D Tex : register(t0);
SamplerState LinearClamp : register(s1);

#if defined(INDEXQUAD)
void VSMain(int2 pos : POSITION, out float4 oPos : SV_Position, out float2 oTexC : TEXCOORD0)
{
    oTexC = float2(pos);
    oPos = float4(oTexC * float2(2, -2) + float2(-1, 1), 0, 1);
}
#elif defined(COPYQUAD)
void VSMain(float2 pos : POSITION, float2 texC : TEXCOORD0, out float4 oPos : SV_Position, out float2 oTexC : TEXCOORD0)
{
    oTexC = texC;
    oPos = float4(pos * float2(2, -2) + float2(-1, 1), 0, 1);
}
#else
void VSMain(float3 pos : POSITION, float2 texC : TEXCOORD0, out float4 oPos : SV_Position, out float2 oTexC : TEXCOORD0)
{
    oTexC = texC;
    oPos = float4(pos, 1);
}
#endif

float4 PSMain(float4 pos : SV_Position, float2 texC : TEXCOORD0) : SV_Target
{
    return Tex.Sample(LinearClamp, texC);
}
