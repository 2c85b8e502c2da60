using System;
using QUARONEX.LibGo.Data.Misc;

namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// The voxel values of a volume as floats (X fastest, then Y, then Z) with the value range of each
/// block of BlockSize³ cells, so that an isosurface extraction can skip the blocks the isolevel
/// does not cross. It does not depend on the isolevel, so a layer keeps it between extractions.
/// </summary>
public sealed class MarchCubesCache
{
  public readonly int Width, Height, Depth;
  public readonly int BlockSize;
  public readonly int BlocksX, BlocksY, BlocksZ;
  public readonly float[] Values;
  private readonly float[] blockMin;
  private readonly float[] blockMax;

  public MarchCubesCache(DataVolume volume, int blockSize)
  {
    Width = volume.Width;
    Height = volume.Height;
    Depth = volume.Depth;
    BlockSize = Math.Max(1, blockSize);
    using (var data = volume.GetData())
      Values = data.GetAsFloats();

    // Blocks cover cells (a cell spans two voxels per axis), so neighbouring blocks share a layer of voxels.
    BlocksX = Math.Max(1, (Width - 2) / BlockSize + 1);
    BlocksY = Math.Max(1, (Height - 2) / BlockSize + 1);
    BlocksZ = Math.Max(1, (Depth - 2) / BlockSize + 1);
    blockMin = new float[BlocksX * BlocksY * BlocksZ];
    blockMax = new float[blockMin.Length];
    for (int bz = 0; bz < BlocksZ; bz++)
      for (int by = 0; by < BlocksY; by++)
        for (int bx = 0; bx < BlocksX; bx++)
        {
          float min = float.MaxValue, max = float.MinValue;
          for (int z = bz * BlockSize; z <= Math.Min(Depth - 1, (bz + 1) * BlockSize); z++)
            for (int y = by * BlockSize; y <= Math.Min(Height - 1, (by + 1) * BlockSize); y++)
              for (int x = bx * BlockSize; x <= Math.Min(Width - 1, (bx + 1) * BlockSize); x++)
              {
                float v = Values[x + Width * (y + (long)Height * z)];
                min = Math.Min(min, v);
                max = Math.Max(max, v);
              }
          int b = bx + BlocksX * (by + BlocksY * bz);
          blockMin[b] = min;
          blockMax[b] = max;
        }
  }

  /// <summary>
  /// Whether the isolevel lies within the value range of the block.
  /// </summary>
  public bool BlockContains(int bx, int by, int bz, float isolevel)
  {
    int b = bx + BlocksX * (by + BlocksY * bz);
    return blockMin[b] <= isolevel && isolevel <= blockMax[b];
  }
}
