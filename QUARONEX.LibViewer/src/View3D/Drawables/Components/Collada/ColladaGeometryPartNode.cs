/*
 * Pairs a set of mesh primitives with the name of the material they are drawn with, both fixed at
 * construction.
 */
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada;

public class ColladaGeometryPartNode
{
    public readonly ModelPrimitives Mesh;
    public readonly string MaterialName;

    public ColladaGeometryPartNode(ModelPrimitives mesh, string materialName)
    {
        Mesh = mesh;
        MaterialName = materialName;
    }
}
