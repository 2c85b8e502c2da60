/*
 * Keeps features of the edited table inside the union of another layer's polygons, clipping them
 * back where needed. PrepareConsistencyCheck builds that union from the whole other layer.
 * PrepareGeometryChangedCheck first decides whether the edit added area, and only then rebuilds
 * the union from nearby polygons. FixGeometryIfNeeded and CheckFeature both read the cached union
 * and the GotBigger flag, so a prepare call has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{

    /// <summary>
    /// Edit constraint asserting geometry to be within (not partially outside) a different 
    /// polygonal layer.
    /// </summary>
    public class OnlyWithinOtherEditConstraint : BaseWithOtherLayerEditConstraint
    {

        /// <summary>
        /// Shows the other layer's name when one is set, and otherwise a generic label.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(OtherLayerName))
            {
                return string.Format(ResLibViewerStrings.Only_Within__0_, OtherLayerName);
            }
            return ResLibViewerStrings.Only_Within_Other_Layer;
        }

        /// <summary>
        /// Written by both prepare methods and read by FixGeometryIfNeeded; when false, the
        /// clipping step is skipped.
        /// </summary>
        protected bool GotBigger = true;
        /// <summary>
        /// Union, cached for the duration of edit sessions.
        /// </summary>
        private DMultiPolygon otherLayerPolygon;

        [Obsolete]
        public OnlyWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, LayerGuid otherLayerGuid)
            : base(main, featureClass, otherLayerGuid)
        {
        }

        public OnlyWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, string otherLayerName)
            : base(main, featureClass, otherLayerName)
        {
        }

        /// <summary>
        /// Fixing a geometry cutting outside the other layer is automatic.
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="oldGeometry"></param>
        /// <param name="createdFromThisFeatures"></param>
        /// <param name="otherChangedFeatures"></param>
        /// <returns>True if the feature or another feature was changed. In that case, we 
        /// need to repeat fixing geometry. False if the feature constraint cannot be fixed</returns>
        protected override bool FixGeometryIfNeeded(FeatureRow feature, DGeometry oldGeometry, UniqueList<FeatureRow> createdFromThisFeatures, UniqueList<FeatureRow> otherChangedFeatures)
        {
            DGeometry g = feature.Geometry;
            if (g == null)
            {
                return false;
            }

            // This local hides the field. Clipping happens only when the field allows it and
            // subtracting the union still leaves a component of the table's shape type; for
            // example, a polygon half outside the union leaves a remainder, so it is clipped.
            bool GotBigger = this.GotBigger && DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(g, otherLayerPolygon)) != null;

            if (GotBigger)
            {
                // The feature is recorded before its geometry is replaced, so the caller knows it
                // was changed by this fix.
                createdFromThisFeatures.Add(feature);
                g = DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeIntersection(g, otherLayerPolygon));
                // No intersection means the feature lay wholly outside the union; it is deleted,
                // and true makes the caller repeat fixing.
                if (g == null)
                {
                    featureClass.DeleteFeatures(new FeatureRow[] { feature });
                    return true;
                }

                feature.Geometry = g;
            }

            // Do we have to explode multiparts?
            if (ExplodeMultiparts && g.GeometryCount > 1)
            {
                // Exploding counts as a change, so the method returns true even if no clipping
                // took place.
                GotBigger = true;
                createdFromThisFeatures.AddRange(ExplodeMultipartFeature(feature));
            }
            
            return GotBigger;
        }

        /// <summary>
        /// If a feature is completely outside the other layer, it is not accepted.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        protected override bool CheckFeature(FeatureRow feature)
        {
            if (base.CheckFeature(feature))
            {
                return true;
            }

            if (feature.Geometry != null)
            {
                DGeometry g = feature.Geometry;
                // When the base check does not accept the feature, the result is whether any
                // component of the table's shape type remains after subtracting the cached union.
                return DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(g, otherLayerPolygon)) != null;
            }
            return false;
        }

        protected override void PrepareConsistencyCheck()
        {
            GotBigger = true;
            // Features whose geometry is not a DMultiPolygon add no polygons; the full union is
            // rebuilt for every consistency check.
            otherLayerPolygon = GeometryOperator.ComputeUnionCascaded(
                GetOtherLayer(true).SelectMany(f => (f.Geometry as DMultiPolygon)?.Polygons ?? Enumerable.Empty<DSinglePolygon>()).ToList(),
                GeoOpCheckMode.Default);
        }

        protected override void PrepareGeometryChangedCheck(FeatureRow changedFeature, DGeometry oldGeometry)
        {
            // If the new geometry adds no area beyond the old one, GotBigger stays false and the
            // cached union is left unchanged, since a shrinking edit needs no clipping.
            GotBigger = DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(changedFeature.Geometry, oldGeometry)) != null;

            if (GotBigger)
            {
                // Only polygons whose bounding extent meets the changed geometry's extent are
                // unioned, which keeps the union small while covering everything the feature can
                // touch.
                otherLayerPolygon = GeometryOperator.ComputeUnionCascaded(
                    GetOtherLayer(true).SelectMany(f => (f.Geometry as DMultiPolygon)?.Polygons ?? Enumerable.Empty<DSinglePolygon>()).Where(sp =>
                    {
                        Extent e1 = sp.Extent;
                        Extent e2 = changedFeature.Geometry.Extent;
                        return Extent.Intersects(ref e1, ref e2);
                    }).ToList(),
                    GeoOpCheckMode.Default);
            }

        }

        public new static BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings, System.Xml.XmlNode xmlNode, FeatureTable featureTable, ImportErrorLogger errorLogger)
        {
            LayerGuid otherLayerGuid = LayerGuid.Empty;
            string otherLayerName = null;
            // Both the GUID and the name are read, but a non-empty name wins and the GUID is used
            // only as a fallback.
            XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherLayer", ref otherLayerGuid, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherLayerName", ref otherLayerName, errorLogger);
            bool explodeMultiParts = false;
            XmlHelper.importOptionalValue(importSettings, xmlNode, "ExplodeMultiParts", ref explodeMultiParts, errorLogger);

            if (!string.IsNullOrEmpty(otherLayerName))
            {
                return new OnlyWithinOtherEditConstraint(importSettings.Main, featureTable, otherLayerName) { ExplodeMultiparts = explodeMultiParts };
            }
            else
            {
                // The GUID path goes through the obsolete constructor.
                return new OnlyWithinOtherEditConstraint(importSettings.Main, featureTable, otherLayerGuid) { ExplodeMultiparts = explodeMultiParts };
            }


        }

        public new static bool IsGeometryTypeSupported(GeometryType geometryType, bool zAware)
        {
            // Any geometry type is accepted as long as it carries no Z values.
            return !zAware;
        }

    }
}
