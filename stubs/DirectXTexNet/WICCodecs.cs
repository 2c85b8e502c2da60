// Stand-in for DirectXTexNet's WICCodecs, written from its callers.
namespace DirectXTexNet
{
    public enum WICCodecs
    {
        BMP = 1,
        JPEG,
        PNG,
        TIFF,
        GIF,
        WMP,
        ICO
    }
}
