/*
 * Builds vertex data for simple shapes: box outlines, filled cubes, a pyramid, a tube strip around
 * a polyline, a circle outline, and indexed spheres, cylinders and cones. It also computes flat or
 * smoothed normals for triangle lists. Span overloads fill caller storage either at fixed
 * positions or from a running index. The overloads taking an ID3D11Device build the same data in
 * stack memory and pass it to VertexBuffer.New. The mesh classes keep a vertex array and create
 * its GPU buffer lazily in LoadBuffers, which must run before DrawMesh or DrawMeshInstanced, since
 * both hand the buffer field straight to the effect.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Creates a series of useful 3D mesh.
/// </summary>
public static partial class MeshCreation
{
    /// <summary>
    /// 6 faces, each drawn as 2 triangles of 3 vertices.
    /// </summary>
    public const int CubeMeshVertexCount = 3 * 2 * 6;

    /// <summary>
    /// 12 edges, each drawn as a line of 2 vertices.
    /// </summary>
    public const int CubeLineVertexCount = 2 * 12;

    /// <summary>
    /// A square base split into 2 triangles plus 4 side triangles: 3 * 2 * (1 + 2) = 18 vertices,
    /// the count CreatePyramidMesh fills.
    /// </summary>
    public const int PyramidMeshVertexCount = 3 * 2 * (1 + 2);


    #region CubeMeshes

    /// <summary>
    /// Starts at index 0, so the span needs at least CubeLineVertexCount (24) entries.
    /// </summary>
    public static void CreateCubeLines(Vector3 low, Vector3 high,
        Span<VertexPosition> nonIndexedCube)
    {
        int i = 0;
        CreateCubeLines(low, high, nonIndexedCube, ref i);
    }

    /// <summary>
    /// Writes 24 entries from i and leaves i 24 further on, so several boxes can be packed into one
    /// line list by reusing the same counter. The span must hold i + 24 entries.
    /// </summary>
    public static void CreateCubeLines(Vector3 low, Vector3 high,
        Span<VertexPosition> nonIndexedCube, ref int i)
    {
        // v0..v3 lie on the z = high face and v4..v7 on the z = low face; the coloured and filled
        // cube overloads use the same numbering.
        var v0 = new VertexPosition(low.X, high.Y, high.Z);
        var v1 = new VertexPosition(low.X, low.Y, high.Z);
        var v2 = new VertexPosition(high.X, high.Y, high.Z);
        var v3 = new VertexPosition(high.X, low.Y, high.Z);

        var v4 = new VertexPosition(low.X, high.Y, low.Z);
        var v5 = new VertexPosition(high.X, high.Y, low.Z);
        var v6 = new VertexPosition(low.X, low.Y, low.Z);
        var v7 = new VertexPosition(high.X, low.Y, low.Z);

        // Each pair of consecutive writes is one line; these four trace the closed loop v0-v1,
        // v1-v3, v3-v2, v2-v0 around the z = high face.
        nonIndexedCube[i++] = v0;
        nonIndexedCube[i++] = v1;
        nonIndexedCube[i++] = v1;
        nonIndexedCube[i++] = v3;
        nonIndexedCube[i++] = v3;
        nonIndexedCube[i++] = v2;
        nonIndexedCube[i++] = v2;
        nonIndexedCube[i++] = v0;

        nonIndexedCube[i++] = v4;
        nonIndexedCube[i++] = v6;
        nonIndexedCube[i++] = v6;
        nonIndexedCube[i++] = v7;
        nonIndexedCube[i++] = v7;
        nonIndexedCube[i++] = v5;
        nonIndexedCube[i++] = v5;
        nonIndexedCube[i++] = v4;

        // The four edges parallel to Z, each joining a corner to the one with the same X and Y on
        // the other face.
        nonIndexedCube[i++] = v0;
        nonIndexedCube[i++] = v4;
        nonIndexedCube[i++] = v1;
        nonIndexedCube[i++] = v6;
        nonIndexedCube[i++] = v3;
        nonIndexedCube[i++] = v7;
        nonIndexedCube[i++] = v2;
        nonIndexedCube[i++] = v5;
    }

    /// <summary>
    /// Starts at index 0, so the span needs 24 entries.
    /// </summary>
    public static void CreateCubeLines(in DOrientedBoundingBox bbox,
         Span<VertexPosition> nonIndexedCube) {
        int i = 0;
        CreateCubeLines(in bbox, nonIndexedCube, ref i);
    }

    /// <summary>
    /// Writes the 12 edges (CubeLineVertexCount entries) of the oriented box from index i and moves
    /// i past them. Corner k of GetCorners has the signs of the half axes A, B, C in its bits 2, 1
    /// and 0, so the edges join the corners that differ in one bit.
    /// </summary>
    public static void CreateCubeLines(in DOrientedBoundingBox bbox,
         Span<VertexPosition> nonIndexedCube, ref int i) {
        // GetCorners fills the buffer in double precision; coordinates are narrowed to float as
        // each vertex is written.
        Span<DVector3> corners = stackalloc DVector3[DOrientedBoundingBox.CornerCount];
        bbox.GetCorners(corners);
        for (int k = 0; k < DOrientedBoundingBox.CornerCount; k++) {
            // bit takes 1, 2 and 4. Each edge is emitted once, from the end whose bit is clear.
            // For example, k = 0 gives edges 0-1, 0-2 and 0-4, k = 3 gives only 3-7, and k = 7
            // gives none, for 12 edges in all.
            for (int bit = 1; bit < DOrientedBoundingBox.CornerCount; bit <<= 1) {
                if ((k & bit) == 0) {
                    ref var a = ref corners[k];
                    ref var b = ref corners[k | bit];
                    nonIndexedCube[i++] = new VertexPosition((float)a.X, (float)a.Y, (float)a.Z);
                    nonIndexedCube[i++] = new VertexPosition((float)b.X, (float)b.Y, (float)b.Z);
                }
            }
        }
    }

    /// <summary>
    /// Fills exactly CubeLineVertexCount stack entries from index 0 and hands them to
    /// VertexBuffer.New; the stack data ends with the call.
    /// </summary>
    public static void CreateCubeLines(Vortice.Direct3D11.ID3D11Device device,
        Vector3 low, Vector3 high, out VertexBuffer<VertexPosition> vbBox)
    {
        Span<VertexPosition> nonIndexedCube = stackalloc VertexPosition[CubeLineVertexCount];
        CreateCubeLines(low, high, nonIndexedCube);
        vbBox = VertexBuffer.New(device, nonIndexedCube);
    }

	public static void CreateCubeLinesColored(Vector3 low, Vector3 high,
		in Vortice.Mathematics.Color4 xCol, in Vortice.Mathematics.Color4 yCol, in Vortice.Mathematics.Color4 zCol,
		Span<VertexPositionColor> nonIndexedCube)
	{
        int i = 0;
        CreateCubeLinesColored(low, high, in xCol, in yCol, in zCol, nonIndexedCube, ref i);
    }

    /// <summary>
    /// Same corners and edge order as the uncoloured overload, but both ends of each edge take the
    /// colour of the axis the edge runs along. v0-v1 differs only in Y, so it gets yCol; v1-v3
    /// differs only in X, so it gets xCol; the last four edges join the two Z faces, so they get
    /// zCol. A corner shared by edges along different axes is therefore written with different
    /// colours.
    /// </summary>
    public static void CreateCubeLinesColored(Vector3 low, Vector3 high,
		in Vortice.Mathematics.Color4 xCol, in Vortice.Mathematics.Color4 yCol, in Vortice.Mathematics.Color4 zCol,
		Span<VertexPositionColor> nonIndexedCube, ref int i)
    {
        var v0 = new Vector3(low.X, high.Y, high.Z);
        var v1 = new Vector3(low.X, low.Y, high.Z);
        var v2 = new Vector3(high.X, high.Y, high.Z);
        var v3 = new Vector3(high.X, low.Y, high.Z);

        var v4 = new Vector3(low.X, high.Y, low.Z);
        var v5 = new Vector3(high.X, high.Y, low.Z);
        var v6 = new Vector3(low.X, low.Y, low.Z);
        var v7 = new Vector3(high.X, low.Y, low.Z);

        nonIndexedCube[i++] = new(v0, yCol);
        nonIndexedCube[i++] = new(v1, yCol);
        nonIndexedCube[i++] = new(v1, xCol);
        nonIndexedCube[i++] = new(v3, xCol);
        nonIndexedCube[i++] = new(v3, yCol);
        nonIndexedCube[i++] = new(v2, yCol);
        nonIndexedCube[i++] = new(v2, xCol);
        nonIndexedCube[i++] = new(v0, xCol);

        nonIndexedCube[i++] = new(v4, yCol);
        nonIndexedCube[i++] = new(v6, yCol);
        nonIndexedCube[i++] = new(v6, xCol);
        nonIndexedCube[i++] = new(v7, xCol);
        nonIndexedCube[i++] = new(v7, yCol);
        nonIndexedCube[i++] = new(v5, yCol);
        nonIndexedCube[i++] = new(v5, xCol);
        nonIndexedCube[i++] = new(v4, xCol);

        nonIndexedCube[i++] = new(v0, zCol);
        nonIndexedCube[i++] = new(v4, zCol);
        nonIndexedCube[i++] = new(v1, zCol);
        nonIndexedCube[i++] = new(v6, zCol);
        nonIndexedCube[i++] = new(v3, zCol);
        nonIndexedCube[i++] = new(v7, zCol);
        nonIndexedCube[i++] = new(v2, zCol);
        nonIndexedCube[i++] = new(v5, zCol);
    }

    public static void CreateCubeLinesColored(Vortice.Direct3D11.ID3D11Device device,
		Vector3 low, Vector3 high, in Vortice.Mathematics.Color4 xCol, in Vortice.Mathematics.Color4 yCol, in Vortice.Mathematics.Color4 zCol,
		out VertexBuffer<VertexPositionColor> vbBox)
	{
		Span<VertexPositionColor> nonIndexedCube = stackalloc VertexPositionColor[CubeLineVertexCount];
		CreateCubeLinesColored(low, high, in xCol, in yCol, in zCol, nonIndexedCube);
		vbBox = VertexBuffer.New(device, nonIndexedCube);
	}


	/// <summary>
	/// Writes indices 0..35 directly, ignoring any running offset, so the span needs
	/// CubeMeshVertexCount entries. Each face has its own six vertices with one axis-aligned
	/// normal, so corners repeat with different normals and the cube shades flat.
	/// </summary>
	public static void CreateCubeMesh(Vector3 low, Vector3 high,
		Span<VertexPositionNormal> nonIndexedCube)
    {
        var v0 = new Vector3(low.X, high.Y, high.Z);
        var v1 = new Vector3(low.X, low.Y, high.Z);
        var v2 = new Vector3(high.X, high.Y, high.Z);
        var v3 = new Vector3(high.X, low.Y, high.Z);

        var v4 = new Vector3(low.X, high.Y, low.Z);
        var v5 = new Vector3(high.X, high.Y, low.Z);
        var v6 = new Vector3(low.X, low.Y, low.Z);
        var v7 = new Vector3(high.X, low.Y, low.Z);

        // The face names follow the normals: front is the z = high face (+Z), top is y = high
        // (+Y), left is x = low (-X), and so on.
        Vector3 norm;
        // front
        norm = new Vector3(0f, 0f, 1f);
        nonIndexedCube[0] = new VertexPositionNormal(v0, norm);
        nonIndexedCube[1] = new VertexPositionNormal(v1, norm);
        nonIndexedCube[2] = new VertexPositionNormal(v2, norm);
        nonIndexedCube[3] = new VertexPositionNormal(v1, norm);
        nonIndexedCube[4] = new VertexPositionNormal(v3, norm);
        nonIndexedCube[5] = new VertexPositionNormal(v2, norm);

        // back
        norm = new Vector3(0f, 0f, -1f);
        nonIndexedCube[6] = new VertexPositionNormal(v4, norm);
        nonIndexedCube[7] = new VertexPositionNormal(v5, norm);
        nonIndexedCube[8] = new VertexPositionNormal(v6, norm);
        nonIndexedCube[9] = new VertexPositionNormal(v6, norm);
        nonIndexedCube[10] = new VertexPositionNormal(v5, norm);
        nonIndexedCube[11] = new VertexPositionNormal(v7, norm);

        // top
        norm = new Vector3(0f, 1f, 0f);
        nonIndexedCube[12] = new VertexPositionNormal(v0, norm);
        nonIndexedCube[13] = new VertexPositionNormal(v5, norm);
        nonIndexedCube[14] = new VertexPositionNormal(v4, norm);
        nonIndexedCube[15] = new VertexPositionNormal(v0, norm);
        nonIndexedCube[16] = new VertexPositionNormal(v2, norm);
        nonIndexedCube[17] = new VertexPositionNormal(v5, norm);

        // bottom
        norm = new Vector3(0f, -1f, 0f);
        nonIndexedCube[18] = new VertexPositionNormal(v1, norm);
        nonIndexedCube[19] = new VertexPositionNormal(v6, norm);
        nonIndexedCube[20] = new VertexPositionNormal(v7, norm);
        nonIndexedCube[21] = new VertexPositionNormal(v1, norm);
        nonIndexedCube[22] = new VertexPositionNormal(v7, norm);
        nonIndexedCube[23] = new VertexPositionNormal(v3, norm);

        // left
        norm = new Vector3(-1f, 0f, 0f);
        nonIndexedCube[24] = new VertexPositionNormal(v0, norm);
        nonIndexedCube[25] = new VertexPositionNormal(v6, norm);
        nonIndexedCube[26] = new VertexPositionNormal(v1, norm);
        nonIndexedCube[27] = new VertexPositionNormal(v4, norm);
        nonIndexedCube[28] = new VertexPositionNormal(v6, norm);
        nonIndexedCube[29] = new VertexPositionNormal(v0, norm);

        // right
        norm = new Vector3(1f, 0f, 0f);
        nonIndexedCube[30] = new VertexPositionNormal(v2, norm);
        nonIndexedCube[31] = new VertexPositionNormal(v3, norm);
        nonIndexedCube[32] = new VertexPositionNormal(v7, norm);
        nonIndexedCube[33] = new VertexPositionNormal(v5, norm);
        nonIndexedCube[34] = new VertexPositionNormal(v2, norm);
        nonIndexedCube[35] = new VertexPositionNormal(v7, norm);
    }

    public static void CreateCubeMesh(Vortice.Direct3D11.ID3D11Device device, 
        Vector3 low, Vector3 high, out VertexBuffer<VertexPositionNormal> vbBox) {
        Span<VertexPositionNormal> nonIndexedCube = stackalloc VertexPositionNormal[CubeMeshVertexCount];
        CreateCubeMesh(low, high, nonIndexedCube);
        vbBox = VertexBuffer.New(device, nonIndexedCube);
    }

    /// <summary>
    /// Cube centred on the origin with corners at -1 and 1 on every axis, so each edge is 2 long.
    /// </summary>
    public static void CreateCubeMesh(Vortice.Direct3D11.ID3D11Device device, out VertexBuffer<VertexPositionNormal> vbBox) {
        CreateCubeMesh(device, new Vector3(-1f, -1f, -1f), new Vector3(1f, 1f, 1f), out vbBox);
    }

    #endregion


    #region LineTubes

    /// <summary>Sides of the tube drawn around a line.</summary>
    public const int LineTubeSides = 6;

    /// <summary>
    /// A tube around the polyline as one triangle strip: the positions lie on the line and the
    /// normals point radially outwards with unit length, so the tube gets its radius by moving each
    /// vertex along its normal (the PointNLines shader does so with its radius, callers with a fixed
    /// radius add it themselves). The strip runs along the line once per side of the tube,
    /// numPointsInOne vertices each, joined by two degenerate vertices.
    /// </summary>
    public static void CreateLineTubeVertices(VertexPosition[] points, out VertexPositionNormal[] tubeVertices, out int numPointsInOne)
    {
        // numPointsInOne is set before the early return, so with fewer than two points callers
        // still get 2 * n, while tubeVertices is empty and nothing is drawn.
        int n = points.Length;
        numPointsInOne = 2 * n;
        if (n < 2)
        {
            tubeVertices = [];
            return;
        }

        // A frame perpendicular to the line at each point; the direction is the mean of the
        // neighbouring segments.
        var u = new Vector3[n];
        var v = new Vector3[n];
        // For interior points the direction is next - prev, a central difference. At the ends the
        // clamped indices make it the difference to the only neighbour. If the neighbours
        // coincide, UnitX replaces the zero direction.
        for (int i = 0; i < n; i++)
        {
            var prev = points[Math.Max(i - 1, 0)].Position;
            var next = points[Math.Min(i + 1, n - 1)].Position;
            var dir = (next - prev).NormalizedSafe();
            if (dir == Vector3.Zero)
                dir = Vector3.UnitX;
            // The helper axis must not be near-parallel to dir, or the cross product would shrink
            // towards zero. For example, dir = (0, 0, 1) switches the helper from UnitZ to UnitX.
            var reference = Math.Abs(dir.Z) > 0.9f ? Vector3.UnitX : Vector3.UnitZ;
            u[i] = Vector3.Cross(dir, reference).NormalizedSafe();
            // dir and u are unit length and perpendicular, so v is too; cos·u + sin·v below
            // therefore has length 1 at every angle.
            v[i] = Vector3.Cross(dir, u[i]);
        }

        // Each side adds 2n vertices, plus two joiners between sides: 12n + 10 in all. For n = 3
        // that is 46 vertices, against a reserved capacity of 48.
        var result = new List<VertexPositionNormal>(LineTubeSides * (numPointsInOne + 2));
        for (int side = 0; side < LineTubeSides; side++)
        {
            // Side s covers the 60-degree band between a0 and a1. Each point adds one vertex on
            // each edge of the band, so consecutive pairs form the strip's quads along the line.
            float a0 = 2 * MathF.PI * side / LineTubeSides;
            float a1 = 2 * MathF.PI * (side + 1) / LineTubeSides;
            // This repeated first vertex, after the copy of the previous side's last vertex, forms
            // degenerate triangles that jump the strip back to the start of the line without
            // drawing anything visible.
            if (side > 0)
                result.Add(new VertexPositionNormal(points[0].Position, MathF.Cos(a0) * u[0] + MathF.Sin(a0) * v[0]));
            for (int i = 0; i < n; i++)
            {
                result.Add(new VertexPositionNormal(points[i].Position, MathF.Cos(a0) * u[i] + MathF.Sin(a0) * v[i]));
                result.Add(new VertexPositionNormal(points[i].Position, MathF.Cos(a1) * u[i] + MathF.Sin(a1) * v[i]));
            }
            // Duplicates this side's last vertex as the first joiner. The final side adds none, so
            // the strip ends on its own last vertex.
            if (side < LineTubeSides - 1)
                result.Add(result[^1]);
        }
        tubeVertices = result.ToArray();
    }

    #endregion


    #region PyramidMeshes

    /// <summary>
    /// Fills fixed indices 0..17. The square base lies at z = -1, spanning -1..1 in X and Y, and
    /// four side triangles meet at the apex (0, 0, 1). Each face shares one normal, so the pyramid
    /// shades flat.
    /// </summary>
    public static void CreatePyramidMesh(Span<VertexPositionNormal> nonIndexedPyramid)
    {
        var v0 = new Vector3(-1, -1, -1);
        var v1 = new Vector3(1, 1, 1);
        var v2 = new Vector3(0, 0, v1.Z); // top

        // v3..v6 are the four base corners; v5 is the same point as v0.
        var v3 = new Vector3(v0.X, v1.Y, v0.Z);
        var v4 = new Vector3(v1.X, v1.Y, v0.Z);
        var v5 = new Vector3(v0.X, v0.Y, v0.Z);
        var v6 = new Vector3(v1.X, v0.Y, v0.Z);

        Vector3 norm;
        // back
        norm = new Vector3(0f, 0f, -1f);
        nonIndexedPyramid[0] = new VertexPositionNormal(v3, norm);
        nonIndexedPyramid[1] = new VertexPositionNormal(v4, norm);
        nonIndexedPyramid[2] = new VertexPositionNormal(v5, norm);
        nonIndexedPyramid[3] = new VertexPositionNormal(v5, norm);
        nonIndexedPyramid[4] = new VertexPositionNormal(v4, norm);
        nonIndexedPyramid[5] = new VertexPositionNormal(v6, norm);

        // top
        norm = new Vector3(0f, 1f, 0.5f);
        nonIndexedPyramid[6] = new VertexPositionNormal(v2, norm);
        nonIndexedPyramid[7] = new VertexPositionNormal(v4, norm);
        nonIndexedPyramid[8] = new VertexPositionNormal(v3, norm);

        // bottom
        norm = new Vector3(0f, -1f, 0.5f);
        nonIndexedPyramid[9] = new VertexPositionNormal(v2, norm);
        nonIndexedPyramid[10] = new VertexPositionNormal(v5, norm);
        nonIndexedPyramid[11] = new VertexPositionNormal(v6, norm);

        // left
        norm = new Vector3(-1f, 0f, 0.5f);
        nonIndexedPyramid[12] = new VertexPositionNormal(v3, norm);
        nonIndexedPyramid[13] = new VertexPositionNormal(v5, norm);
        nonIndexedPyramid[14] = new VertexPositionNormal(v2, norm);

        // right
        norm = new Vector3(1f, 0f, 0.5f);
        nonIndexedPyramid[15] = new VertexPositionNormal(v4, norm);
        nonIndexedPyramid[16] = new VertexPositionNormal(v2, norm);
        nonIndexedPyramid[17] = new VertexPositionNormal(v6, norm);
    }

    /// <summary>
    /// The resulting non-indexed mesh counts 18 / 3 = 6 triangles; its GPU buffer waits for
    /// LoadBuffers.
    /// </summary>
    public static SimpleMesh<VertexPositionNormal> CreatePyramidMesh() {
        var nonIndexedPyramid = new VertexPositionNormal[PyramidMeshVertexCount];
        CreatePyramidMesh(nonIndexedPyramid);
        return new SimpleMesh<VertexPositionNormal>(nonIndexedPyramid);
    }

    #endregion


    #region Circles
    /// <summary>
    /// Uses Length - 1 segments and writes the start point at both the first and last index, so the
    /// outline closes when drawn as a strip. Points lie on the unit circle in the XY plane,
    /// starting at (0, 1, 0) and turning towards +X. A span of 5 gives (0,1), (1,0), (0,-1),
    /// (-1,0), (0,1). A one-entry span gets only the start point, and an empty span throws.
    /// </summary>
    public static void CreateCircleVertices(Span<Vector3> circleVertices) {
        int n = circleVertices.Length - 1;
        circleVertices[0] = circleVertices[n] = new Vector3(0, 1, 0);
        for(int i = 1; i < n; ++i) {
            double angle = i * 2 * Math.PI / n;
            circleVertices[i] = new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0.0f);
        }
    }
    #endregion


    #region Spheres
    /// <summary>
    /// Vertices form a (stacks + 1) by (slices + 1) grid, stored row by row. The last column
    /// repeats the first position, so the seam has its own vertices. Indices are ushort, so the
    /// vertex count must stay within 65536 or the casts wrap. For example, slices = 4 and stacks =
    /// 2 give 15 vertices and 48 indices.
    /// </summary>
    public static void CreateSphereMesh(int slices, int stacks, Vector3 center, float radius,
        out VertexPositionNormal[] vpnt,  out ushort[] indices) {
        vpnt = new VertexPositionNormal[(slices + 1) * (stacks + 1)];
        float angle, z, rho;
        float dAngle = MathF.PI / stacks,
            dTheta = 2.0f * MathF.PI / slices;
        int index = 0;
        for (int j = 0; j <= stacks; ++j) {
            // Row j's angle runs from pi/2 down to -pi/2. rho = sin becomes Z (1 to -1), while z =
            // -cos (near 0 at the poles, -1 at the equator) scales the XY circle. So row 0
            // collapses to (0, 0, 1) and the last row to (0, 0, -1).
            float angle2 = MathF.PI / 2 - j * dAngle;
            rho = (float)Math.Sin(angle2);
            z = (float)-Math.Cos(angle2);
            for (int i = 0; i <= slices; ++i) {
                angle = i * dTheta;
                // z² + rho² = 1 and sin² + cos² = 1, so ee has length 1. It serves as the normal
                // and, scaled by radius, as the offset from center.
                var ee = new Vector3(z * (float)Math.Sin(angle), z * (float)Math.Cos(angle), rho);
                vpnt[index++] = new VertexPositionNormal(center + radius * ee, ee);
            }
        }
        indices = new ushort[slices * stacks * 6]; // one spot for each triangle point
        index = 0;
        // p is the row stride. The cell between rows j, j+1 and columns i, i+1 becomes two
        // triangles sharing the diagonal from (j+1, i) to (j, i+1). In the first and last stack
        // rows, one triangle of each pair has two coincident corners.
        int p = slices + 1;
        for (int j = 0; j < stacks; ++j) {
            for (int i = 0; i < slices; ++i) {
                indices[index++] = (ushort)((j + 1) * p + i);
                indices[index++] = (ushort)((j + 0) * p + i);
                indices[index++] = (ushort)((j + 0) * p + i + 1);

                indices[index++] = (ushort)((j + 1) * p + i);
                indices[index++] = (ushort)((j + 0) * p + i + 1);
                indices[index++] = (ushort)((j + 1) * p + i + 1);
            }
        }
    }

    public static IndexededSimpleMesh<VertexPositionNormal> CreateSphereMesh(int slices, int stacks, Vector3 center, float radius) {
        CreateSphereMesh(slices, stacks, center, radius, out var vpnt, out var indices);
        return new IndexededSimpleMesh<VertexPositionNormal>(
            vpnt, new UShortIndices(indices));
    }
    #endregion


    #region Cylinders
    /// <summary>
    /// Layout: centre of the z = +height/2 cap at 0 with its rim at 1..quality, then the z =
    /// -height/2 cap's centre and rim, then quality side pairs. That is 4 * quality + 2 vertices
    /// and 12 * quality ushort indices, so the count must stay within 65536. Caps and sides keep
    /// separate vertices, so the caps shade flat with ±Z normals while the sides get radial
    /// normals.
    /// </summary>
    public static void CreateCylinderMesh(float radius, float height, int quality, out List<VertexPositionNormal> verts, out List<ushort> indices) {
        verts = [];
        indices = [];

        double angleAdjust = Math.PI * 2 / quality;

        // Bottom end cap
        Vector3 normal = new Vector3(0, 0, 1); // For end cap, normal is common
        Vector3 point = new Vector3(0, 0, height / 2); // For end cap, point has Z unchanged
        double angle = 0;
        ushort centerIndexLower = (ushort)verts.Count; // Index of the first inserted vertex
        // Starts at the last rim index, so the first fan triangle closes the ring. With quality =
        // 4 the rim is 1..4 and the first triangle is (4, 0, 1).
        ushort previousIndexLower = (ushort)(centerIndexLower + quality); // Index of "previous" vertex
        verts.Add(new VertexPositionNormal(point, normal));
        for (int v = 0; v < quality; ++v) {
            // point.Z is not scaled by radius, so the cap lies at z = height / 2 and meets the
            // side walls.
            point = new Vector3(radius * (float)Math.Sin(angle), radius * (float)Math.Cos(angle), point.Z);
            ushort currentIndexLower = (ushort)verts.Count; // Index of the vertex to be created
            indices.Add(previousIndexLower); // Index of "previous" vertex
            indices.Add(centerIndexLower); // Index of the center vertex
            indices.Add(currentIndexLower);// Index of the vertex to be created

            verts.Add(new VertexPositionNormal(point, normal));

            previousIndexLower = currentIndexLower; // Update the lower "previous" vertex
            angle += angleAdjust;
        }


        // Top end cap
        normal = new Vector3(0, 0, -1); // For end cap, normal is common
        point = new Vector3(0, 0, -height / 2); // For end cap, point has Z unchanged
        angle = 0;
        ushort centerIndexUpper = (ushort)verts.Count; // Index of the first inserted vertex
        ushort previousIndexUpper = (ushort)(centerIndexUpper + quality); // Index of "previous" vertex
        verts.Add(new VertexPositionNormal(point, normal));
        for (int v = 0; v < quality; ++v) {
            point = new Vector3(radius * (float)Math.Sin(angle), radius * (float)Math.Cos(angle), point.Z);
            ushort currentIndexUpper = (ushort)verts.Count; // Index of the vertex to be created

            // Centre comes before previous here, the reverse of the first cap's order, so this fan
            // winds the other way to face the opposite direction.
            indices.Add(centerIndexUpper);
            indices.Add(previousIndexUpper);
            indices.Add(currentIndexUpper);

            verts.Add(new VertexPositionNormal(point, normal));

            previousIndexUpper = currentIndexUpper; // Update the upper "previous" vertex
            angle += angleAdjust;
        }

        // Now the sides
        Vector3 pointUp = new Vector3(0, 0, (float)(height / 2));

        angle = 0.0;
        // Each side step appends a pair: top at +height/2, then bottom at -height/2. offset starts
        // at the index the last pair will get, so the first quad wraps round to it; afterwards it
        // trails one pair behind. With quality = 4 the pairs land at 10, 12, 14 and 16, and offset
        // starts at 16.
        ushort offset = (ushort)(verts.Count + 2 * (quality - 1));

        for (int v = 0; v < quality; ++v) {
            ushort currentIndex = (ushort)verts.Count;
            normal = new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0);

            // Two triangles cover the quad between the previous pair (offset, offset + 1) and the
            // current pair, sharing the diagonal from offset + 1 to currentIndex.
            indices.Add((ushort)(offset + 1));
            indices.Add((ushort)(offset + 0));
            indices.Add((ushort)(currentIndex + 0));

            indices.Add((ushort)(currentIndex + 0));
            indices.Add((ushort)(currentIndex + 1));
            indices.Add((ushort)(offset + 1));

            verts.Add(new VertexPositionNormal(radius * normal + pointUp, normal));
            verts.Add(new VertexPositionNormal(radius * normal - pointUp, normal));


            offset = currentIndex;

            angle += angleAdjust;
        }
    }

    /// <summary>
    /// Layout: one cap at z = -height/2 (centre 0, rim 1..quality), then quality pairs of apex
    /// vertex and rim vertex. That is 3 * quality + 1 vertices and 6 * quality indices. The apex is
    /// stored once per side triangle, so each copy carries its own normal.
    /// </summary>
    public static void CreateConeMesh(float radius, float height, int quality, out List<VertexPositionNormal> verts, out List<ushort> indices) {
        verts = [];
        indices = [];

        double angleAdjust = Math.PI * 2 / quality;

        // Bottom end cap
        Vector3 normal = new Vector3(0, 0, -1); // For end cap, normal is common
        Vector3 point = new Vector3(0, 0, -height / 2); // For end cap, point has Z unchanged
        double angle = 0;
        ushort centerIndexLower = (ushort)verts.Count; // Index of the first inserted vertex
        ushort previousIndexLower = (ushort)(centerIndexLower + quality); // Index of "previous" vertex
        verts.Add(new VertexPositionNormal(point, normal));
        for (int v = 0; v < quality; ++v) {
            point = new Vector3(radius * (float)Math.Sin(angle), radius * (float)Math.Cos(angle), point.Z);
            ushort currentIndexLower = (ushort)verts.Count; // Index of the vertex to be created
            indices.Add(centerIndexLower); // Index of the center vertex
            indices.Add(previousIndexLower); // Index of "previous" vertex
            indices.Add(currentIndexLower);// Index of the vertex to be created

            verts.Add(new VertexPositionNormal(point, normal));

            previousIndexLower = currentIndexLower; // Update the lower "previous" vertex
            angle += angleAdjust;
        }


        // Now the sides
        var adjust = radius / height;
        // adjust = radius / height is the Z part of a side normal before normalising. The slant
        // from rim to apex runs -radius outwards and +height upwards, and (1, radius / height) ·
        // (-radius, height) = 0.
        var pointUp = new Vector3(0, 0, (float)(height / 2));

        angle = 0.0;
        // As for the cylinder, offset starts at the last pair's index, so the first side triangle
        // wraps round to the final rim vertex.
        ushort offset = (ushort)(verts.Count + 2 * (quality - 1));

        for (int v = 0; v < quality; ++v) {
            ushort currentIndex = (ushort)verts.Count;
            // The apex normal uses the angle half a step back, midway between this triangle's two
            // rim vertices at angle - angleAdjust and angle. The rim vertex keeps the normal at
            // its own angle.
            normal = new Vector3((float)Math.Sin(angle - angleAdjust * 0.5), (float)Math.Cos(angle - angleAdjust * 0.5), adjust).NormalizedSafe();
            point = radius * new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), 0);

            indices.Add((ushort)(currentIndex + 0));
            indices.Add((ushort)(currentIndex + 1));
            indices.Add((ushort)(offset + 1));

            verts.Add(new VertexPositionNormal(pointUp, normal));
            verts.Add(new VertexPositionNormal(point - pointUp, new Vector3((float)Math.Sin(angle), (float)Math.Cos(angle), adjust).NormalizedSafe()));


            offset = currentIndex;

            angle += angleAdjust;
        }
    }

    /// <summary>
    /// Converts the lists to arrays and wraps them, with the indices as UShortIndices, in an
    /// indexed mesh.
    /// </summary>
    public static IndexededSimpleMesh<VertexPositionNormal> CreateCylinderMesh(float radius, float height, int q) {
        CreateCylinderMesh(radius, height, q, out var vpnt, out var indices);
        var vpntArray = vpnt.ToArray();
        var indicesArray = new UShortIndices(indices.ToArray());
        return new IndexededSimpleMesh<VertexPositionNormal>(vpntArray, indicesArray);
    }

    public static IndexededSimpleMesh<VertexPositionNormal> CreateConeMesh(float radius, float height, int q) {
        CreateConeMesh(radius, height, q, out var vpnt, out var indices);
        var vpntArray = vpnt.ToArray();
        var indicesArray = new UShortIndices(indices.ToArray());
        return new IndexededSimpleMesh<VertexPositionNormal>(vpntArray, indicesArray);
    }
    #endregion


    #region Normal computations
    /// <summary>
    /// Computes the surface normal of a non-indexed triangle mesh in a left-handed coordinate system.
    /// </summary>
    /// <param name="vertices">An array containing nonindexed triangle data.</param>
    public static void ComputeNormals(VertexPositionNormal[] vertices) {
        // Every three consecutive vertices form one triangle, and all three get the same unit
        // normal (p3 - p1) × (p3 - p2), so shading is flat. Reversing a triangle's vertex order
        // flips its normal. The length must be a multiple of 3, or the reads run past the end.
        for(int i = 0, n = vertices.Length; i < n; i += 3) {
            Vector3 p1 = vertices[i].Position, p2 = vertices[i + 1].Position, p3 = vertices[i + 2].Position;
            Vector3 normal = Vector3.Cross(p3 - p1, p3 - p2).NormalizedSafe();
            vertices[i].Normal = vertices[i + 1].Normal = vertices[i + 2].Normal = normal;
        }
    }

    /// <summary>
    /// Computes the surface normal of a non-indexed triangle mesh in a left-handed coordinate system.
    /// </summary>
    public static void ComputeNormals(Vector3[] positions, Vector3[] normals) {
        for(int i = 0, n = positions.Length; i < n; i += 3) {
            Vector3 p1 = positions[i], p2 = positions[i + 1], p3 = positions[i + 2];
            Vector3 normal = Vector3.Cross(p3 - p1, p3 - p2).NormalizedSafe();
            normals[i] = normals[i + 1] = normals[i + 2] = normal;
        }
    }

    /// <summary>
    /// Computes the vertex normal for an indexed mesh.
    /// </summary>
    /// <param name="vertices">An array of vertex position and normal structures.</param>
    /// <param name="indices">An array of vertex indices.</param>
    public static void ComputeNormals(VertexPositionNormal[] vertices, Indices indices) {
        // Normals are accumulated with += below, so old values must be cleared first.
        for(int i = 0; i < vertices.Length; i++)
            vertices[i].Normal = Vector3.Zero;

        // Each face normal is scaled to unit length before being added, so every adjacent face
        // counts equally whatever its area; degenerate triangles add nothing. A vertex shared by
        // faces with normals (0,0,1) and (1,0,0) ends with (1,0,1), normalised to about (0.707, 0,
        // 0.707).
        for(int j = 0, n = indices.Length; j < n; j += 3) {
            Vector3 p1 = vertices[indices[j]].Position,
                p2 = vertices[indices[j + 1]].Position,
                p3 = vertices[indices[j + 2]].Position,
                normal = Vector3.Cross(p3 - p1, p3 - p2);
            var f = normal.Length();
            if(f > float.Epsilon) {
                normal *= 1 / f;
                vertices[indices[j]].Normal += normal;
                vertices[indices[j + 1]].Normal += normal;
                vertices[indices[j + 2]].Normal += normal;
            }
        }

        for(int i = 0; i < vertices.Length; i++) {
            vertices[i].Normal = vertices[i].Normal.NormalizedSafe();
        }
    }

    /// <summary>
    /// Computes the vertex normal for an indexed mesh.
    /// </summary>
    /// <param name="positions">An array of vertex positions.</param>
    /// <param name="normals">An array of vertex normals.</param>
    /// <param name="indices">An array of vertex indices.</param>
    public static void ComputeNormals(Vector3[] positions, Vector3[] normals, List<int> indices) {
        // Same scheme on separate arrays. Only the first positions.Length normals are cleared,
        // while the final pass normalises all of normals.
        for(int i = 0; i < positions.Length; i++)
            normals[i] = Vector3.Zero;

        for(int j = 0, n = indices.Count; j < n; j += 3) {
            Vector3 p1 = positions[indices[j]],
                p2 = positions[indices[j + 1]],
                p3 = positions[indices[j + 2]],
                normal = Vector3.Cross(p3 - p1, p3 - p2);
            var f = normal.Length();
            if(f > float.Epsilon) {
                normal *= 1 / f;
                normals[indices[j]] += normal;
                normals[indices[j + 1]] += normal;
                normals[indices[j + 2]] += normal;
            }
        }

        for(int i = 0; i < normals.Length; i++) {
            normals[i] = normals[i].NormalizedSafe();
        }
    }
    #endregion
}

/// <summary>
/// Represents a single mesh include all related information (meshes, vertex buffers, index buffers...).
/// </summary>
/// <typeparam name="TV">Type of the vertex (VertexPositionNormal, etc... ).</typeparam>
public abstract class BaseSimpleMesh<TV> : BaseSimpleMesh where TV : unmanaged, IVertexPosition
{
    /// <summary>
    /// Stored as given, without copying; VertexCount and LoadBuffers read it.
    /// </summary>
    protected readonly TV[] vertices;
    protected VertexBuffer<TV> vertexBuffer;

    public abstract void DrawMesh(Vortice.Direct3D11.ID3D11DeviceContext context, EffectBase<TV> effect);
    public int VertexCount => vertices.Length;
    /// <summary>
    /// Null until LoadBuffers has created it.
    /// </summary>
    public VertexBuffer<TV> VertexBuffer => vertexBuffer;

    /// <summary>
    /// Subclasses derive triangleCount from their own layout, as SimpleMesh does with
    /// vertices.Length / 3.
    /// </summary>
    protected BaseSimpleMesh(TV[] vertices, int triangleCount) : base(triangleCount) {
        this.vertices = vertices;
    }

    public override void LoadBuffers(Vortice.Direct3D11.ID3D11Device device) {
        // Creates the buffer only while the field is null, so repeated calls keep the existing
        // one.
        if(vertexBuffer == null)
            vertexBuffer = global::QUARONEX.LibViewer.View3D.Helpers.VertexBuffer.New(device, vertices);
    }
    public override void UnloadBuffers() {
        MiscHelpers.Dispose(ref vertexBuffer);
    }
}

/// <summary>
/// Represents a mesh composed of a single texture with no index and no transformation.
/// </summary>
/// <typeparam name="TV">Type of the vertex.</typeparam>
public sealed class SimpleMesh<TV> : BaseSimpleMesh<TV> where TV : unmanaged, IVertexPosition
{
    /// <summary>
    /// Integer division drops one or two trailing vertices from the count; the 18 pyramid vertices
    /// give 6 triangles.
    /// </summary>
    public SimpleMesh(TV[] vertices) : base(vertices, vertices.Length / 3) { }

    public override void GetTriangle(int i, out Vector3 a, out Vector3 b, out Vector3 c) {
        // Triangle i occupies vertices 3i to 3i + 2; i = 2 reads 6, 7 and 8.
        i *= 3;
        a = vertices[i].Position;
        b = vertices[i + 1].Position;
        c = vertices[i + 2].Position;
    }

    public override void DrawMesh(Vortice.Direct3D11.ID3D11DeviceContext context, EffectBase<TV> effect)
    {
        effect.Draw(context, vertexBuffer);
    }

    public void DrawMeshInstanced<TI>(Vortice.Direct3D11.ID3D11DeviceContext context, 
        InstancedEffectBase<TV, TI> effect, VertexBuffer<TI> vib) where TI : unmanaged, IInstance
    {
        // The caller owns the per-instance buffer vib; the mesh supplies only its shared vertex
        // buffer, which LoadBuffers must have created.
        effect.DrawInstanced(context, vib, vertexBuffer);
    }

}
