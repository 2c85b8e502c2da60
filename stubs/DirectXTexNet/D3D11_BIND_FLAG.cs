// Stand-in for DirectXTexNet's D3D11_BIND_FLAG, written from its callers (values as in d3d11.h).
namespace DirectXTexNet
{
    [Flags]
    public enum D3D11_BIND_FLAG
    {
        SHADER_RESOURCE = 0x8
    }
}
