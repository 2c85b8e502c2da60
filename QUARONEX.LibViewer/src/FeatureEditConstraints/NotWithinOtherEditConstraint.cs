/*
 * Edit constraint that keeps features of one layer from overlapping features of another layer.
 * FixGeometryIfNeeded cuts each conflicting other-layer feature out of an edited geometry, deletes
 * the feature if nothing remains, and can explode multipart results. CheckFeature only reports
 * whether a conflict exists. Polygon layers conflict when geometries overlap, and other shape
 * types conflict when they intersect. ImportFromXml rebuilds an instance from XML and prefers the
 * stored layer name over the layer guid.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class NotWithinOtherEditConstraint : BaseWithOtherLayerEditConstraint
    {
        public override string ToString()
        {
            // Falls back to a generic caption when no other layer name is set.
            return !string.IsNullOrEmpty(OtherLayerName) ? string.Format(ResLibViewerStrings.No_Overlaps_with__0_, OtherLayerName) : ResLibViewerStrings.No_Overlaps_with_Other_Layer;
        }

        [Obsolete]
        public NotWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, LayerGuid otherLayerGuid) : base(main, featureClass, otherLayerGuid) { }
        public NotWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, string otherLayerName) : base(main, featureClass, otherLayerName) { }

        protected override bool FixGeometryIfNeeded(FeatureRow feature, DGeometry oldGeometry, UniqueList<FeatureRow> createdFromThisFeatures, UniqueList<FeatureRow> otherChangedFeatures)
        {
            var geometry = feature.Geometry;
            if (geometry == null) return false;
            bool change = false;

            // The other layer is scanned only when the part of the new geometry outside the old
            // one has components; when GetComponents returns null for that difference, the
            // geometry is left as it is.
            if (DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(feature.Geometry, oldGeometry)) != null)
            {
                foreach (FeatureRow otherFeature in GetOtherLayer(true))
                {
                    // Polygons are tested with Overlaps, and all other shape types with
                    // Intersects.
                    if ((featureClass.ShapeType == GeometryType.Polygon && GeometryOperator.Overlaps(geometry, otherFeature.Geometry, GeoOpCheckMode.Default)) ||
                        (featureClass.ShapeType != GeometryType.Polygon && GeometryOperator.Intersects(geometry, otherFeature.Geometry, GeoOpCheckMode.Default)))
                    {
                        change = true;
                        // The difference is taken from the running result, so each further
                        // conflicting feature trims what is left after earlier cuts; for example,
                        // a polygon overlapping two neighbours loses both overlapping pieces.
                        geometry = DGeometry.GetComponents(featureClass.ShapeType, GeometryOperator.ComputeDifference(geometry, otherFeature.Geometry));
                        if (geometry == null)
                        {
                            // Nothing remains to cut, so the remaining other features are skipped.
                            break;
                        }
                    }
                }
            }

            if (change)
            {
                // The edited feature itself is recorded as changed before its geometry is replaced
                // or the feature is deleted.
                createdFromThisFeatures.Add(feature);
                if (geometry == null)
                {
                    // A feature that is cut away completely is deleted and reported as changed,
                    // and the multipart step below is skipped.
                    featureClass.DeleteFeatures(new[] { feature });
                    return true;
                }
                feature.Geometry = geometry;
            }

            // This runs even when no cut happened. For example, a cut that leaves 2 separate
            // pieces gives GeometryCount 2, and with ExplodeMultiparts set the exploded features
            // are added as created.
            if (ExplodeMultiparts && geometry.GeometryCount > 1)
            {
                change = true;
                createdFromThisFeatures.AddRange(BaseExplodeMultipartsFeatureEditConstraint.ExplodeMultipartFeature(feature));
            }

            return change;
        }

        protected override bool CheckFeature(FeatureRow feature)
        {
            // A conflict already reported by the base check returns true before the overlap scan.
            if (base.CheckFeature(feature))
                return true;

            if (feature.Geometry != null)
            {
                DGeometry geometry = feature.Geometry;
                // Unlike the fix path, every other-layer feature is tested whether or not the edit
                // added area, and the first conflict returns true.
                foreach (FeatureRow otherFeature in GetOtherLayer(true))
                {
                    if (featureClass.ShapeType == GeometryType.Polygon &&
                        GeometryOperator.Overlaps(geometry, otherFeature.Geometry, GeoOpCheckMode.Default) ||
                        featureClass.ShapeType != GeometryType.Polygon &&
                        GeometryOperator.Intersects(geometry, otherFeature.Geometry, GeoOpCheckMode.Default))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        public static BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings, XmlNode xmlNode, FeatureTable featureTable, ImportErrorLogger errorLogger)
        {
            LayerGuid otherLayerId = LayerGuid.Empty;
            string otherLayerName = null;
            // Both keys are optional; a missing key leaves the default Empty guid or null name in
            // place.
            XmlHelper.importOptionalValue(importSettings, xmlNode, @"OtherLayer", ref otherLayerId, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, @"OtherLayerName", ref otherLayerName, errorLogger);

            bool explodeMultiParts = false;
            XmlHelper.importOptionalValue(importSettings, xmlNode, @"ExplodeMultiParts", ref explodeMultiParts, errorLogger);

            // A non-empty layer name takes precedence. The guid constructor is used only
            // otherwise, so XML holding just a guid still identifies the other layer.
            return !string.IsNullOrEmpty(otherLayerName)
                ? new NotWithinOtherEditConstraint(
                    importSettings.Main,
                    featureTable,
                    otherLayerName)
                {
                    ExplodeMultiparts = explodeMultiParts
                }
                : new NotWithinOtherEditConstraint(
                    importSettings.Main,
                    featureTable,
                    otherLayerId)
                {
                    ExplodeMultiparts = explodeMultiParts
                };
        }

        /// <summary>
        /// The geometry type is ignored; only layers without Z values are supported.
        /// </summary>
        public static bool IsGeometryTypeSupported(GeometryType geometryType, bool zAware)
        {
            return !zAware;
        }
    }
}
