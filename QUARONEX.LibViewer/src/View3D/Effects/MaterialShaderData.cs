/*
 * Packs one material's shading parameters into a 48-byte struct with every field at a fixed
 * offset, so it can be copied as one block into the shader's constant buffer. Each 12-byte Color3
 * is followed by a float, which fills every 16-byte row exactly. Both constructors set the same
 * defaults and differ only in where albedo and opacity come from.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    //matches the cbuffer Material in shader
    [StructLayout(LayoutKind.Explicit, Size = 48)]
    public struct MaterialShaderData
    {
        [FieldOffset(0)]public Vortice.Mathematics.Color3 AlbedoFactor;

        [FieldOffset(12)]public float OpacityFactor;

        [FieldOffset(16)]public Vortice.Mathematics.Color3 EmissiveFactor;
        [FieldOffset(28)]public float AlphaClipOff;

        [FieldOffset(32)]public float OcclusionFactor;
        [FieldOffset(36)]public float RoughnessFactor;

        [FieldOffset(40)]public float MetallicFactor;
        [FieldOffset(44)]public float NormalMapScale;

        public const float DefaultAlphaClipOff = 0.1f;

        public MaterialShaderData(Color3 color)
        {
            AlbedoFactor = color;
            OpacityFactor = 1f;
            EmissiveFactor = Color3Ex.Black3;
            AlphaClipOff = DefaultAlphaClipOff;
            OcclusionFactor = 1f;
            RoughnessFactor = 0.35f;
            MetallicFactor = 0f;
            NormalMapScale = 1f;
        }

        public MaterialShaderData(Color4 color)
        {
            // The alpha channel is split off into OpacityFactor, so (1, 0, 0, 0.5) gives red
            // albedo at half opacity.
            AlbedoFactor = ColorConversions.ToColor3(color);
            OpacityFactor = color.A;
            EmissiveFactor = Color3Ex.Black3;
            AlphaClipOff = DefaultAlphaClipOff;
            OcclusionFactor = 1f;
            RoughnessFactor = 0.35f;
            MetallicFactor = 0f;
            NormalMapScale = 1f;
        }
    }
}
