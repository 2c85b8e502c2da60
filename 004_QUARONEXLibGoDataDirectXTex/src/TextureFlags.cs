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
        SrgbInCompression = 0x200,
        /// <summary>The texture is created with unordered access, so compute shaders may write it.</summary>
        AllowUnorderedAccess = 0x400,
        /// <summary>The texture is created shareable with other devices (D3D11 misc flag SHARED).</summary>
        Shared = 0x800,
        /// <summary>The alpha of the source is straight and must not be treated as premultiplied.</summary>
        ForceNonPreMultipliedAlpha = 0x1000
    }
}
