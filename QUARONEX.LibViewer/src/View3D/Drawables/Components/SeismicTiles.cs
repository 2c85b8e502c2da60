/*
 * Represents a seismic tile as a streamable display resource. It reports loading and size state
 * and registers itself as a lone leaf with no parent or sub-tiles. It refines ray picking by
 * re-testing a coarse hit against its column in texture space. Streamed-resource creation,
 * disposal and the dispose pattern are empty hooks for subclasses, and the interface's visibility
 * and priority queries forward to the tile's own methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public abstract partial class SeismicTile : SeismicTileBase, IDXResource, IDisposable
    {
        #region constants
        public const float PriorityFactor = 8.0f;
        #endregion

        #region variables
        protected int sizeTexture;
        protected int bytesLoaded;
        protected readonly SeismicColumn column;
        #endregion

        #region properties

        public bool IsScheduled { get; set; }

        public bool IsLoaded { get; set; }

        public bool WasRefined { get { return false; } }

        public bool IsReady { get; set; }

        public int TotalBytesRequired { get { return sizeTexture; } }

        public int CurrentBytesLoaded { get { return bytesLoaded; } }

        public int PrimitiveCount { get { return 0; } }

        /// <summary>
        /// Drawing needs both flags; IsLoaded plays no part here.
        /// </summary>
        public bool CanBeDrawn { get { return IsScheduled && IsReady; } }

        public ResourceState State { get; set; }

        public IDXResource Parent
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region methods

        public override float? Intersect(ViewSettings view, in Ray ray, bool topsOnly, out SeismicTileBase iSecTile)
        {
            float? t = base.Intersect(view, ray, topsOnly, out iSecTile);
            // The base result is only the coarse hit; a non-null value leads to the finer column
            // test below.
            if (t != null)
            {
                // The start point and the point one direction-length further are each mapped from
                // local to world to texture coordinates. The texture ray therefore spans the
                // original ray from parameter 0 to 1, and its direction is not normalized.
                var texTransform = new TexCoordTransform(wbbox);
                Vector3 texPosStart = texTransform.getTexFromWorld(session.Transform.getWorldFromLocal(view.vOrigin, ray.Position));
                Vector3 texPosEnd = texTransform.getTexFromWorld(session.Transform.getWorldFromLocal(view.vOrigin, ray.Position + ray.Direction));
                Ray texRay = new Ray(texPosStart, texPosEnd - texPosStart);
                t = column.Intersect(this, texRay, out Vector2 iSecTex);
                if (t != null)
                    return t;
            }
            // Clearing the out tile on a column miss drops whatever tile the base test reported,
            // so callers see a null tile whenever null is returned.
            iSecTile = null;
            return null;
        }

        public bool AllowParallelStreaming { get { return true; } }

        public virtual void CreateStreamedResources()
        {
        }

        public virtual void DisposeStreamedResources()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Only this tile is added, since it has no sub-resources to contribute.
        /// </summary>
        public bool AddRequiredResources(UniqueResourceList list)
        {
            return list.Add(this);
        }

        public virtual bool IsValueSet(Vector2 texCoord)
        {
            return true;
        }

        public void ResetCanBeDrawn()
        {
        }

        public IEnumerable<IDXResource> EnumerateSubTiles()
        {
            return Enumerable.Empty<IDXResource>();
        }

        #endregion

        #region interface IDXResource
        /// <summary>
        /// Forwards the interface's visibility query to the tile's own IsVisible.
        /// </summary>
        bool IDXResource.IsVisible(in DVector3 origin, in BoundingFrustumEx frustum)
        {
            return IsVisible(origin, frustum);
        }

        DXResourcePriority IDXResource.ComputePriority(in DVector3 origin, in BoundingFrustumEx viewFrustum, bool isDrawn, bool addAlreadyLoadedBonus)
        {
            return ComputePriority(origin, viewFrustum, isDrawn, addAlreadyLoadedBonus);
        }
        #endregion
    }
}
