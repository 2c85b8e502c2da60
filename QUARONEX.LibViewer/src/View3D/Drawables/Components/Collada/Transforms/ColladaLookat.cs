/*
 * Builds a view matrix from a COLLADA lookat element, reading values 0 to 2 as eye position, 3 to
 * 5 as target point and 6 to 8 as up vector.
 */
using QUARONEX.LibViewer.View3D.Effects;


using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;

using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public class ColladaLookat : ColladaTransformNode
	{
		public ColladaLookat(XmlNode node)
			: base(node)
		{
		}

		public override void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
		{
			matrix.Matrix = Matrix4X4.CreateLookAt(new Vector3D<double>(this [0], this [1], this [2]),
				new Vector3D<double>(this [3], this [4], this [5]), new Vector3D<double>(this [6], this [7], this [8]));
			// The inverse comes from general inversion, and the transposed upper 3x3 of that
			// inverse is stored as MatrixInverseTranspose for transforming normals.
			Matrix4X4.Invert(matrix.Matrix, out inverseMatrix);
			matrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(inverseMatrix));
		}
	}
}
