/*
 * Turns a path or multipolygon and a 3D line symbol into a GPU line buffer for drawing.
 * CreateLineVertices flattens path points into position-only vertices. It either applies the given
 * transforms or takes points as they are, and uses either each point's own Z or zero.
 * CreateLineBuffer chooses by symbol style. Simple style yields a line-strip buffer from
 * per-vertex transformed points. Any other style transforms and generalizes the geometry first,
 * builds tube vertices from it and pushes them out by the line radius. The multipolygon overload
 * treats every ring of every polygon this way and hands a lone polygon without holes to the path
 * overload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public static class LineBuffer
{
    /// <summary>
    /// Fraction of the tube radius used as the Douglas-Peucker generalization tolerance; for
    /// example a line radius of 2 gives a tolerance of 0.2.
    /// </summary>
    private const float TubeGeneralizeFactor = 0.1f;

    /// <summary>
    /// Builds one vertex per path point, in point order, so the result always has
    /// path.Points.Length entries. With useVertexZ each point's 3D coordinate goes through
    /// transform3D; otherwise only the 2D point goes through transform2D and Z is set to 0.
    /// </summary>
    public static VertexPosition[] CreateLineVertices(bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, DPath path)
    {
        var numPoints = path.Points.Length;
        var vertices = new VertexPosition[numPoints];
        if (useVertexZ)
        {
            for (var j = 0; j < numPoints; j++) vertices[j].Position = transform3D.Transform3D(path.getV3(j)).ToVector();
        }
        else for (var j = 0; j < numPoints; ++j)
        {
            var pos = transform2D.Transform(path.Points[j]).ToVector();
            vertices[j].Position = new Vector3(pos, 0);
        }

        return vertices;
    }

    /// <summary>
    /// Same layout as the overload above but takes coordinates unchanged; the tube branches of
    /// CreateLineBuffer use it on paths they have already transformed.
    /// </summary>
    public static VertexPosition[] CreateLineVertices(bool useVertexZ, DPath path)
    {
        var numPoints = path.Points.Length;
        var vertices = new VertexPosition[numPoints];
        if (useVertexZ)
        {
            for (var j = 0; j < numPoints; j++) vertices[j].Position = path.getV3(j).ToVector();
        }
        else for (var j = 0; j < numPoints; ++j)
        {
            var pos = path.Points[j].ToVector();
            vertices[j].Position = new Vector3(pos, 0);
        }

        return vertices;
    }

    [SuppressMessage("ReSharper", "OutParameterValueIsAlwaysDiscarded.Local")]
    public static ILineBuffer? CreateLineBuffer(DXContent content, DVector3 origin, bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, DrawSymbolMode drawSymbolMode, float extrusionHeight, DPath path, LineSymbol3D lineSymbol, float lineRadius)
    {
        if (lineSymbol.Style == LineSymbol3DStyle.Simple)
        {
            // Simple lines keep every original point: the transform is applied per vertex and no
            // generalization happens.
            var vertices = CreateLineVertices(useVertexZ, transform2D, transform3D, path);
            var color = lineSymbol.Color.ToColor4();
            return new SimpleLineBuffer(content, origin, vertices, drawSymbolMode, extrusionHeight, color);
        }

        path = new DLine(path);
        // The geometry is transformed before generalization, so the tolerance below is measured in
        // transformed units, and the later CreateLineVertices call must not transform a second
        // time.
        path = (DPath)(useVertexZ ? path.CreateTransformed3D(transform3D) : path.CreateTransformed(transform2D));
        path = path.CreateGeneralized(lineRadius * TubeGeneralizeFactor, new DouglasPeuckerLineSimplifier(useVertexZ)) as DPath;
        // The cast gives null when generalization yields nothing or something other than a DPath;
        // no buffer is built then and the caller receives null.
        if (path == null) return null;
        var vertices2 = CreateLineVertices(useVertexZ, path);
        // The loop after this call moves each tube vertex by lineRadius along its normal, in place
        // through a ref over the array's span, so the array handed to TubeLineBuffer already
        // carries that offset.
        MeshCreation.CreateLineTubeVertices(vertices2, out var verticesTube, out var numPointsInOne);
        //adapt the vertices to the line radius
        foreach (ref var v in verticesTube.AsSpan()) v.Position += lineRadius * v.Normal;
        return new TubeLineBuffer(content, origin, verticesTube, drawSymbolMode, extrusionHeight, lineSymbol);
    }

    public static ILineBuffer? CreateLineBuffer(DXContent content, DVector3 origin, bool useVertexZ, OffsetScaleTransform transform2D, OffsetScaleTransform3D transform3D, DrawSymbolMode drawSymbolMode, float extrusionHeight, DMultiPolygon polygon, LineSymbol3D lineSymbol, float lineRadius)
    {
        // A single polygon without holes is just its exterior ring, so the path overload handles
        // it and a single-mesh buffer comes back instead of a multi buffer.
        if (polygon.Polygons.Length == 1 && polygon.Polygons[0].InRings.Length == 0)
            return CreateLineBuffer(content, origin, useVertexZ, transform2D, transform3D, drawSymbolMode, extrusionHeight, polygon.Polygons[0].ExRing, lineSymbol, lineRadius);
        if (lineSymbol.Style == LineSymbol3DStyle.Simple)
        {
            var vertices2 = new List<VertexPosition[]>();
            foreach (var p in polygon.Polygons)
            {
                // Vertex arrays are appended per polygon as the exterior ring followed by its
                // inner rings, keeping polygon order.
                vertices2.Add(CreateLineVertices(useVertexZ, transform2D, transform3D, p.ExRing));
                for (var i = 0; i < p.InRings.Length; i++) vertices2.Add(CreateLineVertices(useVertexZ, transform2D, transform3D, p.InRings[i]));
            }

            var vertices = vertices2.ToArray();
            var color = lineSymbol.Color.ToColor4();
            return new MultiSimpleLineBuffer(content, origin, vertices, drawSymbolMode, extrusionHeight, color);
        }
        var verticesTube2 = new List<VertexPosition[]>();
        foreach (var p in polygon.Polygons)
        {
            DPath? l = new DLine(p.ExRing);
            l = (DPath)(useVertexZ ? l.CreateTransformed3D(transform3D) : l.CreateTransformed(transform2D));
            // If the exterior ring generalizes to null, the whole polygon, its inner rings
            // included, is left out.
            l = l.CreateGeneralized(lineRadius * TubeGeneralizeFactor, new DouglasPeuckerLineSimplifier(useVertexZ)) as DPath;
            if (l != null)
            {
                verticesTube2.Add(CreateLineVertices(useVertexZ, l));
                for (var i = 0; i < p.InRings.Length; i++)
                {
                    l = new DLine(p.InRings[i]);
                    l = (DPath)(useVertexZ ? l.CreateTransformed3D(transform3D) : l.CreateTransformed(transform2D));
                    l = l.CreateGeneralized(lineRadius * TubeGeneralizeFactor, new DouglasPeuckerLineSimplifier(useVertexZ)) as DPath;
                    // A null inner ring is skipped on its own; the polygon's other rings stay.
                    if (l != null) verticesTube2.Add(CreateLineVertices(useVertexZ, l));
                }
            }
        }

        // Nothing survived generalization, so there is nothing to build.
        if (verticesTube2.Count == 0) return null;
        var verticesTube = verticesTube2.ToArray();

        var verticesOut = new VertexPositionNormal[verticesTube.Length][];
        for (var j = 0; j < verticesTube.Length; j++)
        {
            // Each ring gets its own tube vertex array, offset by lineRadius along its normals,
            // and later becomes a separate mesh.
            MeshCreation.CreateLineTubeVertices(verticesTube[j], out verticesOut[j], out var numPointsInOne);
            //adapt the vertices to the line radius
            var verts = verticesOut[j].AsSpan();
            foreach (ref var v in verts) v.Position += lineRadius * v.Normal;
        }

        return new MultiTubeLineBuffer(content, origin, verticesOut, drawSymbolMode, extrusionHeight, lineSymbol);
    }
}
