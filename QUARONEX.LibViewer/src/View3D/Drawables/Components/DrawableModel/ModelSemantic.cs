/*
 * Defines a fixed set of vertex attribute semantic names. The constructor is private, so only
 * these five static instances exist and they can be compared by reference.
 */
namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public class ModelSemantic
{
    public static readonly ModelSemantic Position = new("POSITION");
    public static readonly ModelSemantic TexCoord = new("TEXCOORD");
    public static readonly ModelSemantic Color = new("COLOR");
    public static readonly ModelSemantic Normal = new("NORMAL");
    public static readonly ModelSemantic Tangent = new("TANGENT");

    public readonly string Value;

    private ModelSemantic(string value)
    {
        Value = value;
    }
}
