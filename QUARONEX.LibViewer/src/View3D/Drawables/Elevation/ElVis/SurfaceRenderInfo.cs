/*
 * Collects statistics for one rendering pass: the tiles drawn, their summed triangle count and the
 * lowest level reached, corrected by the surface's ActualDemLevelOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARONEX.LibViewer.View3D.Drawables.Components;

namespace QUARONEX.LibViewer.View3D.Drawables.Elevation.ElVis
{
    public class SurfaceRenderInfo
    {
        public List<SurfaceTile> RenderedTiles { get; } = new List<SurfaceTile>();
        public int TileCount { get { return RenderedTiles.Count; } }
        public long TriangleCount { get; private set; }

        public long MinLevel { get { return minLevel; } }
        /// <summary>
        /// Zero until Clear first runs, so Clear must precede the first Add; after Clear with no
        /// Add, MinLevel reads int.MaxValue.
        /// </summary>
        private int minLevel;

        public void Clear()
        {
            TriangleCount = 0;
            minLevel = int.MaxValue;
            RenderedTiles.Clear();
        }

        public void Add(SurfaceTile tile, int triCount)
        {
            RenderedTiles.Add(tile);
            minLevel = Math.Min(minLevel, tile.LevelData.Level - tile.LevelData.Surface.ActualDemLevelOffset);
            TriangleCount += triCount;
        }
    }
}
