// Stand-in for DirectXTexNet's D3D11_USAGE, written from its callers (values as in d3d11.h).
namespace DirectXTexNet
{
    public enum D3D11_USAGE
    {
        IMMUTABLE = 1
    }
}
