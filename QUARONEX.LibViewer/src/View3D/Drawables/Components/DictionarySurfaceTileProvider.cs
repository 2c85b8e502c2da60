/*
 * Caches surface tiles in a dictionary keyed by a flattened grid index, creating each one on first
 * request within the level's tile grid. GetTile, ResetCanBeDrawn and RemoveTile share the same key
 * formula and lock on the instance around dictionary access.
 */
using System.Collections.Generic;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public class DictionarySurfaceTileProvider : ISurfaceTileProvider
    {
        readonly SurfaceLevelData levelData;
        readonly int tileCntX;
        readonly int tileCntY;
        readonly Dictionary<long, SurfaceTile> tiles = new Dictionary<long, SurfaceTile>();

        public DictionarySurfaceTileProvider(SurfaceLevelData levelData)
        {
            this.levelData = levelData;
            this.tileCntX = levelData.TileCntX;
            this.tileCntY = levelData.TileCntY;
        }

        public SurfaceTile GetTile(int x, int y, bool createIfNew, out bool isRealTile)
        {
            // Coordinates outside the grid report no real tile and return null without touching
            // the dictionary.
            if (x < 0 || x >= tileCntX || y < 0 || y >= tileCntY)
            {
                isRealTile = false;
                return null;
            }
            isRealTile = true;
            // For example, x=3, y=2 with tileCntX=10 gives key 23; because x stays below tileCntX,
            // each in-grid cell maps to a distinct key.
            long key = x + y * tileCntX;
            SurfaceTile tile;

            lock (this)
            {
                // The non-short-circuit & always runs TryGetValue; when the tile is missing and
                // createIfNew is false, the result is null while isRealTile stays true.
                if (!tiles.TryGetValue(key, out tile) & createIfNew)
                {
                    tile = levelData.CreateSurfaceTile(x, y);
                    tiles.Add(key, tile);
                    var p = tile.ParentTile;
                }
            }

            return tile;
        }

        public IEnumerable<SurfaceTile> EnumerateTiles()
        {
            // Returns the dictionary's value collection itself, so it reflects later additions and
            // removals.
            return tiles.Values;
        }

        public void ResetCanBeDrawn()
        {
            lock (this)
            {
                foreach (var t in tiles.Values)
                {
                    t.ResetCanBeDrawn();
                }

            }

        }

        public void RemoveTile(SurfaceTile tile)
        {
            lock (this)
            {
                // Recomputes the key with GetTile's formula so it matches the stored entry;
                // removing an absent key does nothing.
                long key = tile.TileX + tile.TileY * tileCntX;
                tiles.Remove(key);
            }
        }
    }
}
