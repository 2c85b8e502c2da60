/*
 * Applies a 4×4 double matrix to 3D points through DVector3.TransformCoordinate. Whether a spatial
 * reference is set, and which one, is fixed at construction; the private setters are not called
 * anywhere else in this class.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

using N = System.Runtime.CompilerServices;

using Silk.NET.Maths;

namespace QUARONEX.LibGo.CoordinateSystems
{
    public sealed class MatrixTransform3D : ICoordTransform3D
    {
        public readonly Matrix4X4<double> Matrix;

        public bool SetSpatRef { get; private set; }

        public ISpatRef TargetSpatRef { get; private set; }

        /// <summary>
        /// The `in` parameter avoids copying the matrix for the call; assigning it to the readonly
        /// field stores a copy.
        /// </summary>
        public MatrixTransform3D(in Matrix4X4<double> matrix, bool setSpatRef = false, ISpatRef targetSpatRef = null)
        {
            Matrix = matrix;
            SetSpatRef = setSpatRef;
            TargetSpatRef = targetSpatRef;
        }

        [N.MethodImpl(N.MethodImplOptions.AggressiveInlining)]
        public DVector3 Transform3D(DVector3 vec) => DVector3.TransformCoordinate(vec, Matrix);

        /// <summary>
        /// Always succeeds, because Transform3D has no failure path.
        /// </summary>
        public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
        {
            outVec = this.Transform3D(inVec);
            return true;
        }

        public void Dispose()
        {
        }
    }
}
