/*
 * Converts a specular-glossiness material into metallic, roughness and base colour. Metallic comes
 * from solving a quadratic over the perceived brightness of diffuse and specular. The base colour
 * blends diffuse- and specular-derived values by metallic squared, and roughness is one minus
 * glossiness.
 */
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// Turns specular-glossiness (and Blinn-Phong shininess) materials into the metallic-roughness
    /// factors the model shaders use, as the glTF KHR_materials_pbrSpecularGlossiness conversion does.
    /// </summary>
    public static class PbrConversion
    {
        /// <summary>
        /// Reflectance assumed for every non-metal; a specular below it is treated as fully
        /// dielectric.
        /// </summary>
        private const float DielectricSpecular = 0.04f;
        /// <summary>
        /// Keeps the divisions by 1 - metallic and by metallic finite when metallic is exactly 1 or
        /// 0.
        /// </summary>
        private const float Epsilon = 1e-6f;

        public class SpecularGlossiness
        {
            public Color3 diffuse;
            public float opacity;
            public Color3 specular;
            public float glossiness;

            /// <summary>The KHR_materials_pbrSpecularGlossiness defaults: white diffuse and specular, fully glossy.</summary>
            public SpecularGlossiness()
            {
                diffuse = new Color3(1f, 1f, 1f);
                opacity = 1f;
                specular = new Color3(1f, 1f, 1f);
                glossiness = 1f;
            }

            /// <summary>A plain material of the diffuse colour: opaque, no specular, no gloss.</summary>
            public SpecularGlossiness(Color3 diffuse)
            {
                this.diffuse = diffuse;
                opacity = 1f;
                specular = new Color3(0f, 0f, 0f);
                glossiness = 0f;
            }
        }

        public struct MetallicRoughness
        {
            public Color3 baseColor;
            public float opacity;
            public float metallic;
            public float roughness;
        }

        /// <summary>Glossiness of a Blinn-Phong exponent: 1 - sqrt(2 / (n + 2)), so 0 stays 0.</summary>
        public static float ShininessToGlossiness(float shininess)
        {
            // Negative exponents count as 0. Example: 98 gives 1 - sqrt(2 / 100) ≈ 0.859.
            return 1f - MathF.Sqrt(2f / (Math.Max(shininess, 0f) + 2f));
        }

        public static MetallicRoughness ConvertToMetallicRoughness(SpecularGlossiness sg)
        {
            float oneMinusSpecularStrength = 1f - Math.Max(sg.specular.R, Math.Max(sg.specular.G, sg.specular.B));
            // Example with the default white diffuse and specular: both brightnesses are 1 and
            // oneMinusSpecularStrength is 0. solveMetallic then returns 1, so the base colour is
            // taken from the specular and is white.
            float metallic = solveMetallic(perceivedBrightness(sg.diffuse), perceivedBrightness(sg.specular), oneMinusSpecularStrength);

            // A black specular gives metallic 0 and t = 0, so each channel is diffuse / 0.96: a
            // diffuse of 0.5 becomes about 0.521.
            float diffuseScale = oneMinusSpecularStrength / (1f - DielectricSpecular) / Math.Max(1f - metallic, Epsilon);
            float specularScale = 1f / Math.Max(metallic, Epsilon);
            float t = metallic * metallic;
            float channel(float diffuse, float specular)
            {
                float fromDiffuse = diffuse * diffuseScale;
                float fromSpecular = (specular - DielectricSpecular * (1f - metallic)) * specularScale;
                return Math.Clamp(fromDiffuse + (fromSpecular - fromDiffuse) * t, 0f, 1f);
            }

            return new MetallicRoughness
            {
                baseColor = new Color3(channel(sg.diffuse.R, sg.specular.R), channel(sg.diffuse.G, sg.specular.G), channel(sg.diffuse.B, sg.specular.B)),
                opacity = sg.opacity,
                metallic = metallic,
                roughness = 1f - sg.glossiness,
            };
        }

        private static float perceivedBrightness(in Color3 c)
        {
            // Weighted root mean square of the channels with the Rec. 601 luma weights; white
            // gives 1.
            return MathF.Sqrt(0.299f * c.R * c.R + 0.587f * c.G * c.G + 0.114f * c.B * c.B);
        }

        private static float solveMetallic(float diffuse, float specular, float oneMinusSpecularStrength)
        {
            if (specular < DielectricSpecular)
                return 0f;
            // Solves 0.04 m² + b m + c = 0 and keeps the larger root; a negative discriminant is
            // taken as 0 and the root is clamped to 0..1. With white diffuse and specular, b =
            // 0.92 and c = -0.96, the discriminant is 1, and m = (-0.92 + 1) / 0.08 = 1.
            float a = DielectricSpecular;
            float b = diffuse * oneMinusSpecularStrength / (1f - DielectricSpecular) + specular - 2f * DielectricSpecular;
            float c = DielectricSpecular - specular;
            float d = b * b - 4f * a * c;
            return Math.Clamp((-b + MathF.Sqrt(Math.Max(d, 0f))) / (2f * a), 0f, 1f);
        }
    }
}
