/*
 * Keeps the polygons of one feature table from overlapping each other and can optionally split
 * multipart features into single parts. The base class's Prepare hooks set fixOverlap, which
 * decides whether FixGeometryIfNeeded resolves overlaps or only splits multiparts. The static
 * DoConstraint finds a layer that shows the table and hands the changed feature to the topology
 * check, which returns the features it altered. The consistency check tests every pair of rows
 * through the static CheckOverlaps. The combined within-other-layer constraint reuses both static
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.TopoCheck;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class NoOverlapsEditConstraint : BaseExplodeMultipartsFeatureEditConstraint
    {
        /// <summary>
        /// True after PrepareGeometryChangedCheck and false after PrepareConsistencyCheck, so the
        /// consistency path never calls DoConstraint.
        /// </summary>
        private bool fixOverlap;

        public NoOverlapsEditConstraint(MapViewerManager main, FeatureTable featureClass) : base(main, featureClass)
        {
        }

        public bool OnlyActivateGapsInTopoCheck { get; set; }

        public override string ToString()
        {
            return ResLibViewerStrings.No_Overlaps;
        }

        protected override bool FixGeometryIfNeeded(FeatureRow feature, DGeometry oldGeometry,
                                                    UniqueList<FeatureRow> createdFromThisFeatures, UniqueList<FeatureRow> otherChangedFeatures)
        {
            bool result = false;
            if (fixOverlap)
            {
                // The returned list holds every feature the topology check changed, possibly
                // including the edited one.
                var changedFeatures = NoOverlapsEditConstraint.DoConstraint(feature, oldGeometry, this.main, featureClass, OnlyActivateGapsInTopoCheck);
                // Remove reports whether the edited feature itself was among them, and that
                // becomes the result; the remaining features are handed back as other changed
                // features.
                result = changedFeatures.Remove(feature);
                otherChangedFeatures.AddRange(changedFeatures);
            }
            if (ExplodeMultiparts)
            {
                if (feature.IsValid())
                {
                    // Only features with more than one part are split; the pieces are returned as
                    // features created from this one.
                    if (feature.Geometry?.GeometryCount > 1)
                    {
                        result = true;
                        createdFromThisFeatures.AddRange(ExplodeMultipartFeature(feature));
                    }
                }

                // ToArray takes a snapshot because the loop adds the split results to the same
                // list. Every valid entry is passed to ExplodeMultipartFeature here, without the
                // part-count test used above.
                foreach (var otherChangedFeature in otherChangedFeatures.Where(f=>f.IsValid()).ToArray())
                {
                    otherChangedFeatures.AddRange(ExplodeMultipartFeature(otherChangedFeature));
                }
            }

            return result;
        }

        protected override void PrepareConsistencyCheck()
        {
            fixOverlap = false;
        }

        protected override void PrepareGeometryChangedCheck(FeatureRow changedFeature, DGeometry oldGeometry)
        {
            fixOverlap = true;
        }

        /// <summary>
        /// Returns an empty list for a non-polygon geometry, when the change added no area, or when
        /// no layer shows this table.
        /// </summary>
        public static UniqueList<FeatureRow> DoConstraint(FeatureRow changedFeature, DGeometry oldGeometry,
                                                          MapViewerManager main,
                                                          FeatureTable featureClass,
                                                          bool onlyActivateGapsInTopoCheck)
        {
            var geometry = changedFeature.Geometry;
            if (geometry is DMultiPolygon)
            {
                Extent? extentToProcess = null;
                // With an old polygon, only the added area matters: a square stretched to the
                // right yields a strip as the difference, and only that strip's extent is
                // processed. Without an old polygon, as for a new feature, null is passed as the
                // extent.
                if (oldGeometry is DMultiPolygon oldPolygon)
                {
                    using (ProcessInfo.Create(out var process, ResLibViewerStrings.TopoCheck))
                    using (process.Pbc?.Create(ResLibViewerStrings.Detecting_Changes, ProgressStyle.NotTrackable))
                    {
                        DMultiPolygon changedPolygon =
                            DGeometry.GetPolygonComponents(
                                GeometryOperator.ComputeDifference(changedFeature.Geometry, oldPolygon));
                        // No polygon part in the difference means the geometry did not grow, so
                        // nothing can newly overlap.
                        if (changedPolygon == null)
                            return new UniqueList<FeatureRow>();
                        extentToProcess = changedPolygon.Extent;
                    }
                }

                FeatureLayer fl=null;
                // The edited layer is preferred when it shows the same table instance; otherwise
                // the first layer in main.FeatureLayers with that table is used.
                if(ReferenceEquals(main.EditedFeatureLayer.FeatureTable, featureClass))
                    fl = main.EditedFeatureLayer;
                else
                    foreach (FeatureLayer f in main.FeatureLayers)
                    {
                        if (ReferenceEquals(f.FeatureTable, featureClass))
                        {
                            fl = f;
                            break;
                        }
                    }
                if (fl != null)
                    return TopoCheck.TopologyCheck.TopoCheck(changedFeature, oldGeometry as DMultiPolygon, fl, extentToProcess, onlyActivateGapsInTopoCheck);
            }

            return new UniqueList<FeatureRow>();
        }

        public override bool? CheckConsistency()
        {
            if (ConsistencyChecked)
                return true;

            // The multipart check from the base class runs only when splitting is enabled; a false
            // or null result from it stops the check here.
            if (ExplodeMultiparts)
            {
                var result = base.CheckConsistency();
                if (!result.GetValueOrDefault())
                    return result;
            }

            // Fewer than two features cannot overlap, so the table is marked as checked.
            if (featureClass.FeatureCount < 2)
            {
                ConsistencyChecked = true;
                return true;
            }

            ConsistencyChecked = false;

            using (ProcessInfo.Create(out var prossess, ToString(), cancellation: true))
            {
                var result = NoOverlapsEditConstraint.CheckOverlaps(prossess, featureClass);
                if (result.GetValueOrDefault())
                {
                    this.main.ShowMessage(ResLibViewerStrings.Nothing_found_);
                    ConsistencyChecked = true;
                    return true;
                }

                // CheckOverlaps gives null both on cancel and when the user chooses to continue;
                // only the cancel case adds the warning that violations may be missed.
                if (prossess.Canceled)
                    ShowExistingViolationsMayNotBeDetectedMsg();

                return result;
            }
        }

        public static bool? CheckOverlaps(ProcessInfo processInfo, FeatureTable featureClass)
        {
            using (IProgressBar pb = processInfo.Pbc?.Create(ResLibViewerStrings.TopoCheck, ProgressStyle.Trackable))
            {
                double actualCount = 0;
                // Total used to scale the progress bar.
                double sumOfAll = MiscHelpers.GetCombinationCount(featureClass.Rows.Count);
                for (int i = 0; i < featureClass.Rows.Count; i++)
                {
                    var f1 = (FeatureRow) featureClass.Rows[i];
                    if (f1.IsValid() && f1.Geometry != null)
                        for (int j = i + 1; j < featureClass.Rows.Count; j++)
                        {
                            FeatureRow f2 = (FeatureRow) featureClass.Rows[j];
                            // A pair counts only if the full overlap test passes and the
                            // intersection contains polygon parts.
                            if (f2.IsValid() && GeometryOperator.Overlaps(f1.Geometry, f2.Geometry, GeoOpCheckMode.FullCheck) && DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(f1.Geometry, f2.Geometry))!=null)
                            {
                                // Stops at the first overlap found: Yes returns null, so the edit
                                // session can start anyway, and No returns false.
                                if (MessageBoxEx.Show(ResLibViewerStrings.This_layer_already_contains_overlapping_features__Use_the__Create_Overlaps__tool_to_find_the_overlaps_ + Environment.NewLine + ResLibViewerStrings.Start_the_edit_session_anyway_, ResLibViewerStrings.StartEditing, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                                    return null;
                                return false;
                            }
                        }
                    if (pb != null)
                    {
                        // Adds the pairs just handled with row i as the first row. For four rows
                        // the running totals are 3, 5, 6 and 6, ending at n(n-1)/2.
                        actualCount += featureClass.Rows.Count - 1 - i;
                        pb.SetProgress(actualCount / sumOfAll);
                    }

                    // Cancellation is checked once per outer row and gives null.
                    if (processInfo.Canceled)
                        return null;
                }

                return true;
            }
        }

        public override void ExportToXml(ExportImportSettings exportSettings, System.Xml.XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);

            var xmlD = xmlNode.OwnerDocument;
            XmlHelper.exportValue(exportSettings, xmlD, xmlNode, "OnlyActivateGapsInTopoCheck", OnlyActivateGapsInTopoCheck);
        }

        public static BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings, System.Xml.XmlNode xmlNode,
                                                              FeatureTable featureTable, ImportErrorLogger errorLogger)
        {
            bool onlyActivateGapsInTopoCheck = false;
            // The gaps flag is read with importValue; ExplodeMultiParts is read with
            // importOptionalValue, starting from false.
            XmlHelper.importValue(importSettings, xmlNode, "OnlyActivateGapsInTopoCheck", ref onlyActivateGapsInTopoCheck, errorLogger);
            bool preventMultiParts = false;
            XmlHelper.importOptionalValue(importSettings, xmlNode, "ExplodeMultiParts", ref preventMultiParts,
                                          errorLogger);
            return new NoOverlapsEditConstraint(importSettings.Main, featureTable) { ExplodeMultiparts = preventMultiParts, OnlyActivateGapsInTopoCheck = onlyActivateGapsInTopoCheck};
        }

        public static new bool IsGeometryTypeSupported(GeometryType geometryType, bool zAware)
        {
            // Hides the base method: only multipolygons without Z are accepted.
            return geometryType == GeometryType.MultiPolygon && !zAware;
        }
    }
}
