/*
 * Builds a scale matrix from the three factors of a COLLADA scale element, together with its
 * inverse and normal matrix.
 */
using QUARONEX.LibViewer.View3D.Effects;

using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;

using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public class ColladaScale : ColladaTransformNode
	{
		public ColladaScale(XmlNode node)
			: base(node)
		{
		}

		public override void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
		{
			matrix.Matrix = Matrix4X4.CreateScale(this [0], this [1], this [2]);
			// The inverse uses reciprocal factors, e.g. scale (2, 4, 0.5) gives (0.5, 0.25, 2).
			inverseMatrix = Matrix4X4.CreateScale(1d/this [0], 1d/this [1], 1d/this [2]);
			matrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(inverseMatrix));
		}
	}
}
