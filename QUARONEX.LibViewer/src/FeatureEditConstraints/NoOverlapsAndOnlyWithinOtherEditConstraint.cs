/*
 * Combines the no-overlap rule with the rule, inherited from the base class, that features stay
 * within another layer. It applies only to multipolygon tables without Z. On a geometry change,
 * the overlap handling from NoOverlapsEditConstraint runs first, and only if the geometry grew;
 * the base class's within-other-layer handling runs afterwards. The consistency check likewise
 * runs the base check first and only then scans the table for overlapping pairs. Settings
 * round-trip through XML, with the other layer identified by name or else by layer guid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.FeatureEditConstraints
{
    public class NoOverlapsAndOnlyWithinOtherEditConstraint : OnlyWithinOtherEditConstraint
    {
        /// <summary>
        /// Passed through to the topology check for every grown geometry and stored in XML under
        /// the same name.
        /// </summary>
        public bool OnlyActivateGapsInTopoCheck { get; set; }

        /// <summary>
        /// Still reached from ImportFromXml when the XML holds no other layer name, so the other
        /// layer is then found by guid.
        /// </summary>
        [Obsolete]
        public NoOverlapsAndOnlyWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, LayerGuid otherLayerGuid) : base(main, featureClass, otherLayerGuid)
        {
        }

        public NoOverlapsAndOnlyWithinOtherEditConstraint(MapViewerManager main, FeatureTable featureClass, string otherLayerName) : base(main, featureClass, otherLayerName)
        {
        }

        public override string ToString()
        {
            return ResLibViewerStrings.No_Overlaps + "; " +base.ToString();
        }

        public override void GeometryChanged(FeatureRow changedFeature, DGeometry oldGeometry)
        {
            // A call that arrives while the overlap step is running returns at once, so neither
            // rule runs for it.
            if (editing)
                return;
            this.editing = true;
            try
            {
                // Overlaps are handled only when the polygon grew, since a shrunken polygon cannot
                // create a new overlap.
                if (this.GotBigger)
                {
                    NoOverlapsEditConstraint.DoConstraint(changedFeature, oldGeometry, this.main, featureClass, OnlyActivateGapsInTopoCheck);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged rather than thrown, so the flag is still reset and the
                // within-other-layer check below still runs.
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.editing = false;
            }
            // Runs after the flag is cleared, so the base class sees editing as false.
            base.GeometryChanged(changedFeature, oldGeometry);
        }

        public override bool? CheckConsistency()
        {
            if (ConsistencyChecked)
                return true;

            // The within-other-layer check runs first; a false or null result is returned as it
            // is, and the overlap scan is skipped.
            bool? result = base.CheckConsistency();
            if (!result.GetValueOrDefault())
                return result;

            // With fewer than two features no pair can overlap, so true is returned and
            // ConsistencyChecked is left unchanged.
            if(featureClass.FeatureCount<2)
                return true;

            ConsistencyChecked = false;

            bool canceled;
            using (ProcessInfo.Create(out var prossess, ToString(), cancellation: true))
            {
                result = NoOverlapsEditConstraint.CheckOverlaps(prossess, this.featureClass);
                if (result.GetValueOrDefault())
                {
                    this.main.ShowMessage(ResLibViewerStrings.Nothing_found_);
                    ConsistencyChecked = true;
                    return true;
                }
                // Read before the process is disposed. CheckOverlaps returns null both on cancel
                // and when the user chooses to go on despite an overlap, so this flag tells the
                // two apart.
                canceled = prossess.Canceled;
            }
            
            if (canceled)
                ShowExistingViolationsMayNotBeDetectedMsg();

            return result;
        }

        public override void ExportToXml(ExportImportSettings exportSettings, XmlNode xmlNode)
        {
            base.ExportToXml(exportSettings, xmlNode);

            var xmlD = xmlNode.OwnerDocument;

            XmlHelper.exportValue(exportSettings, xmlD, xmlNode, "OnlyActivateGapsInTopoCheck", OnlyActivateGapsInTopoCheck);
        }

        public static BaseFeatureEditConstraint ImportFromXml(LayerExportImportSettings importSettings,
                                                              XmlNode xmlNode, FeatureTable featureTable,
                                                              ImportErrorLogger errorLogger)
        {
            LayerGuid otherLayerGuid = LayerGuid.Empty;
            string otherLayerName = null;

            XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherLayer", ref otherLayerGuid, errorLogger);
            XmlHelper.importOptionalValue(importSettings, xmlNode, "OtherLayerName", ref otherLayerName, errorLogger);
            bool preventMultiParts = false;
            XmlHelper.importOptionalValue(importSettings, xmlNode, "ExplodeMultiParts", ref preventMultiParts,
                                          errorLogger);

            bool onlyActivateGapsInTopoCheck = false;
            // The XML key ExplodeMultiParts fills ExplodeMultiparts. The gaps flag is read with
            // importValue rather than importOptionalValue.
            XmlHelper.importValue(importSettings, xmlNode, "OnlyActivateGapsInTopoCheck", ref onlyActivateGapsInTopoCheck, errorLogger);

            // A stored layer name takes precedence; only without one is the guid used, which stays
            // LayerGuid.Empty if the XML has neither.
            if (!string.IsNullOrEmpty(otherLayerName))
                return new NoOverlapsAndOnlyWithinOtherEditConstraint(importSettings.Main, featureTable, otherLayerName)
                {
                    ExplodeMultiparts = preventMultiParts, 
                    OnlyActivateGapsInTopoCheck = onlyActivateGapsInTopoCheck
                };

            return new NoOverlapsAndOnlyWithinOtherEditConstraint(importSettings.Main, featureTable, otherLayerGuid) {ExplodeMultiparts = preventMultiParts, OnlyActivateGapsInTopoCheck = onlyActivateGapsInTopoCheck };
        }

        public static new bool IsGeometryTypeSupported(GeometryType geometryType, bool zAware)
        {
            // Hides the base method: only multipolygons without Z are supported.
            return geometryType == GeometryType.MultiPolygon && !zAware;
        }
    }
}
