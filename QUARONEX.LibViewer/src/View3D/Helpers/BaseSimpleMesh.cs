/*
 * Gives meshes a shared base: subclasses own the GPU buffers and supply triangles by index, and
 * the base runs CPU-side hit tests over them. Each test loops over TriangleCount triangles,
 * fetches each through GetTriangle and passes it to Collision. Dispose(true) unloads the buffers;
 * a call with false does nothing here.
 */
using System;
using System.Numerics;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers {

    public abstract class BaseSimpleMesh : IDisposable {

        /// <summary>
        /// Fixed at construction; every intersection loop asks GetTriangle for indices 0 through
        /// TriangleCount - 1.
        /// </summary>
        public readonly int TriangleCount;


        public abstract void LoadBuffers(ID3D11Device device);
        public abstract void UnloadBuffers();

        /// <summary>
        /// Implementations must answer for every index below TriangleCount.
        /// </summary>
        public abstract void GetTriangle(int i, out Vector3 a, out Vector3 b, out Vector3 c);


        protected BaseSimpleMesh(int triangleCount)
        {
            TriangleCount = triangleCount;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadBuffers();
            }
        }



        /// <summary>
        /// Keeps the nearest hit: with hits at 5 and 3, dist ends as 3. With no hit it returns
        /// false and dist stays float.MaxValue.
        /// </summary>
        public bool IntersectsRay(
            in Ray ray,
            out float dist)
        {
            bool intersects = false;
            dist = float.MaxValue;

            for (int i = 0; i < TriangleCount; ++i)
            {
                GetTriangle(i, out Vector3 a, out Vector3 b, out Vector3 c);
                if (Collision.RayIntersectsTriangle(in ray, in a, in b, in c
                    , out float hitDist) && hitDist < dist)
                {
                    intersects = true;
                    dist = hitDist;
                }
            }

            return intersects;
        }


        /// <summary>
        /// Stops at the first hit and reports no distance, so it can return before scanning every
        /// triangle.
        /// </summary>
        public bool IntersectsRay(in Ray ray)
        {
            for (int i = 0; i < TriangleCount; ++i)
            {
                GetTriangle(i, out Vector3 a, out Vector3 b, out Vector3 c);
                if (Collision.RayIntersectsTriangle(in ray,
                    in a, in b, in c, out _)) {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Each vertex is transformed by matrix before the test, so triangles stored in local space
        /// are tested in the frustum's space.
        /// </summary>
        public bool IntersectsFrustum(in BoundingFrustumEx frustum,
            in Ray centerRay, in Matrix4x4 matrix)
        {
            for (int i = 0; i < TriangleCount; ++i)
            {
                GetTriangle(i, out Vector3 a, out Vector3 b, out Vector3 c);
                 a = Vector3.Transform(a, matrix);
                 b = Vector3.Transform(b, matrix);
                 c = Vector3.Transform(c, matrix);

                if (Collision.FrustumIntersectsTriangle(
                    in frustum, in centerRay, in a, in b, in c))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests vertices as GetTriangle returns them, so they must already share the frustum's
        /// space.
        /// </summary>
        public bool IntersectsFrustum(in BoundingFrustumEx frustum,
            in Ray centerRay )
        {
            for (int i = 0; i < TriangleCount; ++i)
            {
                GetTriangle(i, out Vector3 a, out Vector3 b, out Vector3 c);

                if (Collision.FrustumIntersectsTriangle(
                    in frustum, in centerRay, in a, in b, in c))
                {
                    return true;
                }
            }
            return false;
        }

    }

}
