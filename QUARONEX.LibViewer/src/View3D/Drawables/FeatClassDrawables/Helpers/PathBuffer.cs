/*
 * Turns one path into a line mesh in single-precision local coordinates relative to the path's
 * start point, and keeps the path's world bounding box. The instance owns the mesh and releases it
 * on Dispose.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public class PathBuffer : IDisposable
    {
        public readonly DBoundingBox WBBox;
        public readonly DVector3 Origin;
        public readonly IDrawableMesh LineVertices;

        public PathBuffer(View3DSession session, DPath path, bool useSimpleLine, bool useBaseHeight, double baseHeight)
        {
            int cnt = path.Points.Length;
            VertexPosition[] vertices = new VertexPosition[cnt];
            // Each vertex is stored relative to this origin, keeping the float coordinates small.
            Origin = path.StartPoint3D;

            // With a base height, the origin's Z becomes that height and points are converted in
            // 2D with local Z 0. Every vertex then lies in the plane at the base height.
            if (useBaseHeight)
            {
                Origin.Z = baseHeight;
                WBBox = new DBoundingBox(path.Extent, baseHeight, baseHeight);
                DVector2 origin2D = Origin.getVec2();
                for (int j = 0; j < cnt; j++)
                {
                    vertices[j].Position = new Vector3(session.Transform.getLocalFromWorld(origin2D, path.Points[j]), 0f);
                }
            }
            else
            {
                // Otherwise each point keeps its own Z and is converted in 3D relative to the
                // start point.
                WBBox = path.GetBoundingBox();
                for (int j = 0; j < cnt; j++)
                {
                    vertices[j].Position = session.Transform.getLocalFromWorld(Origin, path.getV3(j));
                }
            }
            LineVertices = session.Content.CreateLineDrawableMesh(vertices, useSimpleLine);
        }




        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the mesh; a call with disposing false does
            // nothing.
            if (disposing)
            {
                LineVertices.Dispose();
            }
        }

    }
}
