/*
 * Holds an immutable set of texture settings: a mip level count, texture flags and an alpha
 * threshold for compression. WithCompression can strip the compression flags, and Combine merges
 * two option sets into one. Equality and hashing use all three fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace QUARONEX.LibGo.Data.DirectXTex;

public readonly struct TextureOptions : IEquatable<TextureOptions>
{
    public readonly int MipMapLevels;
    public readonly TextureFlags Flags;
    public readonly float CompressionAlphaThreshold;

    public TextureOptions(int mipMapLevels, TextureFlags flags, float compressionAlphaThreshold = 0)
    {
        MipMapLevels = mipMapLevels;
        Flags = flags;
        CompressionAlphaThreshold = compressionAlphaThreshold;
    }

    public static readonly TextureOptions Simple = new (1, TextureFlags.Nothing);
    public static readonly TextureOptions SimpleForceSRGB = new (1, TextureFlags.ForceSRGB);
    
    /// <summary>
    /// When compression is true, the same value is returned unchanged. Otherwise QuickCompress,
    /// DitherCompression and SrgbInCompression are cleared, while all other flags, the mip count
    /// and the threshold are kept.
    /// </summary>
    public TextureOptions WithCompression(bool compression)
    {
        if (compression)
            return this;
        
        return new TextureOptions(
            MipMapLevels,
            Flags
                    & ~TextureFlags.QuickCompress
                    & ~TextureFlags.DitherCompression
                    & ~TextureFlags.SrgbInCompression,
            CompressionAlphaThreshold);
    }
    
    public static TextureOptions Combine(TextureOptions a, TextureOptions b)
    {
        var flags = a.Flags | b.Flags;
        if ((flags & TextureFlags.AlphaClip) != 0)
        {
            // if the threshold changes between the textures, AlphaClip is unsupported; 
            // will roll back to AlphaFull
            if (a.CompressionAlphaThreshold != b.CompressionAlphaThreshold)
            {
                flags |= TextureFlags.AlphaFull;
            }
        }
        
        // A mip count of 0 on either side makes the result 0; otherwise the larger count wins, so
        // 1 and 4 give 4. The threshold always comes from a, so Combine is not symmetric.
        return new TextureOptions(
            a.MipMapLevels == 0 || b.MipMapLevels == 0 ? 0 : 
                Math.Max(a.MipMapLevels, b.MipMapLevels),
            flags,
            a.CompressionAlphaThreshold);
    }

    public override bool Equals([NotNullWhen(true)] object? obj)
    {
        if (obj is TextureOptions other)
            return Equals(other);

        return false;
    }

    public bool Equals(TextureOptions other)
    {
        // Thresholds are compared as floats with ==, so a NaN threshold never equals another NaN
        // threshold.
        return MipMapLevels == other.MipMapLevels
               && Flags == other.Flags
               && CompressionAlphaThreshold == other.CompressionAlphaThreshold;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(MipMapLevels, Flags, CompressionAlphaThreshold);
    }

    public static bool operator ==(TextureOptions left, TextureOptions right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(TextureOptions left, TextureOptions right)
    {
        return !(left == right);
    }
}
