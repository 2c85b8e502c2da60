/*
 * Wraps a DInstanceMatrix in a class so it can serve as an ICoordTransform3D. At construction it
 * computes the matrix inverse and a mirror flag from DXHelpers.MatrixIsMirror, and all three are
 * readonly afterwards, so they stay consistent with each other. Transform3D applies the stored
 * matrix through DVector3.TransformCoordinate. TryTransform3D wraps Transform3D and returns true
 * on every call.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers;
using Silk.NET.Maths;

namespace QUARONEX.LibViewer.View3D.Mathematics;

public class BoxedDInstanceMatrix : ICoordTransform3D
{
   public readonly DInstanceMatrix Value;
    public readonly Matrix4X4<double> InverseMatrix;

    public readonly EffectMode MatrixIsMirror;

    #region ICoordTransform3D 

    /// <summary>
    /// It reports no spatial-reference change, so TargetSpatRef returns null even though its type
    /// is declared non-nullable.
    /// </summary>
    public bool SetSpatRef => false;
    public ISpatRef TargetSpatRef => null!;
    /// <summary>
    /// Transform a vector.
    /// </summary>
    /// <param name="vec">The vector to transform.</param>
    /// <returns>The transformed vector.</returns>
    public DVector3 Transform3D(DVector3 vec)
    {
        return DVector3.TransformCoordinate(in vec, in Value.Matrix);
    }

    public bool TryTransform3D(DVector3 inVec, out DVector3 outVec)
    {
        outVec = Transform3D(inVec);
        return true;
    }

    #endregion
    public void Dispose()
    {
    }

    public BoxedDInstanceMatrix(in DInstanceMatrix value)
    {
        Value = value;
        // Both the flag and the inverse are computed from Value.Matrix here, after Value is
        // assigned.
        MatrixIsMirror = DXHelpers.MatrixIsMirror(in Value.Matrix);
        Matrix4X4.Invert(Value.Matrix, out InverseMatrix);
    }
}
