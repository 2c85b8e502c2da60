using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers.CoordTransformation
{
    using VectorConversion = QUARONEX.LibGo.Helpers.VectorConversion;

    public partial class GlobalCoordTransform
    {
        /// <summary>
        /// Set by any InvalidateWorldBBox call and cleared only at the start of CheckWorldBBox, so
        /// repeated invalidations between two checks cause a single recalculation.
        /// </summary>
        bool worldBBoxNeedsToBeChecked;
        readonly List <IAdditionalWorldObject> additionalWorldObjects;

        /// <summary>
        /// Starts with a placeholder world box of 1000 units per axis and unit scales, so the
        /// derived values are defined before any layer is loaded.
        /// </summary>
        public GlobalCoordTransform()
        {
            additionalWorldObjects = new List <IAdditionalWorldObject>();

            SpatialReference = null;
            GeographicCenter = DVector2.Zero;

            var min = new DVector3(0, 0, 0);
            var max = new DVector3(1000, 1000, 1000);
            FullWorldBBox = new DBoundingBox(ref min, ref max);
            LoadedWorldBBox = FullWorldBBox;

            Exaggeration = 1;
            ScaleToMeter = new DVector3(1);
            ScaleToLocal = new DVector3(1);
            updateDerivedInfo();
        }

        /// <summary>
        /// Check if given height is outside of current bbox.
        /// If yes, invalidate this so that rootGlobalTransform's Update() has to recalculate the bounds.
        /// </summary>
        /// <returns>True, if the requested height is outside the world bbox. </returns>
        public bool InvalidateWorldBBoxIfNeeded(double height)
        {
            // Compares against the cached origin and diagonal of FullWorldBBox, so it only sees
            // the Z range; a height exactly on the top or bottom face does not invalidate.
            if (height < WorldOrigin.Z || 
                height > WorldOrigin.Z + WorldDiagonal.Z)
            {
                InvalidateWorldBBox();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if given position is outside of current bbox. If yes invalidate this so that
        /// rootGlobalTransform's Update() has to recalculate the bounds.
        /// </summary>
        /// <returns>True, if the requested position is outside the world bbox. </returns>
        public bool InvalidateWorldBBoxIfNeeded(in DVector3 newWorldPos)
        {
            // Only the position decides; the box itself is not grown here, CheckWorldBBox
            // recomputes it later.
            if (!FullWorldBBox.isPointInside(in newWorldPos))
            {
                InvalidateWorldBBox();                    
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the union of current sceneBox and passed part bbox is within current bbox.
        /// If not, invalidate this so that rootGlobalTransform's Update() has to recalculate the bounds.
        /// </summary>
        /// <returns>True, if the partWorldBBox is not within sceneBBox and invalidated sceneBBox. </returns>
        public bool InvalidateWorldBBoxIfNeeded (in DBoundingBox newPartWorldBBox)
        {
            var wbb = FullWorldBBox;
            // Testing only the two corners is enough because the part box and the world box are
            // both axis-aligned.
            if (! wbb.isPointInside(in newPartWorldBBox.Min) ||
                ! wbb.isPointInside(in newPartWorldBBox.Max) )
            {
                InvalidateWorldBBox();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set sceneBBox to undefined so that rootGlobalTransform's Update() has to recalculate the bounds.
        /// </summary>
        public void InvalidateWorldBBox()
        {
            worldBBoxNeedsToBeChecked = true;
        }

        public bool WorldBBoxNeedsToBeChecked => worldBBoxNeedsToBeChecked;

        /// <summary>
        /// If CheckSceneBBox() changes the sceneBBox, it returns a sceneBBox object. Otherwise null.
        /// </summary>
        public GlobalTransformChanges CheckWorldBBox(BaseLayer rootNode)
        {
            // The flag is cleared before the scan, so an invalidation raised while this runs will
            // cause another check on the next call.
            if (worldBBoxNeedsToBeChecked)
            {
                worldBBoxNeedsToBeChecked = false;

                var viewPos = DBoundingBox.Empty;
                var totalBBox = DBoundingBox.Empty;
                // View points and flight lines go into a separate box so they can widen the full
                // scene box without widening the loaded data box.
                foreach (var node in rootNode.NodeAndRealSubNodes)
                {
                    if (node is ViewPointLayer || node is FlightLineLayer)
                    {
                        var wbb = node.WorldBBox;
                        viewPos.Union(ref wbb);
                    }
                    else
                    {
                        var wbb = node.WorldBBox;
                        totalBBox.Union(ref wbb);
                    }
                }
                
                // viewPos now covers everything, while totalBBox still holds only the data layers.
                viewPos.Union(ref totalBBox);
   
                // the height range is still undefined
                if (viewPos.Max.Z < viewPos.Min.Z)
                {
                    viewPos.Min.Z = totalBBox.Min.Z = 0;
                    viewPos.Max.Z = totalBBox.Max.Z = 1;
                }
                else
                if (totalBBox.Max.Z < totalBBox.Min.Z)
                {
                    totalBBox.Min.Z = viewPos.Min.Z;
                    totalBBox.Max.Z = viewPos.Max.Z;
                }

                // The XY extent of the data box is replaced by LoadedWorldExtent and only the Z
                // range is kept. The union that follows makes sure the full box still contains it.
                var extent = LoadedWorldExtent;
                
                totalBBox = new DBoundingBox (ref extent, totalBBox.Min.Z, totalBBox.Max.Z);
                viewPos.Union(ref totalBBox);
                // SetSceneBBox returns the changes object, so the caller gets a non-null result
                // only when a check actually ran.
                return SetSceneBBox(viewPos, totalBBox, ClipWithLoadedWorldExtent, Exaggeration, SpatialReference);
            }

            return null;
        }

        /// <summary>
        /// Change global exaggeration.
        /// </summary>
        public GlobalTransformChanges SetExaggeration(float newExaggeration)
        {
            // Exact float comparison; an unchanged value returns null and rebuilds nothing.
            if (newExaggeration != Exaggeration)
            {
                // Keeps both boxes and the clipping flag and reapplies them with the new factor,
                // so the derived scale values are recalculated.
                return SetSceneBBox(FullWorldBBox, LoadedWorldBBox, ClipWithLoadedWorldExtent, newExaggeration, SpatialReference);
            }

            return null;
        }

        public ISpatRef SpatialReference { get; private set; }
            
        /// <summary>
        /// Exaggeration in ZLocal/ZMetric (without any scaling through ScaleToMeters, and also NOT from GUI Settings) 
        /// </summary>
        public float Exaggeration { get; private set; }

        /// <summary>
        /// Bounding box of the scene in global world coordinates. WorldToLocalCoordinateTransformation transforms it to [(0,0,0), (1,1,1)].
        /// </summary>
        public DBoundingBox FullWorldBBox { get; private set; }
            
        /// <summary>
        /// Cache. Precalculated result of FullWorldBBox.Min. (*)
        /// </summary>
        public DVector3 WorldOrigin { get; private set; }

        /// <summary>
        /// Cache. Precalculated result of FullWorldBBox.getDiag(). (*)
        /// </summary>
        public DVector3 WorldDiagonal { get; private set; }

        /// <summary>
        /// Scale global world coordinates that are given in EPSG-Meters to local world meters.
        /// </summary>
        /// <example>If local is feet, use ScaleToMeters = (3.28f, 3.28f, 3.28f), witch transforms X-60000 meters => 196000 feet.</example>
        public DVector3 ScaleToMeter { get; private set; }

        /// <summary>
        /// If true, spatial reference unit is meters and ScaleToMeter == new DVector3(1). 
        /// </summary>
        public bool WorldIsMetric { get; private set; }
            
        /// <summary>
        /// 1 / ScaleToMeters = (1f/3.28f, 1f/3.28f, 1f/3.28f) from example above. Scales from meter to ft
        /// </summary>
        public DVector3 ScaleToLocal { get; private set; }

        /// <summary>
        /// Bounding box of the scene in global world coordinates, that was loaded from disk till now. Each World-BBox covering all scene parts
        /// that were loaded till now.
        /// </summary>
        public DBoundingBox LoadedWorldBBox { get; private set; }

        /// <summary>
        /// Center of LoadedWorldBBox. Used to shift geo-coordinates to more save local floating point.(*)
        /// </summary>
        public DVector3 LoadedWorldCenter { get; private set; }

        /// <summary>
        /// Center of geographic location where WGS84 coordinates lon (x) and lat (y) are (0,0). Should be near LoadedWorldCenter.(*) 
        /// </summary>
        public DVector2 GeographicCenter { get; private set; } // lon and lat

        /// <summary>
        /// True if scene is clipped to LoadedWorldExtent for memory and speed optimisation.
        /// </summary>
        public bool ClipWithLoadedWorldExtent { get; private set; }

        /// <summary>
        /// Bounding box of the scene in Meters. 
        /// Calculated by LoadedWorldBBox.XY or LoadedWorldExtent if ClipWithLoadedWorldExtent is set.
        /// </summary>
        public Extent LoadedWorldExtent { get; private set; }
        public double LoadedWorldExtentMaxLen { get; private set; }
        public float LoadedWorldExtentAspectRatio { get; private set; }

        public float LoadedLocalExtentMaxLen { get; private set; }
        public float LoadedLocalExtentMaxLenThousands { get ; private set; }

        public void RegisterAdditionalObject(IAdditionalWorldObject additionalWorldObject)
        {
            if(additionalWorldObject != null)
                additionalWorldObjects.Add(additionalWorldObject);
        }

        public void UnregisterAdditionalObject(IAdditionalWorldObject additionalWorldObject)
        {
            if (additionalWorldObject != null)
                additionalWorldObjects.Remove(additionalWorldObject);
        }

        /// <summary>
        /// Returns a copy of FullWorldBBox grown by every registered object's box; FullWorldBBox
        /// itself is not changed.
        /// </summary>
        public DBoundingBox GetTotalWorldBBox()
        {
            var totalWorldBBox = FullWorldBBox;

            foreach (var additionalWorldObject in additionalWorldObjects)
            {
                var bbox = additionalWorldObject.BoundingBox;
                totalWorldBBox.Union(ref bbox);
            }

            return totalWorldBBox;
        }

        /// <summary>
        /// Subtracts the origin first, then scales. For example, with origin X = 500000, world X =
        /// 500100 and a ScaleToLocal of 1, the local X is 100, small enough to keep float
        /// precision.
        /// </summary>
        public OffsetScaleTransform3D GetLocalFromWorldTransform(in DVector3 origin)
        {
            return new OffsetScaleTransform3D(-origin, ScaleToLocal);
        }

        public OffsetScaleTransform GetLocalFromWorldTransform2D(in DVector2 origin)
        {
            return new OffsetScaleTransform(-origin, ScaleToLocal.getVec2());
        }

        /// <summary>
        /// Scale world coordinates into local coordinates.
        /// </summary>
        /// <example>If local is feet, use TexSceneScale = (3.28f, 3.28f, 3.28f), witch transforms X-60000m => 196000ft.</example>
        public float getLocalFromWorldXLen(double wXLen) { return (float)(wXLen * ScaleToLocal.X); }
        public float getLocalFromWorldYLen(double wYLen) { return (float)(wYLen * ScaleToLocal.Y); }
        public float getLocalFromWorldZLen(double wZLen) { return (float)(wZLen * ScaleToLocal.Z); }
        public Vector3 getLocalFromWorldVector(in DVector3 wvec) { return VectorConversion.ToVector(wvec * ScaleToLocal); }
        public DVector3 getLocalFromWorldVectorD(in DVector3 wvec) { return wvec * ScaleToLocal; }

        public Vector3 getMetricFromWorldVector(in DVector3 wvec) { return VectorConversion.ToVector(wvec * ScaleToMeter); }
       
        /// <summary>
        /// Only the X scale is used, so this assumes the X and Y scales are equal.
        /// </summary>
        public float getMetricFromWorldXYLen(double wXYLen) { return (float)(wXYLen * ScaleToMeter.X); } // same as Y
        
        public DVector3 getWorldFromMetricVector(in Vector3 wvec) { return VectorConversion.ToDVector(wvec) / ScaleToMeter; }

        /// <summary>
        /// Only Z is scaled here. Local Z is metric Z times Exaggeration, so with Exaggeration 2 a
        /// local Z of 10 becomes a metric Z of 5.
        /// </summary>
        public Vector3 getMetricFromLocalVector(in Vector3 lvec) { return lvec.InvScaledZ(Exaggeration); }

        public Vector3 getLocalFromMetricVector(in Vector3 mvec) { return mvec.ScaledZ(Exaggeration); }

        /// <summary>
        /// Scale world coordinates into local coordinates.
        /// </summary>
        /// <example>If local is feet, use TexSceneScale = (3.28f, 3.28f, 3.28f), witch transforms X-60000m => 196000ft.</example>
        public Vector2 getLocalFromWorldVector(in DVector2 wvec) => new Vector2((float)(wvec.X * ScaleToLocal.X), (float)(wvec.Y * ScaleToLocal.Y));

        /// <summary>
        /// The origin is subtracted in double before the cast to float, so large absolute heights
        /// keep their precision.
        /// </summary>
        public float getLocalFromWorldZ(double originZ, double worldZ) { return getLocalFromWorldZLen(worldZ - originZ); }

        public double getWorldFromLocalZ(double originZ, float localZ) { return localZ / ScaleToLocal.Z + originZ; }

        /// <summary>
        /// Scale world coordinates that are given in EPSG-Meters to local world meters.
        /// </summary>
        /// <example>If local is feet, use ScaleToMeters = (3.28f, 3.28f, 3.28f), witch transforms X-60000m => 196000ft.</example>
        public double getWorldFromMetricXYLen(float mXYLen) { return mXYLen / ScaleToMeter.X; }
        public double getWorldFromMetricZLen(float mZLen) { return mZLen / ScaleToMeter.Z; }

        public double getWorldFromLocalZLen(float lZLen) { return lZLen / ScaleToLocal.Z; }
        public DVector3 getWorldFromLocalVector(in Vector3 lvec) { return VectorConversion.ToDVector(lvec) / ScaleToLocal; }

        /// <summary>
        /// A normal is multiplied by the inverse of the scale that is applied to positions, which
        /// keeps it perpendicular to the surface after a non-uniform scale. Positions multiply by
        /// ScaleToLocal, so normals divide by it here and multiply in the reverse direction.
        /// </summary>
        public Vector3 getLocalFromWorldNormal(in DVector3 normal) { return (VectorConversion.ToVector(normal / ScaleToLocal)).NormalizedSafe(); }
        public Vector3 getMetricFromWorldNormal(in DVector3 normal) { return (VectorConversion.ToVector(normal / ScaleToMeter)).NormalizedSafe(); }
        /// <summary>
        /// Inverse of the position rule: positions multiply Z by Exaggeration, so normals divide Z
        /// by it. With Exaggeration 2, (0, 1, 1) becomes (0, 1, 0.5) before normalising.
        /// </summary>
        public Vector3 getLocalFromMetricNormal(in Vector3 normal) { return (normal.InvScaledZ(Exaggeration)).NormalizedSafe(); }
        public Vector3 getMetricFromLocalNormal(in Vector3 normal) { return (normal.ScaledZ(Exaggeration)).NormalizedSafe(); }

        public DVector3 getWorldFromMetricNormal(in Vector3 normal)
        { 
            var foo = VectorConversion.ToDVector(normal) * ScaleToMeter;
            foo.Normalize();
            return foo;
        } 

        public DVector3 getWorldFromLocalNormal(in Vector3 normal)
        {
            var foo = VectorConversion.ToDVector(normal) * ScaleToLocal;
            foo.Normalize();
            return foo;
        } 

        /// <summary>
        /// Both axes are divided by the same longest extent side, which keeps the aspect ratio.
        /// Only the longer axis spans 0 to 1. For example, an extent of 2000 by 1000 maps its Y
        /// range to 0 to 0.5.
        /// </summary>
        public Vector2 getLoadedExtentFromWorld(in DVector2 wpos)
        {
            var scale = 1 / LoadedWorldExtentMaxLen;
            return new Vector2((float)(scale * (wpos.X - LoadedWorldExtent.Min.X)), (float)(scale * (wpos.Y - LoadedWorldExtent.Min.Y)));
        }
    }
}
