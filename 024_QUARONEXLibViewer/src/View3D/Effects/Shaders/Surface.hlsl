// Plain stand-in (not the original shader): the terrain tile vertex at grid index (VertexIndex) is placed
// from the tile origin, its cell size (diag.xy) and the height in the data texture (diag.z per height unit;
// the texture has SurfaceTile.OVERLAP1 = 8 more cells on each side);
// the pixel shader outputs the surface's material colour.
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

Texture2D<float> texData : register(t0);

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
    o.TexC = 0;
    return o;
}

float4 PSMain(PSIn i) : SV_Target
{
    return i.Color;
}
