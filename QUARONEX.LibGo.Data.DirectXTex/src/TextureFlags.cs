using System;

namespace QUARONEX.LibGo.Data.DirectXTex
{
    /// <summary>
    /// Option bits for texture handling. The values are distinct powers of two so they can be
    /// combined with OR.
    /// </summary>
    [Flags]
    public enum TextureFlags : uint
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
        ForceNonPreMultipliedAlpha = 0x1000,
        /// <summary>The alpha of the source is straight and is premultiplied on load.</summary>
        PremultiplyAlpha = 0x2000,
        /// <summary>The rows of the source are stored bottom-up and are flipped on load.</summary>
        FlipY = 0x4000,
        /// <summary>The source is converted to 8-bit RGBA on load, whatever its own format.</summary>
        ForceRGBA = 0x8000,
        /// <summary>The alpha of the source is not used; the texture is opaque.</summary>
        IgnoreAlpha = 0x10000,
        /// <summary>The texture is created as a 2D texture array even with a single slice.</summary>
        TreatAs2DTextureArray = 0x20000,
        /// <summary>The alpha of the source is kept in a channel of its own (legacy glTF 1 materials).</summary>
        SeparateAlphaChannel = 0x40000,
        /// <summary>A PNG source holds premultiplied alpha.</summary>
        PreMultipliedAlphaPNG = 0x80000,
        /// <summary>A DDS source holds premultiplied alpha.</summary>
        PreMultipliedAlphaDDS = 0x100000
    }
}
