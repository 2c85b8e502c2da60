/*
 * Collects statistics for one rendered frame of a tiled model: Add records each tile and adds its
 * triangle count, and Clear resets both.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public class TiledModelRenderInfo
    {
        public int TileCount => RenderedTiles.Count;
        public long TriangleCount { get; private set; }
        /// <summary>
        /// MaxLevel needs at least one recorded tile, because Enumerable.Max throws on an empty
        /// list.
        /// </summary>
        public long MaxLevel => RenderedTiles.Max(r => r.Level);
        public List<ModelTile> RenderedTiles { get; } = new();
        public void Clear()
        {
            TriangleCount = 0;
            RenderedTiles.Clear();
        }

        public void Add(ModelTile tile, int triCount)
        {
            RenderedTiles.Add(tile);
            TriangleCount += triCount;
        }
    }
}
