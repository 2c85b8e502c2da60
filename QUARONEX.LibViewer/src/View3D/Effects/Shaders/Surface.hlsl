// Plain stand-in (not the original shader): the terrain tile vertex at grid index (VertexIndex) is placed
// from the tile origin, its cell size (diag.xy) and the height in the data texture (diag.z per height unit;
// the texture has SurfaceTile.OVERLAP1 = 8 more cells on each side, DATA_TEX_SIZE = 256 cells in all);
// the pixel shader outputs the surface's material colour, or with an external texture (the draped layers'
// map texture, useTexExt) that texture's colour over the tile (texOffset/texScale), laid over the material
// colour by its alpha where combineColorFromTex is set. The map texture holds the map's sRGB bytes in a UNORM
// texture (RenderedTextureDrawable, RasterTextureDrawable) and the render target is sRGB, so its colour is
// made linear first (gamma 2.2).
cbuffer SurfaceBaseShaderCB : register(b5) // SurfaceBaseShaderData (32 bytes)
{
    float tStart;
    float tScale;
    bool combineColorFromTex;
    float rpcTopThresh;
    float hOffset;
    float hScale;
};

cbuffer SurfaceTileCB : register(b6) // SurfaceTileShaderData (80 bytes)
{
    float4 diag;
    float4 origin;
    float2 cellSize;
    float Nstretch;
    int step;
    int stepOffsetX;
    int stepOffsetY;
    bool morphX0;
    bool morphX240;
    bool morphY0;
    bool morphY240;
    float normalStepX;
    float normalStepY;
};

cbuffer SurfaceExtTexShaderCB : register(b7) // SurfaceExtTexShaderData (32 bytes)
{
    float2 texOffset;
    bool useTexExt;
    float2 texScale;
};

Texture2D<float> texData : register(t0);
Texture2D ExtTex : register(t2);
SamplerState LinearClamp : register(s1);

struct VSIn
{
    int2 Idx : POSITION;
};

PSIn VSMain(VSIn i)
{
    PSIn o;
    float h = texData.Load(int3(i.Idx + 8, 0));
    float3 p = origin.xyz + float3(i.Idx * diag.xy, h * diag.z);
    float4 wp = MUL_ROWS(p, World);
    o.Pos = wp.x * ViewProj[0] + wp.y * ViewProj[1] + wp.z * ViewProj[2] + wp.w * ViewProj[3];
    o.Color = MATERIAL_COLOR;
    o.TexC = (i.Idx + 8.5) / 256; // the vertex's cell centre over the height texture's extent
    return o;
}

float4 PSMain(PSIn i) : SV_Target
{
    if (!useTexExt)
        return i.Color;
    float4 t = ExtTex.Sample(LinearClamp, i.TexC * texScale + texOffset);
    t.rgb = pow(t.rgb, 2.2);
    if (combineColorFromTex)
        return float4(lerp(i.Color.rgb, t.rgb, t.a), i.Color.a);
    return t;
}
