// Stand-in for DirectXTexNet's WIC_FLAGS, written from its callers.
namespace DirectXTexNet
{
    [Flags]
    public enum WIC_FLAGS
    {
        NONE = 0,
        /// <summary>Loads every image as R8G8B8A8 (no single-channel results).</summary>
        FORCE_RGB = 0x1,
        IGNORE_SRGB = 0x20
    }
}
