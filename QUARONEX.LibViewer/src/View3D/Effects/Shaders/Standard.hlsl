// Plain stand-in (not the original shader): position through the world (or instance) matrix and ViewProj;
// the colour is the material colour, times the vertex colour where the layout has one (VERTCOLOR), times the
// colour texture (t0, sampler s5) at TEXCOORD0 in the ColTex groups (COLTEX).
// INSTANCED takes the per-instance matrix rows of InstanceMatrix.InstanceElements; SKY the sky colour.
struct VSIn
{
    float3 Pos : POSITION;
#ifdef VERTCOLOR
    float4 Color : COLOR0;
#endif
#ifdef COLTEX
    float2 TexC : TEXCOORD0;
#endif
#ifdef INSTANCED
    float4 M0 : INSTANCEMATRIX0;
    float4 M1 : INSTANCEMATRIX1;
    float4 M2 : INSTANCEMATRIX2;
    float4 M3 : INSTANCEMATRIX3;
#endif
};

PSIn VSMain(VSIn i)
{
    PSIn o;
#ifdef INSTANCED
    float4 wp = i.Pos.x * i.M0 + i.Pos.y * i.M1 + i.Pos.z * i.M2 + i.M3;
#else
    float4 wp = MUL_ROWS(i.Pos, World);
#endif
    o.Pos = wp.x * ViewProj[0] + wp.y * ViewProj[1] + wp.z * ViewProj[2] + wp.w * ViewProj[3];
#ifdef SKY
    o.Color = SkyMiddleColor;
#else
    o.Color = MATERIAL_COLOR;
#endif
#ifdef VERTCOLOR
    o.Color *= i.Color;
#endif
#ifdef COLTEX
    o.TexC = i.TexC;
#else
    o.TexC = 0;
#endif
    return o;
}

#ifdef COLTEX
Texture2D ColorTex : register(t0);
SamplerState ColorSampler : register(s5);
#endif

float4 PSMain(PSIn i) : SV_Target
{
#ifdef COLTEX
    return i.Color * ColorTex.Sample(ColorSampler, i.TexC);
#else
    return i.Color;
#endif
}
