using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.Layer;

/// <summary>
/// Extracts the isosurface of a volume at an isolevel as a triangle list in texture space (voxel
/// centres at (i + 0.5) / size). Each cell is split into six tetrahedra around its main diagonal, the
/// same way in every cell, so the surface has no cracks; normals point against the value gradient,
/// and each triangle faces the way its normals do.
/// </summary>
public sealed class MarchCubes
{
  // Corner offsets of a cell and its six tetrahedra around the diagonal from corner 0 to corner 6.
  private static readonly int[,] corners = { { 0, 0, 0 }, { 1, 0, 0 }, { 1, 1, 0 }, { 0, 1, 0 }, { 0, 0, 1 }, { 1, 0, 1 }, { 1, 1, 1 }, { 0, 1, 1 } };
  private static readonly int[,] tetrahedra = { { 0, 5, 1, 6 }, { 0, 1, 2, 6 }, { 0, 2, 3, 6 }, { 0, 3, 7, 6 }, { 0, 7, 4, 6 }, { 0, 4, 5, 6 } };

  public readonly List<VertexPositionNormal> verts = new List<VertexPositionNormal>();

  /// <summary>
  /// The longest side of the volume in voxels.
  /// </summary>
  public readonly float MAXLEN;

  private readonly MarchCubesCache cache;
  private readonly float isolevel;
  private readonly Vector3 scale;

  public MarchCubes(DataVolume volume, float isolevel, MarchCubesCache cache)
  {
    this.cache = cache;
    this.isolevel = isolevel;
    MAXLEN = Math.Max(volume.Width, Math.Max(volume.Height, volume.Depth));
    scale = new Vector3(1f / volume.Width, 1f / volume.Height, 1f / volume.Depth);

    var p = new Vector3[8];
    var v = new float[8];
    var g = new Vector3[8];
    int bs = cache.BlockSize;
    for (int bz = 0; bz < cache.BlocksZ; bz++)
      for (int by = 0; by < cache.BlocksY; by++)
        for (int bx = 0; bx < cache.BlocksX; bx++)
        {
          if (!cache.BlockContains(bx, by, bz, isolevel))
            continue;
          for (int z = bz * bs; z < Math.Min(cache.Depth - 1, (bz + 1) * bs); z++)
            for (int y = by * bs; y < Math.Min(cache.Height - 1, (by + 1) * bs); y++)
              for (int x = bx * bs; x < Math.Min(cache.Width - 1, (bx + 1) * bs); x++)
              {
                int above = 0;
                for (int c = 0; c < 8; c++)
                {
                  int cx = x + corners[c, 0], cy = y + corners[c, 1], cz = z + corners[c, 2];
                  v[c] = value(cx, cy, cz);
                  if (v[c] >= isolevel) above++;
                }
                if (above == 0 || above == 8)
                  continue;
                for (int c = 0; c < 8; c++)
                {
                  int cx = x + corners[c, 0], cy = y + corners[c, 1], cz = z + corners[c, 2];
                  p[c] = new Vector3(cx + 0.5f, cy + 0.5f, cz + 0.5f) * scale;
                  g[c] = gradient(cx, cy, cz);
                }
                for (int t = 0; t < 6; t++)
                  addTetrahedron(p, v, g, tetrahedra[t, 0], tetrahedra[t, 1], tetrahedra[t, 2], tetrahedra[t, 3]);
              }
        }
  }

  private float value(int x, int y, int z) => cache.Values[x + cache.Width * (y + (long)cache.Height * z)];

  private Vector3 gradient(int x, int y, int z)
  {
    float dx = value(Math.Min(x + 1, cache.Width - 1), y, z) - value(Math.Max(x - 1, 0), y, z);
    float dy = value(x, Math.Min(y + 1, cache.Height - 1), z) - value(x, Math.Max(y - 1, 0), z);
    float dz = value(x, y, Math.Min(z + 1, cache.Depth - 1)) - value(x, y, Math.Max(z - 1, 0));
    return new Vector3(dx, dy, dz) * new Vector3(cache.Width, cache.Height, cache.Depth);
  }

  private void addTetrahedron(Vector3[] p, float[] v, Vector3[] g, int a, int b, int c, int d)
  {
    Span<int> inside = stackalloc int[4];
    Span<int> outside = stackalloc int[4];
    int ni = 0, no = 0;
    foreach (int i in stackalloc int[] { a, b, c, d })
    {
      if (v[i] >= isolevel) inside[ni++] = i;
      else outside[no++] = i;
    }
    if (ni == 0 || no == 0)
      return;
    if (ni == 1 || no == 1)
    {
      // One corner apart from the other three: one triangle across its three edges.
      int lone = ni == 1 ? inside[0] : outside[0];
      Span<int> rest = ni == 1 ? outside : inside;
      addTriangle(edge(p, v, g, lone, rest[0]), edge(p, v, g, lone, rest[1]), edge(p, v, g, lone, rest[2]));
    }
    else
    {
      // Two against two: the quad across the four crossed edges, as two triangles.
      var e0 = edge(p, v, g, inside[0], outside[0]);
      var e1 = edge(p, v, g, inside[0], outside[1]);
      var e2 = edge(p, v, g, inside[1], outside[1]);
      var e3 = edge(p, v, g, inside[1], outside[0]);
      addTriangle(e0, e1, e2);
      addTriangle(e0, e2, e3);
    }
  }

  private VertexPositionNormal edge(Vector3[] p, float[] v, Vector3[] g, int i, int j)
  {
    float t = v[j] != v[i] ? (isolevel - v[i]) / (v[j] - v[i]) : 0.5f;
    var n = -Vector3.Lerp(g[i], g[j], t);
    return new VertexPositionNormal(Vector3.Lerp(p[i], p[j], t), n.LengthSquared() > 0 ? Vector3.Normalize(n) : Vector3.UnitZ);
  }

  private void addTriangle(VertexPositionNormal v0, VertexPositionNormal v1, VertexPositionNormal v2)
  {
    var faceNormal = Vector3.Cross(v1.Position - v0.Position, v2.Position - v0.Position);
    if (Vector3.Dot(faceNormal, v0.Normal + v1.Normal + v2.Normal) < 0)
      (v1, v2) = (v2, v1);
    verts.Add(v0);
    verts.Add(v1);
    verts.Add(v2);
  }
}
