using System;
using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Mathematics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public abstract partial class SeismicTile
    {
        /// <summary>
        /// The tile spans the column's extent in X and Y; its heights are set by computeBBox.
        /// </summary>
        protected SeismicTile(View3DSession session, SeismicColumn column, int posX, int posY, int sizeX, int sizeY)
            : base(session, posX, posY, sizeX, sizeY, new DBoundingBox(column.Extent, 0.0, 0.0))
        {
            this.column = column;
        }

        /// <summary>
        /// Lower is more urgent: the metric distance from the eye to the tile in multiples of the
        /// tile's own size, times PriorityFactor; a loaded tile gets a bonus so that it is kept.
        /// Only a tile in the frustum is drawn.
        /// </summary>
        public DXResourcePriority ComputePriority(in DVector3 origin, in BoundingFrustumEx viewFrustum, bool isDrawn, bool addAlreadyLoadedBonus)
        {
            BoundingBox local = session.Transform.getLocalFromWorld(in origin, in wbbox);
            Vector3 closest = Vector3.Clamp(Vector3.Zero, local.Min, local.Max);
            float distance = session.Transform.getMetricFromLocalVector(closest).Length();
            float tileSize = Math.Max(session.Transform.getMetricFromLocalVector(local.Max - local.Min).Length(), 1e-6f);
            float priority = PriorityFactor * distance / tileSize;
            if (addAlreadyLoadedBonus && bytesLoaded > 0)
                priority *= 0.5f;
            bool visible = Collision.FrustumContainsBox(in viewFrustum, in local) != ContainmentType.Disjoint;
            return new DXResourcePriority(this, isDrawn && visible, false, priority);
        }
    }
}
