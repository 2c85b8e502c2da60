/*
 * Maps a pixel position in one image to a pixel position in another. The first RPC transform takes
 * the position from image1 to map coordinates at the given height. The second takes that map point
 * to image2 pixels at the same height. Either step failing throws a CoordTransformException. Only
 * transforms built by this class are disposed here.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

public class RpcFileToFileTransform : IDisposable
{
    /// <summary>
    /// True only when the constructor built the transforms from raster information. Transforms
    /// passed in remain the caller's to dispose.
    /// </summary>
    private bool dispose;
    public readonly RpcTransform RpcTransform1;
    public readonly RpcTransform RpcTransform2;

    public RpcFileToFileTransform(RasterInformation raster1, RasterInformation raster2)
    {
        // Both rasters must carry RPC parameters, since the null-forgiving operator skips any
        // check.
        RpcTransform1 = new RpcTransform(raster1, raster1.RpcParameters!);
        RpcTransform2 = new RpcTransform(raster2, raster2.RpcParameters!);
        dispose = true;
    }

    public RpcFileToFileTransform(RpcTransform rpcTransform1, RpcTransform rpcTransform2)
    {
        RpcTransform1 = rpcTransform1;
        RpcTransform2 = rpcTransform2;
    }

    #region IDispose

    public void Dispose()
    {
        if (dispose)
        {
            RpcTransform1.Dispose();
            RpcTransform2.Dispose();
        }
    }

    #endregion

    public DVector2 Transform(DVector3 vec)
    {
        DVector2 outVec = new();
        // vec.Z is used as the height for both steps.
        if (!RpcTransform1.transformFileToMap(vec.X, vec.Y, vec.Z, out double mx, out double my))
        {
            throw new CoordTransformException($"Can not transform image1 coordinate {vec} to map");
        }

        if (!RpcTransform2.transformToFileCoord(mx, my, vec.Z, out outVec.X, out outVec.Y))
        {
            throw new CoordTransformException($"Can not transform map coordinate {mx}, {my} to image2");
        }
        
        return outVec;
    }
}
