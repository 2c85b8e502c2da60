/*
 * Names the image file kinds DDS, TGA, HDR, WIC and JPG, numbered from zero.
 */
namespace QUARONEX.LibGo.Data.DirectXTex
{
    public enum DxTexFormat : int
    {
        DDS,
        TGA,
        HDR,
        WIC,
        JPG
    }
}
