using System;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    /// <summary>
    /// Option bits for texture handling. The values are distinct powers of two so they can be
    /// combined with OR.
    /// </summary>
    [Flags]
    public enum TextureFlags : ushort
    {
        Nothing = 0x0,
        ForceSRGB = 0x1,
        Uniform = 0x2,
        NormalMap = 0x4,
        AlphaClip = 0x8,
        AlphaFull = 0x10,
        CompressionAllowed = 0x20,
        UseDirectComputeBC7 = 0x40,
        QuickCompress = 0x80,
        DitherCompression = 0x100,
        SrgbInCompression = 0x200
    }
}
