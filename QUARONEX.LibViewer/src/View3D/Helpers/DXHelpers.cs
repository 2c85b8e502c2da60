/*
 * Chooses the facing mode for transforms that mirror geometry and builds default Direct3D 11 blend
 * and rasterizer descriptions. The mirror checks return InversedFacing or None, so callers can
 * combine the result with other EffectMode flags.
 */
using System.Numerics;
using Silk.NET.Maths;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class DXHelpers
{
    public static EffectMode MatrixIsMirror(in Matrix4X4<double> matrix)
    {
        // A negative determinant means the transform flips handedness, which reverses triangle
        // winding and so which side faces front.
        return matrix.GetDeterminant() < 0 ? EffectMode.InversedFacing : EffectMode.None;
    }

    public static EffectMode MatrixIsMirror(in Matrix4x4 matrix)
    {
        return matrix.GetDeterminant() < 0 ? EffectMode.InversedFacing : EffectMode.None;
    }

    public static EffectMode ScaleIsMirror(in Vector3 scale)
    {
        // The product is negative only when an odd number of axes are negated: (-1, 1, 1) gives
        // InversedFacing, while (-1, -1, 1) gives None.
        return scale.X * scale.Y * scale.Z < 0 ? EffectMode.InversedFacing : EffectMode.None;
    }

    public static BlendDescription DefaultBlendDescription()
    {
        BlendDescription blendDesc = new()
        {
            AlphaToCoverageEnable = false,
            IndependentBlendEnable = false
        };

        // Every render target slot gets the same settings: blending off, source replaces
        // destination, and all channels are written.
        var rtb = blendDesc.RenderTarget.AsSpan();
        for (var i = 0; i < rtb.Length; i++)
        {
            rtb[i].BlendEnable = false;
            rtb[i].SourceBlend = Blend.One;
            rtb[i].DestinationBlend = Blend.Zero;
            rtb[i].BlendOperation = BlendOperation.Add;
            rtb[i].SourceBlendAlpha = Blend.One;
            rtb[i].DestinationBlendAlpha = Blend.Zero;
            rtb[i].BlendOperationAlpha = BlendOperation.Add;
            rtb[i].RenderTargetWriteMask = ColorWriteEnable.All;
        }

        return blendDesc;
    }

    public static RasterizerDescription DefaultRasterizerDescription()
    {
        // Solid fill with back faces culled; front faces are clockwise and depth clipping is on.
        return new RasterizerDescription
        {
            FillMode = FillMode.Solid,
            CullMode = CullMode.Back,

            FrontCounterClockwise = false,
            DepthBias = 0,
            SlopeScaledDepthBias = 0f,
            DepthBiasClamp = 0f,
            DepthClipEnable = true,
            ScissorEnable = false,
            MultisampleEnable = false,
            AntialiasedLineEnable = false
        };
    }
}
