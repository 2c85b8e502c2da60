/*
 * Builds a translation from the three offsets of a COLLADA translate element.
 */
using QUARONEX.LibViewer.View3D.Effects;


using System.Xml;

using Vector3 = QUARONEX.LibGo.Vector.DVector3;
using Vector2 = QUARONEX.LibGo.Vector.DVector2;
using Silk.NET.Maths;
using QUARONEX.LibViewer.View3D.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms
{
	public class ColladaTranslate : ColladaTransformNode
	{
		public ColladaTranslate(XmlNode node)
			: base(node)
		{
		}

		public override void GetMatrices(out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
		{
			Vector3 translation = new Vector3(this [0], this [1], this [2]);
			// The forward matrix comes from DInstanceMatrix.Translation, while the inverse is
			// built directly from the negated offsets, e.g. (2, -3, 5) gives (-2, 3, -5).
			DInstanceMatrix.Translation(translation, out matrix);
			inverseMatrix = Matrix4X4.CreateTranslation(-this [0], -this [1], -this [2]);
		}
	}
}
