/*
 * Ref extension methods that fill the scale, position and rotation fields of a SymbolRenderOptions
 * in place, keeping the translation matrix and HasRotation in step with the values they come from.
 */
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols
{
    public static class SymbolRenderOptionsExtensions
    {
        public static void SetScale(this ref SymbolRenderOptions _this, Vector3 additionalScale)
        {
            _this.AdditionalScale = additionalScale;
        }

        /// <summary>
        /// Position and translation matrix are set together so they match.
        /// </summary>
        public static void SetPosition(this ref SymbolRenderOptions _this, Vector3 position)
        {
            _this.Position = position;
            _this.TranslationMatrix = Matrix4x4.CreateTranslation(position);
        }

        public static void SetRotation(this ref SymbolRenderOptions _this)
        {
            _this.HasRotation = false;
            _this.RotationMatrix = InstanceMatrix.Identity;
        }

        /// <summary>
        /// Degrees are negated and applied in the order Y, X, Z, and zero components are skipped.
        /// For example, (0, 30, 0) yields only a Y rotation of -30 degrees, while (0, 0, 0) leaves
        /// HasRotation false with the identity matrix.
        /// </summary>
        public static void SetRotation(this ref SymbolRenderOptions _this, in Vector3 additionalRotation)
        {
            _this.HasRotation = false;
            Matrix4x4 resultMatrix = Matrix4x4.Identity;
            if (additionalRotation.Y != 0)
            {
                _this.HasRotation = true;
                resultMatrix *= Matrix4x4.CreateRotationY(GeometryHelpers.DegreeToRadian(-additionalRotation.Y));
            }

            if (additionalRotation.X != 0)
            {
                _this.HasRotation = true;
                resultMatrix *= Matrix4x4.CreateRotationX(GeometryHelpers.DegreeToRadian(-additionalRotation.X));
            }

            if (additionalRotation.Z != 0)
            {
                _this.HasRotation = true;
                resultMatrix *= Matrix4x4.CreateRotationZ(GeometryHelpers.DegreeToRadian(-additionalRotation.Z));
            }

            if (_this.HasRotation)
            {
                InstanceMatrix.Create(in resultMatrix, out _this.RotationMatrix);
            }
            else
            {
                _this.RotationMatrix = InstanceMatrix.Identity;
            }
        }

        /// <summary>
        /// Treats any matrix as a rotation, so HasRotation is true even for the identity.
        /// </summary>
        public static void SetRotation(this ref SymbolRenderOptions _this, in Matrix4x4 additionalRotation)
        {
            _this.HasRotation = true;
            InstanceMatrix.Create(in additionalRotation, out _this.RotationMatrix);
        }
    }
}
