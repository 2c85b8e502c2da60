/*
 * Builds a skew matrix from a COLLADA skew element. Value 0 is the angle in degrees, values 1 to 3
 * form translateVector, and values 4 to 6 form rotateVector, which is normalized. The shear is
 * worked out in the plane of these two vectors and written into the upper 3x3 of an identity
 * matrix.
 */
using QUARONEX.LibViewer.View3D.Effects;

using System;
using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;

using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public class ColladaSkew : ColladaTransformNode
	{
		public ColladaSkew(XmlNode node)
			: base(node)
		{
		}

		public override void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
		{
			double				angle;
			Vector3D<double>     translateVector;
			Vector3D<double>     rotateVector;
			Vector3D<double>     normTransVector;
			Vector3D<double>     transVectParallel;
			double				transVectPerp;
			double				vPerp;
			double				styD;
			double				ctyD;
			double				transformed;
			Matrix4X4<double>	skewMatrix = Matrix4X4<double>.Identity;

			angle = GeometryHelpers.DegreeToRadian(this [0]);
			translateVector = new Vector3D<double>(this [1], this [2], this [3]);
			rotateVector = Vector3D.Normalize(new Vector3D<double>(this [4], this [5], this [6]));

			// Removing the part of translateVector along rotateVector and normalizing gives
			// transVectParallel, a unit direction perpendicular to rotateVector; transVectPerp and
			// vPerp are translateVector's components along that direction and along rotateVector.
			normTransVector = rotateVector * Vector3D.Dot(translateVector, rotateVector);
			transVectParallel = Vector3D.Normalize(translateVector - normTransVector);
			transVectPerp = Vector3D.Dot(translateVector, transVectParallel);
			vPerp = Vector3D.Dot(translateVector, rotateVector);
			// styD and ctyD are that component pair rotated by the angle.
			styD = (transVectPerp * System.Math.Cos(angle)) - (vPerp * System.Math.Sin(angle));
			ctyD = (transVectPerp * System.Math.Sin(angle)) + (vPerp * System.Math.Cos(angle));
			transformed = 0;
			// At 90 degrees with vPerp 0, styD is 0 and the exception is thrown.
			if (styD <= 0)
				throw new Exception("Skew: angle too large");

			if (transVectPerp != 0)
				transformed = ctyD/styD - vPerp/transVectPerp;

			// Each entry is transVectParallel[column] * rotateVector[row] * transformed, plus 1 on
			// the diagonal. Example: translateVector (1,0,0), rotateVector (0,1,0) and 45 degrees
			// give transformed 1, so M21 = 1 is the only off-diagonal entry.
			skewMatrix.M11 = (transVectParallel.X*rotateVector.X*transformed) + 1;
			skewMatrix.M12 = (transVectParallel.Y*rotateVector.X*transformed);
			skewMatrix.M13 = (transVectParallel.Z*rotateVector.X*transformed);
			skewMatrix.M21 = (transVectParallel.X*rotateVector.Y*transformed);
			skewMatrix.M22 = (transVectParallel.Y*rotateVector.Y*transformed) + 1;
			skewMatrix.M23 = (transVectParallel.Z*rotateVector.Y*transformed);
			skewMatrix.M31 = (transVectParallel.X*rotateVector.Z*transformed);
			skewMatrix.M32 = (transVectParallel.Y*rotateVector.Z*transformed);
			skewMatrix.M33 = (transVectParallel.Z*rotateVector.Z*transformed) + 1;

			matrix.Matrix = skewMatrix;
			// The inverse comes from general inversion of the finished skew matrix.
			Matrix4X4.Invert(matrix.Matrix, out inverseMatrix);
			matrix.MatrixInverseTranspose = Matrix3X3.Transpose(new Matrix3X3<double>(inverseMatrix));
		}
	}
}
