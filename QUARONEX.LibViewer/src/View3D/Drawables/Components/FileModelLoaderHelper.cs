/*
 * Loads models from files by combining a root directory with each tile's relative model path. Size
 * estimates are fixed and CheckBestResolution leaves the value unchanged.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components;

public class FileModelLoaderHelper : IModelLoaderHelper
{
    public readonly string RootPath;

    public FileModelLoaderHelper(string rootPath)
    {
        this.RootPath = rootPath;
    }


    public void Dispose()
    {

    }

    public void GetApproxPrimitiveCountAndMemorySize(string modelPath, out int primitiveCount, out int bytesTotal)
    {
        // The same estimate is returned for every path: 32000 primitives and 10 MiB (10,485,760
        // bytes).
        primitiveCount = 32000;
        bytesTotal = 10 * 1024 * 1024;
    }



    public Model LoadModel(ModelTile tile)
    {
        // Tiles without a model path yield null instead of a load attempt.
        if (tile.ModelPath != null)
        {
            return ModelLoader.Load((PathEx.Combine(RootPath, tile.ModelPath)));
        }
        else return null;
    }

    public void CheckBestResolution(ref float bestResolution)
    {
    }



}
