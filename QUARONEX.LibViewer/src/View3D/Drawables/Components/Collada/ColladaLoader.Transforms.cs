using System.Xml;
using QUARONEX.LibViewer.View3D.Drawables.Components.Collada.Transforms;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada;

public static partial class ColladaLoader
{
    /// <summary>
    /// Combines a node's transform elements (lookat, matrix, rotate, scale, skew, translate) in
    /// document order, the first being the outermost; other elements are skipped. With row vectors
    /// the node matrix is Tn·…·T1 and its inverse T1⁻¹·…·Tn⁻¹.
    /// </summary>
    private static void LoadMatrix(XmlElement[] elements, out DInstanceMatrix matrix, out Matrix4X4<double> inverseMatrix)
    {
        matrix = DInstanceMatrix.Identity;
        inverseMatrix = Matrix4X4<double>.Identity;
        if (elements == null)
        {
            return;
        }

        foreach (var element in elements)
        {
            ColladaTransformNode transform = element.LocalName switch
            {
                "lookat" => new ColladaLookat(element),
                "matrix" => new ColladaMatrix(element),
                "rotate" => new ColladaRotate(element),
                "scale" => new ColladaScale(element),
                "skew" => new ColladaSkew(element),
                "translate" => new ColladaTranslate(element),
                _ => null,
            };
            if (transform == null)
            {
                continue;
            }

            transform.GetMatrices(out DInstanceMatrix elementMatrix, out Matrix4X4<double> elementInverse);
            matrix = elementMatrix * matrix;
            inverseMatrix = inverseMatrix * elementInverse;
        }
    }
}
