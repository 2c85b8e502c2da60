// Stand-in for DirectXTexNet's TEX_MISC_FLAG2, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum TEX_MISC_FLAG2
    {
        NONE = 0
    }
}
