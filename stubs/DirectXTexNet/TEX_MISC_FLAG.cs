// Stand-in for DirectXTexNet's TEX_MISC_FLAG, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum TEX_MISC_FLAG
    {
        NONE = 0,
        TEXTURECUBE = 0x4
    }
}
