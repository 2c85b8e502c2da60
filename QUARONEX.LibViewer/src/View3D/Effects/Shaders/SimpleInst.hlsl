// Plain stand-in (not the original shader): the vertex scaled by the instance size, moved to the instance
// position (InstancePositionSizeColor.InstanceElements), coloured with the instance colour.
struct VSIn
{
    float3 Pos : POSITION;
    float3 InstPos : INSTANCEPOSITION;
    float InstSize : INSTANCESIZE;
    float4 InstColor : INSTANCECOLOR;
};

PSIn VSMain(VSIn i)
{
    PSIn o;
    float4 wp = MUL_ROWS(i.Pos * i.InstSize + i.InstPos, World);
    o.Pos = wp.x * ViewProj[0] + wp.y * ViewProj[1] + wp.z * ViewProj[2] + wp.w * ViewProj[3];
    o.Color = i.InstColor;
    o.TexC = 0;
    return o;
}
