/*
 * Loads tile models from a stored tiled-model object by reading each tile's bytes by id and
 * parsing them as glTF. The object's shared texture data is passed to every load.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Helpers;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components;

public class TiledModelStoredObjectModelLoaderHelper : IModelLoaderHelper
{
    public readonly TiledModelStoredObject TiledModelStoredObject;

    public TiledModelStoredObjectModelLoaderHelper(TiledModelStoredObject tiledModelStoredObject)
    {
        TiledModelStoredObject = tiledModelStoredObject;
    }

    public void Dispose()
    {

    }

    public void GetApproxPrimitiveCountAndMemorySize(string modelPath, out int primitiveCount, out int bytesTotal)
    {
        primitiveCount = 32000;
        // Computed in double and cast, giving 10,485,760 bytes, the same as the file-based
        // estimate.
        bytesTotal = (int)(1024.0 * 1024.0 * 10.0);
    }



    public Model? LoadModel(ModelTile tile)
    {

        // The temporary buffer is disposed when the block exits, so parsing has to finish inside
        // it while its memory is still valid.
        using (var bb = BufferHandler.CreateTemp<byte>())
        {
            TiledModelStoredObject.Data.Read(tile.Id, bb);
            return GltfLoader.LoadModel(null, bb.GetMemory(), TiledModelStoredObject.TextureData);

        }

    }

    public void CheckBestResolution(ref float bestResolution)
    {
    }




}
