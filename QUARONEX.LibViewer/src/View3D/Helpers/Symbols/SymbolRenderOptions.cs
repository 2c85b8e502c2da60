using QUARONEX.LibViewer.View3D.Effects;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    /// <summary>
    /// How one point symbol instance is placed and culled; position, scale and rotation are set
    /// through <see cref="SymbolRenderOptionsExtensions"/>, which keep the matrices in step.
    /// </summary>
    public struct SymbolRenderOptions
    {
        public Vector3 Position;
        public Matrix4x4 TranslationMatrix;
        public Vector3 AdditionalScale;
        public bool HasRotation;
        public InstanceMatrix RotationMatrix;

        /// <summary>Scene-relative sizes are multiplied by this (the loaded extent in thousands).</summary>
        public float LoadedLocalExtentMaxLenThousands;

        /// <summary>Symbols beyond their visible distance are skipped.</summary>
        public bool DistanceCheck;

        /// <summary>The symbol's bounding box is computed even when it is culled.</summary>
        public bool DetermineBBox;

        /// <summary>A symbol whose box holds the viewer's head is not drawn.</summary>
        public bool DoNotRenderIfHeadInside = true;

        public SymbolRenderOptions()
        {
        }
    }
}
