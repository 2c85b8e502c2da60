/*
 * Holds every tile of one surface level in a fixed row-major array that the level data fills once,
 * at construction. Lookups are a bounds check plus index arithmetic, and no tile is created or
 * removed later.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;

namespace QUARONEX.LibViewer.View3D.Drawables.Components;
public class ArraySurfaceTileProvider : ISurfaceTileProvider {
  private readonly int tileCntX;
  private readonly int tileCntY;
  private readonly SurfaceTile[] tiles;

  public ArraySurfaceTileProvider(SurfaceLevelData levelData) {
    this.tileCntX = levelData.TileCntX;
    this.tileCntY = levelData.TileCntY;



    // Row-major layout: tile (k, j) is stored at k + j * tileCntX, the same formula GetTile reads
    // back. A grid with zero columns or rows gives an empty array.
    this.tiles = new SurfaceTile[this.tileCntX * this.tileCntY];
    int i = 0;
    for (int j = 0; j < this.tileCntY; j++) {
      for (int k = 0; k < this.tileCntX; k++) {
        this.tiles[i] = levelData.CreateSurfaceTile(k, j);
        i++;
      }
    }
  }

  public SurfaceTile? GetTile(int x, int y, bool createIfNew, out bool isRealTile) {
    // Outside the grid there is no tile position at all, so isRealTile is false. createIfNew is
    // ignored because every in-range tile already exists. Example: with 3x2 tiles, (2, 1) reads
    // index 2 + 1 * 3 = 5, and (3, 0) returns null.
    if (x < 0 || x >= this.tileCntX || y < 0 || y >= this.tileCntY) {
      isRealTile = false;
      return null;
      
    }
    isRealTile = true;
    return this.tiles[x + y * this.tileCntX];
  }

  public IEnumerable<SurfaceTile> EnumerateTiles() {
    return tiles;
  }

  public void ResetCanBeDrawn() {
    foreach (SurfaceTile tile in tiles) {
      tile.ResetCanBeDrawn();
    }
  }


  public void RemoveTile(SurfaceTile tile) {
    // Do nothing since the array size is fix
  }
}
