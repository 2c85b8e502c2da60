/*
 * Pairs an enum mode with the byte length of its bytecode segment; Create infers TE from the mode
 * argument.
 */
using System;

namespace QUARONEX.LibViewer.View3D.Effects;

public static class ShaderInfo
{
    public static ShaderInfo<TE> Create<TE>(TE mode, uint length) where TE : unmanaged, Enum => new ShaderInfo<TE>(mode, length);
}

public readonly struct ShaderInfo<TE> where TE : unmanaged, Enum
{
    public readonly TE Mode;
    public readonly uint Length;

    public ShaderInfo(TE mode, uint length)
    {
        Mode = mode;
        Length = length;
    }
}
