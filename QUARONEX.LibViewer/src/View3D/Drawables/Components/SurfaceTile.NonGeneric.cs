/*
 * Shared part of a surface tile in a quadtree of levels, where each tile has four sub-tiles on the
 * next finer level. A tile owns a 256x256 float data texture with an 8-texel border, an index
 * buffer and optional external textures (a satellite picture or RPC textures), and reports their
 * byte sizes to session streaming. Parent, sub-tiles and neighbours are found through the level's
 * tile provider by halving or doubling tile coordinates. A cached CanBeDrawn decides per 2x2
 * sibling block whether finer tiles replace the coarser one; renderTile, IntersectBBox and
 * AddRequiredResources walk the tree by that rule, and ResetCanBeDrawn clears the cache. External
 * textures are swapped and disposed under a monitor on the tile, so a draw in progress never binds
 * a texture that another path is freeing.
 */
using System.Buffers;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Evergine.Bindings.Draco;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Drawables.Components.SurfaceTextures;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using SharpGen.Runtime;
using System.Numerics;
using Vortice.DXGI;
using System.Collections.Generic;
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Drawables.Components;
public abstract partial class SurfaceTile : IDXResource {
  public const float NO_DATA_VALUE = -9.999999e+06f;

  public const byte TRANSP_R = 0x64;
  public const byte TRANSP_G = 0x64;
  public const byte TRANSP_B = 0x64;

  public const int DATA_TEX_SIZE_POW = 8;

  public const int DATA_TEX_SIZE = 1 << DATA_TEX_SIZE_POW;  // = 256

  public const int DATA_TEX_SIZESQ = DATA_TEX_SIZE * DATA_TEX_SIZE;
  public const int VERTS_PER_ROW = DATA_TEX_SIZE - 2 * OVERLAP1 + 1;  // = 241
  /// <summary>
  /// Border of 8 texels on each side of the data texture, which leaves 256 - 16 = 240 cells and so
  /// 241 vertices per row.
  /// </summary>
  public const int OVERLAP1 = 1 << 3;
  public const int OVERLAP2 = OVERLAP1 - 1;

  /// <summary>
  /// Mip levels counted into sizeTexture when session config asks for mipmaps; otherwise a single
  /// level is counted.
  /// </summary>
  public const int DATA_TEX_MIPMAP_LEVELS = 4;
  public const int REN_TEX_MIPMAP_LEVELS = 0;
  public const int VERTS_PER_TILE = VERTS_PER_ROW * VERTS_PER_ROW;
  /// <summary>
  /// Two triangles per grid cell: 2 * 240 * 240 = 115200 for a full tile.
  /// </summary>
  public const int TRI_PER_TILE = 2 * (VERTS_PER_ROW - 1) * (VERTS_PER_ROW - 1);
  /// <summary>
  /// Fallback triangle count that PrimitiveCount reports for simplified meshes while triCount is
  /// still unknown.
  /// </summary>
  public const int TRI_PER_SIMPL_TILE = 8000;
  /// <summary>
  /// Tiles start TILE_SIZE cells apart and are TILE_RENDER_SIZE vertices wide, so neighbours share
  /// their edge row: 240 and 241.
  /// </summary>
  public const int TILE_SIZE = VERTS_PER_ROW - 1;
  public const int TILE_RENDER_SIZE = VERTS_PER_ROW;





  protected readonly View3DSession session;
  public readonly int PosX;
  public readonly int PosY;
  public readonly int SizeX;
  public readonly int SizeY;
  public readonly SurfaceLevelData LevelData;
  public readonly Extent WorldTextureExtent;

  public readonly int TileX;
  public readonly int TileY;


  /// <summary>
  /// Parent lives on ParentLevelData at half the tile coordinates; for example tile (5, 3) has
  /// parent (2, 1). It is null on a level without a parent level.
  /// </summary>
  public SurfaceTile? ParentTile {
    get {
      SurfaceLevelData? prevLevelData = LevelData.ParentLevelData;
      if (prevLevelData != null) {
        return prevLevelData.Tiles.GetTile(TileX / 2, TileY / 2, true, out bool _);
      }
      return null;
    }
  }

  






  protected DBoundingBox wbbox;
  public DBoundingBox WorldBBox => wbbox;
  /// <summary>
  /// World box whose Z range is widened to cover at least the surface's original Z range, whatever
  /// the tile's own range is.
  /// </summary>
  public DBoundingBox WorldBBoxSimple {
    get {
      DBoundingBox result = wbbox;
      result.Min.Z = Math.Min(LevelData.Surface.OrigWorldBBox.Min.Z, result.Min.Z);
      result.Max.Z = Math.Max(LevelData.Surface.OrigWorldBBox.Max.Z, result.Max.Z);
      return result;
    }
  }







  // these will be updated by derived class

  protected bool hasNoDataPixels;
  protected bool isEmpty;


  // these will be updated by UpdateZMinMax

  protected float minZ = Single.MaxValue;
  /// <summary>
  /// minZ and maxZ start at the opposite extremes, so the first UpdateZMinMax call with finite
  /// values always counts as a change.
  /// </summary>
  protected float maxZ = Single.MinValue;
  /// <summary>
  /// -1 means the triangle count is not known yet; PrimitiveCount then falls back to an estimate.
  /// </summary>
  protected int triCount = -1;
  protected bool computedOwnZMinMax;
  protected BitArray? dataMask;
  /// <summary>
  /// Only an index buffer this tile owns is disposed in DisposeStreamedResources; otherwise the
  /// reference is left in place.
  /// </summary>
  protected bool ownsSurfaceIB;
  protected SurfaceIB? surfaceIB;
  /// <summary>
  /// CPU copy of the data texture, disposed together with dataTexture.
  /// </summary>
  protected IMemoryOwner<float>? dataTextureData;
  protected ShaderResourceView<ID3D11Texture2D>? dataTexture;

  protected SurfaceTextures.ExtTextures? extTextures;
  /// <summary>
  /// Bytes reported to streaming when external textures were created; DisposeExtTex subtracts
  /// exactly this amount.
  /// </summary>
  protected int extTexturesBytes;

  public IMemoryOwner<float>? DataTextureData => dataTextureData;
  public BitArray? DataMask => dataMask;
  public SurfaceIB? SurfaceIB => surfaceIB;

  /// <summary>
  /// Example: with triCount -1 and no simplification, a 241x241 tile reports maxTriCount = 2 * 240
  /// * 240 = 115200.
  /// </summary>
  public int PrimitiveCount => triCount >= 0 ? triCount : (LevelData.Surface.SimplifyMesh ? TRI_PER_SIMPL_TILE : maxTriCount);
  public int TotalBytesRequired => sizeTexture + sizeIndexBuffer + ExtTexBytesRequired;
  public int CurrentBytesLoaded => bytesLoaded;
  protected int bytesLoaded;
  protected int sizeTexture;
  protected int sizeIndexBuffer;
  protected int maxTriCount;
  protected int ExtTexBytesRequired => hasExtTex ? sizeExtTex : 0;
  protected int sizeExtTex;
  protected bool hasExtTex;
  /// <summary>
  /// Cached result of CanBeDrawn; null means not computed since the last ResetCanBeDrawn.
  /// </summary>
  protected bool? canBeDrawn;
  public ResourceState State { get; set; }
  /// <summary>
  /// While true, external textures may stay drawable after they are outdated, and every swap or
  /// dispose of them takes the tile's monitor.
  /// </summary>
  public static readonly bool KeepOutdatedTextures = true;
  public uint StreamIdx;
  /// <summary>
  /// In single-level mode no tile reports a parent, so each tile stands on its own as a resource.
  /// </summary>
  public IDXResource? Parent {
    get {
      if (LevelData.Surface.SingleLevelOnly) {
        return null;
      }
      return ParentTile;
    }
  }
  public IEnumerable<IDXResource>? EnumerateSubTiles() => EnumerateSubTiles(false);

  /// <summary>
  /// Widens, and never narrows, the stored Z range. zMin and zMax are replaced by the stored values
  /// when they do not extend them, and the change is pushed up to the parent or, at the root, to
  /// the surface. Example: minZ 10, maxZ 20, call (5, 15, false) sets minZ to 5, keeps zMax at 20,
  /// and sends (5, 20) to the parent. Propagation stops at the first ancestor whose range already
  /// covers the new one.
  /// </summary>
  public void UpdateZMinMax(float zMin, float zMax, bool forceUpdate) {
    bool changed = forceUpdate;
    if (zMin < minZ) {
      changed = true;
      minZ = zMin;
    } else {
      zMin = minZ;
    }
    if (zMax > maxZ) {
      changed = true;
      maxZ = zMax;
    } else {
      zMax = maxZ;
    }
    if (changed) {
      // Without its own computed range, the bounding box also keeps the surface's original Z
      // range. Only the box is widened; minZ and maxZ, which are passed to the parent, are not.
      if (!computedOwnZMinMax) {
        zMin = Math.Min((float)LevelData.Surface.OrigWorldBBox.Min.Z, zMin);
        zMax = Math.Max((float)LevelData.Surface.OrigWorldBBox.Max.Z, zMax);
      }
      wbbox.Min.Z = zMin;
      wbbox.Max.Z = zMax;
      SurfaceTile? parentTile = ParentTile;
      if (parentTile != null) {
        parentTile.UpdateZMinMax(minZ, maxZ, false);
      } else {
        LevelData.Surface.UpdateActualZMinZMax(zMin, zMax);
      }
    }
  }

  private bool isScheduled;
  public bool IsScheduled {
    get => isScheduled;
    set {
      isScheduled = value;
      // Unscheduling a tile that still shows outdated textures (isReadyDrawn while not isReady)
      // drops them. The lock is the same monitor renderTileEx holds while binding them.
      if (KeepOutdatedTextures && !value && extTextures != null && !isReady && isReadyDrawn) {
        lock (this) {
          isReadyDrawn = false;
          extTextures.Dispose();
          extTextures = null;
        }
      }
    }
  }
  public bool IsLoaded { get; set; }
  public bool WasRefined => false;
  private bool isReady;
  /// <summary>
  /// Setting IsReady also sets isReadyDrawn. Only SetExtTexture lets isReadyDrawn stay true while
  /// isReady is false, to keep old textures on screen during a reload.
  /// </summary>
  public bool IsReady {
    get => isReady;
    set {
      isReady = value;
      isReadyDrawn = value;
    }
  }
  public bool isReadyDrawn;
  public void ResetCanBeDrawn() => canBeDrawn = null;

  protected bool IsDataReadyToBeDrawn {
    get => IsScheduled && isReadyDrawn;
  }

  /// <summary>
  /// Level 0 has no finer level, so it never hands drawing to sub-tiles. includeMissing yields null
  /// for an in-grid child that has no tile yet, which makes the result false. Children outside the
  /// grid are skipped.
  /// </summary>
  protected bool SubTilesCanBeDrawn {
    get {
      if (LevelData.Level == 0) {
        return false;
      }
      bool tmp = true;
      foreach (SurfaceTile subTile in EnumerateSubTiles(false, true)) {
        tmp &= subTile != null && subTile.CanBeDrawn;
      }
      return tmp;
    }
  }

  /// <summary>
  /// Lazily computed and cached until ResetCanBeDrawn. A tile with a parent can be drawn only if
  /// all four siblings have data ready, the parent can be drawn and every neighbour of the parent
  /// can be drawn. The result is written to all siblings at once, so a 2x2 block always switches
  /// together.
  /// </summary>
  public bool CanBeDrawn {
    get {
      if (canBeDrawn.HasValue) {
        return canBeDrawn.Value;
      }
      // In single-level mode only the adjusted level of detail draws, and only once its data is
      // ready.
      if (LevelData.Surface.SingleLevelOnly) {
        if (LevelData.Surface.AdjustedLevelOfDetail != LevelData.Level) {
          canBeDrawn = false;
          return false;  // skip non AdjustedLevelOfDetail in pre-zoomed mode
        }
        canBeDrawn = IsDataReadyToBeDrawn;
        return canBeDrawn.Value;
      }

      // A root tile depends on nothing but its own data.
      SurfaceTile? parentTile = ParentTile;
      if (parentTile == null) {
        canBeDrawn = IsDataReadyToBeDrawn;
        return canBeDrawn.Value;
      }
      bool tmp = true;

      foreach (SurfaceTile subTile in parentTile.EnumerateSubTiles(false, true)) {
        tmp &= subTile != null && subTile.IsDataReadyToBeDrawn;
      }
      // Recurses up the parent chain; each ancestor caches its own result, so the chain is walked
      // at most once per reset.
      tmp &= parentTile.CanBeDrawn;

      foreach (SurfaceTile neighborTile in parentTile.EnumerateNeighbours(false, true)) {
        tmp &= neighborTile != null && neighborTile.CanBeDrawn;
      }

      // This tile is one of the parent's sub-tiles, so its own cache is set here too.
      foreach (SurfaceTile subTile in parentTile.EnumerateSubTiles(false, false)) {
        subTile.canBeDrawn = tmp;
      }
      return tmp;
    }
  }




  /// <summary>
  /// Yields the eight surrounding tiles: left, right, up and down first, then the four diagonals.
  /// With includeMissing, an in-grid position without a tile yields null; positions outside the
  /// grid never yield.
  /// </summary>
  public IEnumerable<SurfaceTile> EnumerateNeighbours(bool createIfNew, bool includeMissing = false) {
    SurfaceTile? tile = LevelData.Tiles.GetTile(TileX - 1, TileY, createIfNew, out bool realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX + 1, TileY, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX, TileY - 1, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX, TileY + 1, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX - 1, TileY - 1, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX + 1, TileY + 1, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX + 1, TileY - 1, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
    tile = LevelData.Tiles.GetTile(TileX - 1, TileY + 1, createIfNew, out realTile);
    if (tile != null || (includeMissing && realTile)) {
      yield return tile!;
    }
  }

  /// <summary>
  /// Yields the 2x2 block on the next finer level; for example tile (3, 1) yields (6, 2), (7, 2),
  /// (6, 3), (7, 3). Children outside that level's grid are skipped, so a tile at the grid's edge
  /// can yield fewer than four.
  /// </summary>
  public IEnumerable<SurfaceTile> EnumerateSubTiles(bool createIfNew, bool includeMissing = false) {
    SurfaceLevelData? subLevelData = LevelData.SubLevelData;
    if (subLevelData != null) {
      SurfaceTile? tile = subLevelData.Tiles.GetTile(2 * TileX, 2 * TileY, createIfNew, out bool realTile);
      if (tile != null || (includeMissing && realTile)) {
        yield return tile!;
      }
      tile = subLevelData.Tiles.GetTile(2 * TileX + 1, 2 * TileY, createIfNew, out realTile);
      if (tile != null || (includeMissing && realTile)) {
        yield return tile!;
      }
      tile = subLevelData.Tiles.GetTile(2 * TileX, 2 * TileY + 1, createIfNew, out realTile);
      if (tile != null || (includeMissing && realTile)) {
        yield return tile!;
      }
      tile = subLevelData.Tiles.GetTile(2 * TileX + 1, 2 * TileY + 1, createIfNew, out realTile);
      if (tile != null || (includeMissing && realTile)) {
        yield return tile!;
      }
    }
  }

  protected SurfaceTile(View3DSession session, SurfaceLevelData levelData, int tileX, int tileY, int posX, int posY, int sizeX, int sizeY) {
    this.session = session;
    this.LevelData = levelData;
    this.PosX = posX;
    this.PosY = posY;
    this.SizeX = sizeX;
    this.SizeY = sizeY;
    this.TileX = tileX;
    this.TileY = tileY;

    // The extent covers the whole 256x256 data texture, starting 8 texels before the tile
    // position; for example PosX 240 spans texels 232 to 487.
    this.WorldTextureExtent = levelData.LevelInfo.getExtent(new IndexExtent() {
      Start = { X = this.PosX - SurfaceTile.OVERLAP1, Y = this.PosY - SurfaceTile.OVERLAP1 },
      End = { X = this.PosX - SurfaceTile.OVERLAP1 + DATA_TEX_SIZE - 1, Y = this.PosY - SurfaceTile.OVERLAP1 + DATA_TEX_SIZE - 1 }
    });


    // Clamping to 1 keeps a zero-sized tile's box on its own first pixel instead of before it.
    int texCntXm1 = Math.Max(1, sizeX);
    int texCntYm1 = Math.Max(1, sizeY);

    // The last pixel row supplies the box minimum and the first row the maximum, because pixel Y
    // and map Y run in opposite directions. Z starts at the surface's original range until
    // UpdateZMinMax changes it.
    this.wbbox.Min = new DVector3(levelData.LevelInfo.PixelToMap(posX, posY + texCntYm1 - 1), levelData.Surface.OrigWorldBBox.Min.Z);
    this.wbbox.Max = new DVector3(levelData.LevelInfo.PixelToMap(posX + texCntXm1 - 1, posY), levelData.Surface.OrigWorldBBox.Max.Z);

    // With one row or column of samples or fewer there is no cell to triangulate, so no data
    // texture size is counted.
    this.isEmpty = this.SizeX <= 1 || !(this.SizeY > 1);
    if (this.isEmpty) {

      this.sizeTexture = 0;
    } else {

      // 256 x 256 texels at 4 bytes each, so the base level alone is 262144 bytes; mip levels are
      // added when configured.
      this.sizeTexture = MipMapHelper.GetSizeInBytes(SurfaceTile.DATA_TEX_SIZE, SurfaceTile.DATA_TEX_SIZE, session.Config.CreateMipMaps ? SurfaceTile.DATA_TEX_MIPMAP_LEVELS : 1, 4);


    }
    this.hasNoDataPixels = false;
    this.sizeIndexBuffer = 0;
    // Example: SizeX = SizeY = 241 gives 2 * 240 * 240 = 115200 triangles; SizeX = 1 gives 0.
    this.maxTriCount = 2 * (this.SizeX - 1) * (this.SizeY - 1);
  }

  /// <summary>
  /// False only for a tile with external textures on a surface that has a rendered texture.
  /// </summary>
  public bool AllowParallelStreaming { get; private set; }
  /// <summary>
  /// Recomputes the external texture requirement and the ready flags, after handling any current
  /// external textures.
  /// </summary>
  public void SetExtTexture(bool disposeExtTex) {
    if (this.extTextures != null) {
      // With KeepOutdatedTextures, old textures are kept for drawing unless disposal is requested
      // or the tile is unscheduled. In both cases their bytes leave the streaming count.
      DisposeExtTex(!KeepOutdatedTextures || disposeExtTex || !IsScheduled);
    }

    this.sizeExtTex = 0;
    this.hasExtTex = false;
    AllowParallelStreaming = true;
    if (this.isEmpty) {

      // An empty tile needs no external textures and is ready once its loaded bytes match the
      // counted sizes.
      IsReady = bytesLoaded == sizeTexture + sizeIndexBuffer;

    } else {
      if (LevelData.Surface.CurrentSatPic != null || LevelData.Surface.RpcTextures.Count > 0) {
        this.hasExtTex = true;
        AllowParallelStreaming = !LevelData.Surface.HasRenderedTexture;

        isReady = false;
        // Old textures stay drawable while new ones are pending, so the tile does not disappear
        // during a reload.
        isReadyDrawn = KeepOutdatedTextures && extTextures != null;


        if (LevelData.Surface.CurrentSatPic != null) {

          // A satellite picture takes precedence; the RPC textures are only counted when there is
          // none.
          sizeExtTex = estimateTexSize(LevelData.Surface.CurrentSatPic);
        } else {




          foreach (TextureDrawable rpcTex in LevelData.Surface.RpcTextures) {

            sizeExtTex += estimateTexSize(rpcTex);
          }
        }
        if (session.Config.CompressSurfaceTextures) {
          // Compressed textures are estimated at an eighth of the uncompressed size.
          sizeExtTex /= 8;
        }
      } else {

        IsReady = bytesLoaded == sizeTexture + sizeIndexBuffer;
      }
    }
  }
  /// <summary>
  /// Estimates one square RGBA texture for this level: 256 shifted by the texture's level offset,
  /// clamped to -5..3. Offset 2 gives 1024, and -5 gives 8.
  /// </summary>
  private int estimateTexSize(TextureDrawable texDrawable) {
    int levelOffset = MiscHelpers.Clamp(texDrawable.determineTexLevelOffset(LevelData.Level), -5, 3);
    int defaultTexSizeMulSamePixRat = SurfaceTile.DATA_TEX_SIZE;
    if (levelOffset >= 0) {
      defaultTexSizeMulSamePixRat <<= levelOffset;
    } else {
      defaultTexSizeMulSamePixRat >>= -levelOffset;
    }

    // The mip argument is 1 without mipmaps and 0 otherwise, the same choice CreateStandardTexture
    // makes for the real texture.
    return MipMapHelper.GetSizeInBytes(defaultTexSizeMulSamePixRat, defaultTexSizeMulSamePixRat, !session.Config.CreateMipMaps ? 1 : 0, 4);
  }



  /// <summary>Returns distance of closest point intersection or 
  /// null if ray doesn't intercept or this tile doesn't carrying
  /// the actual data.</summary>
  public double? IntersectBBox(in DRay ray, int levelOfDetail, out SurfaceTile? tile) {
    // tile is cleared up front, so every early return leaves it null.
    tile = null;
    
    // A level of detail of 0 or more forces descent to that level; a negative value follows the
    // CanBeDrawn rule.
    bool forceLevel = levelOfDetail >= 0;
    if (forceLevel) {
      // At the forced level, a tile whose data texture or pending external textures are missing
      // cannot be hit.
      if (LevelData.Level == levelOfDetail && (dataTexture == null || (hasExtTex && extTextures == null))) {
        return null;
      }
    } else {
      if (!CanBeDrawn) {
        return null;
      }
    }

    // Hits farther than 1 along the ray, as DCollision reports the distance, are ignored.
    if (DCollision.RayIntersectsBox(in ray, wbbox, out double distFromRayOrigin) && distFromRayOrigin <= 1d) {
      // Descends while above the forced level, or when the sub-tiles are drawn in this tile's
      // place. If no sub-tile is hit, the result is null even though this box was hit.
      if ((forceLevel && LevelData.Level != levelOfDetail) || (!forceLevel && SubTilesCanBeDrawn)) {
        double? minDist = null;
        tile = null;
        foreach (SurfaceTile subTile in EnumerateSubTiles(false, false)) {
          double? subDist = subTile.IntersectBBox(ray, levelOfDetail, out SurfaceTile? subNearestTile);
          if (subDist != null) {
            if (minDist == null || subDist.Value < minDist.Value) {
              minDist = subDist;
              tile = subNearestTile;
            }
          }
        }
        return minDist;
      }
      tile = this;
      return distFromRayOrigin;
    }
    tile = null;
    return null;
  }

  /// <summary>
  /// Like the other overload, but collects every hit leaf with its distance in traversal order,
  /// unsorted. In unforced mode, tiles at or below demLevelOffset are treated as leaves.
  /// </summary>
  public void IntersectBBox(in DRay ray, int intersectLevel, int demLevelOffset, List<KeyValuePair<double, SurfaceTile>> intersectTiles) {
    bool forceLevel = intersectLevel >= 0;
    if (forceLevel) {
      if (LevelData.Level == intersectLevel && (dataTexture == null || (hasExtTex && extTextures == null))) {
        return;
      }
    } else {
      if (!CanBeDrawn)
        return;
    }
    if (DCollision.RayIntersectsBox(in ray, in wbbox, out double distFromRayOrigin) && distFromRayOrigin <= 1d) {
      if ((forceLevel && LevelData.Level != intersectLevel) || (!forceLevel && LevelData.Level > demLevelOffset && SubTilesCanBeDrawn)) {
        foreach (SurfaceTile subTile in EnumerateSubTiles(false, false)) {
          subTile.IntersectBBox(in ray, intersectLevel, demLevelOffset, intersectTiles);
        }
      } else {
        intersectTiles.Add(new KeyValuePair<double, SurfaceTile>(distFromRayOrigin, this));
      }
    }
  }





  public void renderTile(ViewSettings view, ID3D11DeviceContext context, SurfaceEffect handles, bool useExtTex, int levelOfDetail) {
    // Culling uses the box in local space around the view origin. A culled tile skips its whole
    // subtree.
    BoundingBox localBBox = session.Transform.getLocalFromWorld(view.vOrigin, wbbox);
    if (Collision.FrustumContainsBox(view.Frustum, localBBox) == ContainmentType.Disjoint) {
      return;
    }

    bool forceLevel = levelOfDetail >= 0;
    // Coarser tiles are only passed through on the way to the forced level, so their own
    // drawability is not checked.
    if (forceLevel && levelOfDetail != LevelData.Level) {
      foreach (SurfaceTile subTile in EnumerateSubTiles(false, false)) {
        subTile.renderTile(view, context, handles, useExtTex, levelOfDetail);
      }
    } else {
      if (!CanBeDrawn) {
        return;
      }
      // Draws the four children instead of this tile when they can all be drawn; otherwise this
      // tile covers the area.
      if (!forceLevel && SubTilesCanBeDrawn) {
        foreach (SurfaceTile subTile in EnumerateSubTiles(false, false)) {
          subTile.renderTile(view, context, handles, useExtTex, levelOfDetail);
        }
      } else {
        renderTileEx(view, context, handles, useExtTex, levelOfDetail);
      }
    }
  }

  public void renderTileEx(ViewSettings view, ID3D11DeviceContext context, SurfaceEffect handles, bool useExtTex, int levelOfDetail) {
    if (this.isEmpty) {
      return;
    }

    SurfaceIB ib = this.surfaceIB!;

    // Nothing is drawn until an index buffer with triangles exists.
    if (ib == null || ib.triCnt == 0) {
      return;
    }

    bool forceLevel = levelOfDetail >= 0;

    context.IASetIndexBuffer(ib.ib, ib.ib.Format, 0);

    handles.texData.SetResource(context, dataTexture);

    bool needsUnlock = false;
    try {
      if (useExtTex) {

        if (KeepOutdatedTextures) {
          // The monitor is held through binding and DrawIndexed, so external textures cannot be
          // disposed or replaced while in use.
          Monitor.Enter(this);
          needsUnlock = true;
        }
        int texCount = LevelData.Surface.RpcTextures.Count;
        // Without RPC textures the shader either gets the normal external texture with its offset
        // and scale, or has external texturing turned off.
        if (texCount == 0) {
          NormalExtTexture? normalExtTexture = extTextures as NormalExtTexture;
          if (normalExtTexture != null) {
            SurfaceExtTexShaderData extTexData = new SurfaceExtTexShaderData() {
              useTexExt = true,
              texOffset = normalExtTexture.TexOffset,
              texScale = normalExtTexture.TexScale
            };
            handles.SetExtTexture(context, normalExtTexture.Texture, in extTexData);
          } else {
            SurfaceExtTexShaderData extTexData = new SurfaceExtTexShaderData() {
              useTexExt = false,
              texOffset = default,
              texScale = default
            };
            handles.SetExtTexture(context, null, in extTexData);
          }
        } else {
          RpcExtTextures? rpcExtTextures = extTextures as RpcExtTextures;
          // In best-texture mode only the chosen texture and tile info are copied into the shared
          // one-slot arrays. Empty slots are bound while this tile has no RPC textures yet.
          if (LevelData.Surface.BestRpcTex != null) {
            if (rpcExtTextures != null) {
              BestRpcExtTexture best = LevelData.Surface.BestRpcTex;
              best.Texture[0] = rpcExtTextures.Textures[best.BestIndex];
              best.RpcTileInfo[0] = rpcExtTextures.RpcTileInfo[best.BestIndex];
              handles.SetRpcTextures(context, best.Texture);
              handles.SetRpcTileInfos(context, best.RpcTileInfo);
            } else {
              handles.SetRpcTextures(context, new ShaderResourceView<ID3D11Texture2D>[1]);
              handles.SetRpcTileInfos(context, new SurfaceRpcTileInfo[1]);
            }

          } else {
            if (rpcExtTextures != null) {
              handles.SetRpcTextures(context, rpcExtTextures.Textures);
              handles.SetRpcTileInfos(context, rpcExtTextures.RpcTileInfo);
            } else {
              handles.SetRpcTextures(context, new ShaderResourceView<ID3D11Texture2D>[texCount]);
              handles.SetRpcTileInfos(context, new SurfaceRpcTileInfo[texCount]);
            }
          }
        }
      }

      // Position inside the parent's 2x2 block: 0 for an even coordinate, 1 for an odd one; for
      // example TileX 5 gives 1.
      int stepOffsetX = TileX - (TileX / 2) * 2;
      int stepOffsetY = TileY - (TileY / 2) * 2;

      var data = new SurfaceTileShaderData() {
        stepOffsetX = stepOffsetX,
        stepOffsetY = stepOffsetY
      };


      EffectMode effectMode = view.EffectMode;
      // At a forced level and at the top level no edge is morphed and no parent texture is bound.
      if (forceLevel || LevelData.Level == LevelData.Surface.Levels.Length - 1) {
        data.morphX0 = false;
        data.morphY0 = false;
        data.morphX240 = false;
        data.morphY240 = false;
        handles.texDataParent.SetResource(context, null);
      } else {
        // Only edges on the outer border of the sibling block are checked: the left and top edges
        // of an even tile, the right and bottom edges of an odd one.
        data.morphX0 = stepOffsetX == 0 && NeighborNeedsMorph(-1, 0);
        data.morphY0 = stepOffsetY == 0 && NeighborNeedsMorph(0, -1);
        data.morphX240 = stepOffsetX == 1 && NeighborNeedsMorph(1, 0);
        data.morphY240 = stepOffsetY == 1 && NeighborNeedsMorph(0, 1);
        // Any morphed edge switches to the morph effect mode and binds the parent's data texture
        // as the second source; without a parent, the mode is left unchanged.
        if (data.morphX0 || data.morphY0 || data.morphX240 || data.morphY240) {
          SurfaceTile? parent = ParentTile;
          if (parent != null) {
            effectMode = effectMode.WithMorph();
            handles.texDataParent.SetResource(context, parent.dataTexture);
          } else {
            handles.texDataParent.SetResource(context, null);
          }
        } else {
          handles.texDataParent.SetResource(context, null);
        }
      }

      // The tile origin is the top-left corner: minimum X, maximum Y, at Z 0.
      DVector3 topLeft = new DVector3(wbbox.Min.X, wbbox.Max.Y, 0d);
      Vector3 origin = session.Transform.getLocalFromWorld(view.vOrigin, topLeft);

      data.cellSize = session.Transform.getLocalFromWorldVector(LevelData.LevelInfo.CellSize);
      data.cellSize.Y = -data.cellSize.Y;  // Anchor is top-left AND World.Y is North-->South(!) so WorldToLocal of Y must be flipped

      // Local size of one cell in X and Y, and the local length of one world Z unit.
      Vector3 diag = new Vector3(data.cellSize.X, data.cellSize.Y, (float)session.Transform.getLocalFromWorldZLen(1d));
      float normFac = 1;
      int levelOffset = LevelData.Level - LevelData.Surface.ActualDemLevelOffset;
      // Below the DEM level offset the cell size is scaled by 2^min(2, -offset): offset -1 gives
      // 2, and -3 gives 4.
      if (levelOffset < 0) {
        normFac = (1 << Math.Min(2, -levelOffset));  //! 4 is max.
        data.cellSize *= normFac;
      }
      // Example: cells of 2 by -2 local units with diag.Z 0.5 give -(2 * 2 * -2 / 0.5) = 16, which
      // is then divided by the contrast.
      float Nstretch = -(2f * data.cellSize.X * data.cellSize.Y / diag.Z);

      // One texel of the 256-wide data texture, scaled by normFac; normFac 2 gives 2/256.
      data.normalStepX = data.normalStepY = normFac / 256f;
      data.Nstretch = Nstretch / LevelData.Surface.Props.Contrast;
      data.diag = new Vector4(diag, 1f);
      data.origin = new Vector4(origin, 0f);
      data.step = 1;



      // Tile constants are uploaded before the vertex shader for the chosen effect mode is bound
      // and the draw is issued.
      handles.TileData.SetValue(context, in data);



      handles.SetVertexShader(context, effectMode);



      // Draws every index in the buffer, not just triCnt triangles.
      context.DrawIndexed(ib.ib.ElementCount, 0, 0);


    } finally {
      if (needsUnlock) {
        Monitor.Exit(this);
      }
    }
    // Recorded only after a draw; early returns are not counted.
    if (LevelData.Surface.Props.ShowRenderInfo)
      LevelData.Surface.RenderInfo.Add(this, ib.triCnt);
  }

  /// <summary>
  /// A missing tile at an in-grid position counts as needing a morph, and a position outside the
  /// grid does not. An existing tile needs one unless its State carries every WillBeDrawn bit.
  /// </summary>
  public bool NeighborNeedsMorph(int xOff, int yOff) {
    SurfaceTile? tile = LevelData.Tiles.GetTile(TileX + xOff, TileY + yOff, false, out bool realTile);
    if (tile == null)
      return realTile;
    return (tile.State & ResourceState.WillBeDrawn) != ResourceState.WillBeDrawn;
  }

  /// <summary>
  /// Builds the data texture first and external textures second. isEmpty is checked again because
  /// CreateTileRes may set it.
  /// </summary>
  public void CreateStreamedResources() {
    if (isEmpty) {
      return;
    }
    if (dataTexture == null) {
      CreateTileRes();
    }
    if (isEmpty) {
      return;
    }
    if (hasExtTex && !isReady) {
      CreateExtTex();
    }
  }

  /// <summary>
  /// Clearing IsReady first also clears isReadyDrawn, so the tile stops drawing before its
  /// resources go.
  /// </summary>
  public void DisposeStreamedResources() {
    IsReady = false;
    if (isEmpty) {
      return;
    }
    if (ownsSurfaceIB) {
      ownsSurfaceIB = false;
      MiscHelpers.Dispose(ref surfaceIB);
    }
    if (dataTexture != null) {
      dataTextureData!.Dispose();
      dataTextureData = null;
      dataTexture.Dispose();
      dataTexture = null;
      // Bytes leave the streaming count only while session content exists.
      if (session.Content != null) {
        session.Streaming.SubtractResourceLoadedBytes(sizeTexture + sizeIndexBuffer);
      }
    }
    // External textures are always disposed here, even when outdated textures would otherwise be
    // kept.
    DisposeExtTex(true);
    bytesLoaded = 0;
  }

  /// <summary>
  /// With disposeExtText false, the textures stay drawable but their bytes are still removed from
  /// the count. bytesLoaded falls back to the data texture sizes, or to 0 without a data texture.
  /// Nothing changes when there are no external textures.
  /// </summary>
  public void DisposeExtTex(bool disposeExtText) {
    if (extTextures != null) {
      if (disposeExtText) {
        if (KeepOutdatedTextures) {
          Monitor.Enter(this);
        }
        try {
          extTextures.Dispose();
          extTextures = null;
        } finally {
          if (KeepOutdatedTextures) {
            Monitor.Exit(this);
          }
        }
      }
      if (session.Content != null) {
        session.Streaming.SubtractResourceLoadedBytes(extTexturesBytes);
      }
      extTexturesBytes = 0;
      if (dataTexture != null) {
        bytesLoaded = sizeTexture + sizeIndexBuffer;
      } else {
        bytesLoaded = 0;
      }
    }
  }

  protected abstract void CreateTileRes();

  protected ShaderResourceView<ID3D11Texture2D>? CreateStandardTexture(TextureDrawable extTexR, out Vector2 texOffset, out Vector2 texScale) {



    // 1 creates a single level without mipmaps; 0 is passed otherwise.
    int mipMapLevels = !session.Config.CreateMipMaps ? 1 : 0;



    ShaderResourceView<ID3D11Texture2D> resultTex = extTexR.CreateTexture(this, mipMapLevels, out texOffset, out texScale);



    return resultTex;
  }



  /// <summary>
  /// Adds what this tile needs in order to be drawn, and returns false as soon as the list rejects
  /// an entry.
  /// </summary>
  public bool AddRequiredResources(UniqueResourceList list) {
    if (LevelData.Surface.SingleLevelOnly) {
      return list.Add(this);
    }
    return addRequiredResources(list);
  }
  /// <summary>
  /// Mirrors the CanBeDrawn rule: first the parent's own requirements, then those of each parent
  /// neighbour, then all four siblings, created if missing. The Contains check ends repeated
  /// visits. At the top level, this tile and all top-level tiles are added.
  /// </summary>
  private bool addRequiredResources(UniqueResourceList list) {
    if (list.Contains(this)) {
      return true;
    }
    if (LevelData.Level == LevelData.Surface.Levels.Length - 1) {
      if (!list.Add(this)) {
        return false;
      }
      foreach (SurfaceTile tile in LevelData.Surface.EnumerateTopLevelTiles()) {
        if (!list.Add(tile)) {
          return false;
        }
      }
    } else {
      SurfaceTile parent = ParentTile!;
      if (!parent.addRequiredResources(list)) {
        return false;
      }
      foreach (SurfaceTile neighborTile in parent.EnumerateNeighbours(true, false)) {
        if (!neighborTile.addRequiredResources(list)) {
          return false;
        }
      }
      foreach (SurfaceTile subTile in parent.EnumerateSubTiles(true, false)) {
        if (!list.Add(subTile)) {
          return false;
        }
      }
    }
    return true;
  }

  /// <summary>Returns true if the node lies within the frustum.</summary>
  bool IDXResource.IsVisible(in DVector3 origin, in BoundingFrustumEx frustum) {
    return this.IsVisible(in origin, in frustum);
  }

  /// <summary>
  /// Explicit interface members only forward to the public methods.
  /// </summary>
  DXResourcePriority IDXResource.ComputePriority(in DVector3 origin, in BoundingFrustumEx viewFrustum, bool isDrawn, bool addAlreadyLoadedBonus) {
    return this.ComputePriority(in origin, in viewFrustum, isDrawn, addAlreadyLoadedBonus);
  }

  /// <summary>
  /// Lower is more urgent: the metric distance from the eye to the tile in cells of this level,
  /// so coarse and near tiles come first; a loaded tile gets a bonus so that it is kept. Only a
  /// tile in the frustum is drawn.
  /// </summary>
  public DXResourcePriority ComputePriority(in DVector3 origin, in BoundingFrustumEx viewFrustum, bool isDrawn, bool addAlreadyLoadedBonus) {
    // The point of the box closest to the eye is the origin clamped into the box, which is zero
    // when the eye is inside.
    BoundingBox local = session.Transform.getLocalFromWorld(origin, wbbox);
    Vector3 closest = Vector3.Clamp(Vector3.Zero, local.Min, local.Max);
    float distance = session.Transform.getMetricFromLocalVector(closest).Length();
    float cellSize = Math.Max(session.Transform.getMetricFromWorldXYLen(LevelData.Resolution), 1e-6f);
    // Example: 500 m from the tile with 10 m cells gives 50, or 25 once the tile has bytes loaded.
    // The 1e-6 floor prevents a division by zero.
    float priority = distance / cellSize;
    if (addAlreadyLoadedBonus && bytesLoaded > 0) {
      priority *= 0.5f;
    }
    bool visible = Collision.FrustumContainsBox(in viewFrustum, in local) != ContainmentType.Disjoint;
    return new DXResourcePriority(this, isDrawn && visible, false, priority);
  }

  /// <summary>
  /// Creates the external textures of this tile: the satellite picture, or one texture per RPC
  /// texture with its tile info; the textures kept from before are replaced.
  /// </summary>
  protected void CreateExtTex() {
    // New textures are built outside the monitor; only the swap and the disposal of the old set
    // take it.
    ExtTextures newTextures;
    TextureDrawable? satPic = LevelData.Surface.CurrentSatPic;
    if (satPic != null) {
      var texture = CreateStandardTexture(satPic, out Vector2 texOffset, out Vector2 texScale);
      newTextures = new NormalExtTexture(texture!, texOffset, texScale);
    } else {
      var rpcTextures = LevelData.Surface.RpcTextures;
      var textures = new ShaderResourceView<ID3D11Texture2D>[rpcTextures.Count];
      var tileInfos = new SurfaceRpcTileInfo[rpcTextures.Count];
      // Maps the tile's texture coordinates (0..1 over the height texture) to world X and Y.
      Vector4 toWorldX = new Vector4((float)WorldTextureExtent.Width, 0f, (float)WorldTextureExtent.Min.X, 0f);
      // Y runs the other way: v = 0 maps to Max.Y and v = 1 to Max.Y - Height. Example for X: u =
      // 0.5, Min.X 1000 and Width 200 give 1100.
      Vector4 toWorldY = new Vector4(0f, -(float)WorldTextureExtent.Height, (float)WorldTextureExtent.Max.Y, 0f);
      for (int i = 0; i < textures.Length; i++) {
        textures[i] = CreateStandardTexture(rpcTextures[i], out Vector2 texOffset, out Vector2 texScale)!;
        tileInfos[i] = new SurfaceRpcTileInfo() {
          texTrans = new Vector4(texOffset, texScale.X, texScale.Y),
          toWorldTransX = toWorldX,
          toWorldTransY = toWorldY
        };
      }
      newTextures = new RpcExtTextures(textures, tileInfos);
    }

    if (KeepOutdatedTextures) {
      Monitor.Enter(this);
    }
    try {
      extTextures?.Dispose();
      extTextures = newTextures;
    } finally {
      if (KeepOutdatedTextures) {
        Monitor.Exit(this);
      }
    }
    // The count uses the estimate from SetExtTexture, not the size of the textures actually
    // created.
    extTexturesBytes = sizeExtTex;
    bytesLoaded += extTexturesBytes;
    session.Streaming.AddResourceLoadedBytes(extTexturesBytes);
    // Also sets isReadyDrawn, so the new textures are drawn from now on.
    IsReady = true;
  }

  /// <summary>
  /// Same frustum test as renderTile's culling, without descending into the tree.
  /// </summary>
  public bool IsVisible(in DVector3 origin, in BoundingFrustumEx frustum) {
    BoundingBox local = session.Transform.getLocalFromWorld(origin, wbbox);
    return Collision.FrustumContainsBox(in frustum, in local) != ContainmentType.Disjoint;
  }
}
