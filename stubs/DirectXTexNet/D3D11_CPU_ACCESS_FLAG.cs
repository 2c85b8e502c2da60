// Stand-in for DirectXTexNet's D3D11_CPU_ACCESS_FLAG, written from its callers (they pass 0: no CPU access).
namespace DirectXTexNet
{
    [Flags]
    public enum D3D11_CPU_ACCESS_FLAG
    {
    }
}
