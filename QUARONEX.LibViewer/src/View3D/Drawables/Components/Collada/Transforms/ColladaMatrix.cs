/*
 * Turns the sixteen values of a COLLADA matrix element into a Silk.NET matrix, its inverse and the
 * transposed 3x3 of that inverse.
 */
using QUARONEX.LibViewer.View3D.Effects;

using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;

using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public class ColladaMatrix : ColladaTransformNode
	{
		public ColladaMatrix(XmlNode node)
			: base(node)
		{
		}

		/// <summary>
		/// Reads data[4*i + j], so this[0,1] is data[4]; the matrix filled below is therefore the
		/// transpose of the values' text order.
		/// </summary>
		public double this [int j, int i]
		{
			get { return this.data [(4*i) + j]; }
			set { this.data [(4*i) + j] = value; }
		}

		public override void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
		{
			// Traced: M41, M42 and M43 come from data[3], data[7] and data[11], so a translation
			// written in the last column of the text lands where Matrix4X4.CreateTranslation keeps
			// it.
			matrix.Matrix = new Matrix4X4<double>
							{
								M11 = this [0, 0], M12 = this [0, 1], M13 = this [0, 2], M14 = this [0, 3],
								M21 = this [1, 0], M22 = this [1, 1], M23 = this [1, 2], M24 = this [1, 3],
								M31 = this [2, 0], M32 = this [2, 1], M33 = this [2, 2], M34 = this [2, 3],
								M41 = this [3, 0], M42 = this [3, 1], M43 = this [3, 2], M44 = this [3, 3],
							};
			Matrix4X4.Invert(matrix.Matrix, out inverseMatrix);
			matrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(inverseMatrix));
		}
	}
}
