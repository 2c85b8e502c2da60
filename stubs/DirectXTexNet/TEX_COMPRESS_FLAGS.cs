// Stand-in for DirectXTexNet's TEX_COMPRESS_FLAGS, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum TEX_COMPRESS_FLAGS
    {
        DEFAULT = 0,
        UNIFORM = 0x40000
    }
}
