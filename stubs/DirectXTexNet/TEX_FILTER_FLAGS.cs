// Stand-in for DirectXTexNet's TEX_FILTER_FLAGS, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum TEX_FILTER_FLAGS
    {
        DEFAULT = 0
    }
}
