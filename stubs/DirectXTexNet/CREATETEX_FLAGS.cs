// Stand-in for DirectXTexNet's CREATETEX_FLAGS, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum CREATETEX_FLAGS
    {
        NONE = 0,
        /// <summary>The texture is created in the sRGB variant of its format (where the format has one).</summary>
        CREATETEX_FORCE_SRGB = 0x1,
        /// <summary>The texture is viewed as a 2D texture array even with one item; the resource itself is the same.</summary>
        CREATETEX_FORCE_2D_ARRAY_TEXTURE = 0x4
    }
}
