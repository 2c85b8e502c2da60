using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.Numerics;
using Vortice.DXGI;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    /// <summary>
    /// Keeps the typed level data so code handling this tile can reach the typed raster without
    /// casting.
    /// </summary>
    public class SurfaceTile<TPixelType, TBandData> : SurfaceTile
        where TPixelType : unmanaged, IBinaryNumber<TPixelType>
        where TBandData : struct, IBandData<TPixelType>
    {
        public readonly SurfaceLevelData<TPixelType, TBandData> LevelData;

        public SurfaceTile(View3DSession session, SurfaceLevelData<TPixelType, TBandData> levelData, int tileX, int tileY, int posX, int posY, int sizeX, int sizeY)
            : base(session, levelData, tileX, tileY, posX, posY, sizeX, sizeY)
        {
            LevelData = levelData;
        }

    }
}
