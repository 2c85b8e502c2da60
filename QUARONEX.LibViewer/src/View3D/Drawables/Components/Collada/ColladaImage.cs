/*
 * Holds an image's file path, which is set once at construction.
 */
namespace QUARONEX.LibViewer.View3D.Drawables.Components.Collada;

public class ColladaImage
{
    public readonly string FilePath;

    public ColladaImage(string filePath)
    {
        FilePath = filePath;
    }
}
