/*
 * Builds a rotation matrix from a COLLADA rotate element, where values 0 to 2 are the axis and
 * value 3 is the angle in degrees.
 */
using QUARONEX.LibViewer.View3D.Effects;

using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;

using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public class ColladaRotate : ColladaTransformNode
	{
		public ColladaRotate(XmlNode node)
			: base(node)
		{
		}

		public override void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
		{
			// For example 90 degrees becomes about 1.5708 radians before being passed to
			// CreateFromAxisAngle.
			double angle = GeometryHelpers.DegreeToRadian(this [3]);
			matrix.Matrix = Matrix4X4.CreateFromAxisAngle(new Vector3D<double>(this [0], this [1], this [2]), angle);
			// The inverse is the same axis turned by the negated angle, so no general inversion is
			// needed.
			inverseMatrix = Matrix4X4.CreateFromAxisAngle(new Vector3D<double>(this [0], this [1], this [2]), -angle);
			matrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(inverseMatrix));
		}
	}
}
