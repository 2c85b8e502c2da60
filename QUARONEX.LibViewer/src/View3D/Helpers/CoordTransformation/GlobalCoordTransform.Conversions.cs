/*
 * Turns world positions, boxes and rays into float or double local ones using the ScaleToLocal and
 * loaded-extent values that SetSceneBBox sets, so results shift after each scene box update. Ray
 * directions go through the vector helpers, and the world-from-local methods divide by the same
 * scale.
 */
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.CoordTransformation
{
    /// <summary>
    /// Conversions between world coordinates and the single-precision local coordinates of a view:
    /// local = (world - origin) · ScaleToLocal, so points near the view's origin keep full float
    /// precision. Vectors and ray directions only scale.
    /// </summary>
    public partial class GlobalCoordTransform
    {
        public Vector3 getLocalFromWorld(in DVector3 origin, in DVector3 world)
        {
            // Subtracting in double before narrowing keeps precision: origin (1000000, 2000000,
            // 0), world (1000000.5, 2000000.25, 3) and scale (1, 1, 2) give (0.5, 0.25, 6).
            return ((world - origin) * ScaleToLocal).ToVector();
        }

        public Vector2 getLocalFromWorld(in DVector2 origin, in DVector2 world)
        {
            // Z is dropped, so only the X and Y scales apply.
            return new Vector2((float)((world.X - origin.X) * ScaleToLocal.X), (float)((world.Y - origin.Y) * ScaleToLocal.Y));
        }

        /// <summary>ScaleToLocal is positive on every axis, so Min stays Min.</summary>
        public BoundingBox getLocalFromWorld(in DVector3 origin, in DBoundingBox world)
        {
            return new BoundingBox(getLocalFromWorld(in origin, in world.Min), getLocalFromWorld(in origin, in world.Max));
        }

        public Ray getLocalFromWorld(in DVector3 origin, in DRay world)
        {
            return new Ray(getLocalFromWorld(in origin, in world.Position), getLocalFromWorldVector(in world.Direction));
        }

        public DBoundingBox getLocalFromWorldD(in DVector3 origin, in DBoundingBox world)
        {
            return new DBoundingBox((world.Min - origin) * ScaleToLocal, (world.Max - origin) * ScaleToLocal);
        }

        public DRay getLocalFromWorldD(in DVector3 origin, in DRay world)
        {
            return new DRay((world.Position - origin) * ScaleToLocal, getLocalFromWorldVectorD(in world.Direction));
        }

        public DVector3 getWorldFromLocal(in DVector3 origin, in Vector3 local)
        {
            // A zero scale component, such as from an exaggeration of 0, makes this division
            // infinite or NaN.
            return origin + local.ToDVector() / ScaleToLocal;
        }

        public DRay getWorldFromLocal(in DVector3 origin, in Ray local)
        {
            return new DRay(getWorldFromLocal(in origin, in local.Position), getWorldFromLocalVector(in local.Direction));
        }

        /// <summary>Inverse of getLoadedExtentFromWorld.</summary>
        public DVector2 getWorldFromLoadedExtent(in Vector2 loadedExtentPos)
        {
            // Both axes use the longer side, so Min (100, 200), width 400, height 200 and position
            // (0.5, 0.5) give (300, 400).
            return new DVector2(LoadedWorldExtent.Min.X + loadedExtentPos.X * LoadedWorldExtentMaxLen, LoadedWorldExtent.Min.Y + loadedExtentPos.Y * LoadedWorldExtentMaxLen);
        }
    }
}
