/*
 * Copies features that are selected in any feature layer into the layer being edited. The source
 * set and options come either from a dialog (column mapping, gap or overlay mode, multipart
 * handling) or, when the dialog is turned off, from every layer's selection with default options.
 * Each source feature is filtered, optionally trimmed against existing polygons or used to cut
 * them, and then inserted with its attributes. Per-feature errors are gathered and shown together
 * at the end. The new rows become the selection, all inside one BeginUpdate/EndUpdate pair with a
 * cancellable progress display.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Collections;
using System;
using System.Windows.Forms;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibViewer.Layer;
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibGo.WinForms.Helpers;
using System.Data;
using System.Linq;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>Feature editing command: Copies selected features from other layers to
    /// the editing layer</summary>
    public class CopySelectedFeaturesCommand : ButtonBaseCommand
    {
        public CopySelectedFeaturesCommand(MapViewerManager _main, bool arrangeable,
                                           ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.CopySelectedFeatures, ResLibViewerImages.CopyVector, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #region IBasicControl

        /// <summary>
        /// There is no shape-type or Z check here, so any edited layer in edit mode that allows
        /// creating features enables the command.
        /// </summary>
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing
                       && main.EditedFeatureLayer.AllowCreateFeatures;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            if (main.EditedFeatureLayer == null)
            {
                return;
            }
            OrderedUniqueLinkedList<FeatureRow> selectedFeatures;
            // These defaults apply when the dialog is off: no column mapping, a null
            // insertIntoGaps that skips all gap and overlay handling, and multiparts allowed.
            Dictionary<string, string> columnMapping = null;
            bool? insertIntoGaps = null;
            bool preventMultiparts = false;
            if (main.FeatureEditingSettings.ShowCopyFeaturesDialog)
            {
                CopyFeaturesForm form = new CopyFeaturesForm(main, main.EditedFeatureLayer);
                // Cancelling the dialog ends the command before anything is changed.
                if (form.ShowDialogEx(main.Form) == DialogResult.OK)
                {
                    columnMapping = form.ColumnMapping;
                    selectedFeatures = form.Features;
                    insertIntoGaps = form.InsertIntoGaps;
                    preventMultiparts = form.PreventMultiparts;
                }
                else
                {
                    return;
                }
            }
            else
            {
                selectedFeatures = new OrderedUniqueLinkedList<FeatureRow>();
                // Without the dialog, the edited layer's own selection is gathered too; the filter
                // in the loop decides whether those rows may be copied into their own table.
                foreach (var layer in main.FeatureLayers)
                {
                    selectedFeatures.AddRange(layer.SelectedFeatures);
                }
                if (selectedFeatures.Count == 0)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_,
                                 Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                    return;
                }
            }
            // EndUpdate sits in the finally block, so the update is closed even if copying throws.
            main.BeginUpdate();
            try
            {
                List<FeatureRow> featuresToSelect = new List<FeatureRow>();
                // Messages are collected here instead of interrupting the loop, then shown in one
                // box after all features are processed.
                UniqueList<string> errorInformations = new UniqueList<string>();
                // A double, so that count / selectedFeatures.Count is a fraction; with an int the
                // division would give 0 until the last feature.
                double count = 0;
                ProcessInfo pi;
                
                // ProcessInfo supplies the Canceled flag, and pi.Pbc may be null, so progress may
                // be null as well, which is why its use is null-conditional.
                using (ProcessInfo.Create(out pi, Button.Text))
                using (var progress = pi.Pbc?.Create(Button.Text))
                {
                    foreach (FeatureRow feat in selectedFeatures)
                    {
                        // The non-short-circuit & still works since both sides are plain bool
                        // checks. Rows from the edited table itself are copied only when overlap
                        // checks are off and the layer is not a work layer.
                        if (feat.RowState != DataRowState.Detached & feat.RowState != DataRowState.Deleted
                           && (feat.FeatureTable.CreationInfo.Key != main.EditedFeatureLayer.FeatureTable.CreationInfo.Key
                              || (!main.EditedFeatureLayer.CheckOverlaps && !main.EditedFeatureLayer.IsWorkLayer)))
                        {
                            try
                            {
                                // This starts as the source geometry; in gap mode it is replaced
                                // by ever smaller differences. The source feature itself is never
                                // modified.
                                DGeometry newGeometry = feat.Geometry;
                                // A feature without geometry is copied as attributes only,
                                // skipping all geometric handling.
                                bool insertCompletely = newGeometry == null;

                                // Gap or overlay handling applies only when the dialog gave a
                                // choice and both layers are polygons.
                                if (insertIntoGaps != null && main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon
                                   && feat.Geometry is DMultiPolygon)
                                {
                                    // True means fill gaps, so the new shape is trimmed. False
                                    // means overlay, so the new shape stays whole and existing
                                    // features are trimmed instead.
                                    if (insertIntoGaps.Value)
                                    {
                                        // only paste into the gaps of existing geometries
                                        foreach (FeatureRow feature in main.EditedFeatureLayer)
                                        {
                                            // The whole edited layer is tested against each source
                                            // feature. For example, a new square half covered by
                                            // one existing polygon is reduced to its uncovered
                                            // half before any later features are checked.
                                            if (GeometryOperator.Overlaps(newGeometry, feature.Geometry,
                                                                     GeoOpCheckMode.Default))
                                            {
                                                // Each overlapping existing feature is cut out of
                                                // the new shape in turn; once nothing is left, the
                                                // loop stops and the feature is not inserted.
                                                newGeometry = DGeometry.GetPolygonComponents(
                                                    GeometryOperator.ComputeDifference(newGeometry,
                                                                                       feature.Geometry));
                                                if (newGeometry == null)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // only paste over existing geometries
                                        UniqueList<FeatureRow> removedFeatures = new UniqueList<FeatureRow>();
                                        // Only features that were trimmed but still have area are
                                        // tracked here, because only they are passed to the
                                        // multipart split step.
                                        UniqueList<FeatureRow> changedFeatures = new UniqueList<FeatureRow>();
                                        foreach (FeatureRow feature in main.EditedFeatureLayer)
                                        {
                                            if (GeometryOperator.Overlaps(feature.Geometry, newGeometry,
                                                                     GeoOpCheckMode.Default))
                                            {
                                                // Overlay mode cuts the new shape out of the
                                                // existing features; a feature that vanishes fully
                                                // is deleted after the loop so the layer is not
                                                // changed while it is enumerated.
                                                DMultiPolygon tempMpoly = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(feature.Geometry, newGeometry));
                                                if (tempMpoly == null)
                                                {
                                                    removedFeatures.Add(feature);
                                                }
                                                else
                                                {
                                                    // The existing feature is changed in place. The new
                                                    // feature is inserted later with its full, untrimmed
                                                    // geometry.
                                                    feature.Geometry = tempMpoly;
                                                    changedFeatures.Add(feature);
                                                }
                                            }
                                        }
                                        if (removedFeatures.Count > 0)
                                        {
                                            // The features that vanished fully are deleted in one
                                            // call after enumeration.
                                            main.EditedFeatureLayer.DeleteFeatures(removedFeatures.ToArray());
                                        }
                                        if (preventMultiparts && changedFeatures.Count > 0)
                                        {
                                            // Trimming can split a feature into pieces; with
                                            // multiparts blocked these are split into separate
                                            // features.
                                            BaseFeatureEditTool.ExplodeMultipartFeatures(main.EditedFeatureLayer, changedFeatures, out _);
                                        }
                                    }
                                }

                                // Attributes are copied through the mapping first and predefined
                                // attributes are applied afterward, so both end up on the
                                // attribute-only row.
                                if (insertCompletely)
                                {
                                    FeatureRow newFeature = main.EditedFeatureLayer.FeatureTable.CreateAndAttachNewFeature();
                                    FeatureTableHelpers.CopyAttributes(feat, newFeature, columnMapping, errorInformations);
                                    main.EditedFeatureLayer.ApplyPredefinedAttributes(newFeature);
                                    featuresToSelect.Add(newFeature);
                                }
                                else if (newGeometry != null || main.EditedFeatureLayer.ShapeType == GeometryType.Unknown)
                                {
                                    // This branch is reached when geometry is left, or when the
                                    // layer's shape type is Unknown, in which case even a null
                                    // geometry is inserted. A feature fully covered in gap mode
                                    // leaves null and is skipped without any message.
                                    // InsertFeature's result is added with AddRange, so it can
                                    // contribute any number of rows.
                                    var ff = FeatureTableHelpers.InsertFeature(feat,
                                                                               main.EditedFeatureLayer.FeatureTable,
                                                                               preventMultiparts, columnMapping, newGeometry,
                                                                               errorInformations, feature => main.EditedFeatureLayer.ApplyPredefinedAttributes(feature));
                                    featuresToSelect.AddRange(ff);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The message names the source table and feature. The loop then
                                // moves on to the next feature.
                                errorInformations.Add(ResLibViewerStrings.Error + ": " + ResLibViewerStrings.Layer + " " + feat.FeatureTable.TableName + " " + feat + ": " + ex.Message);
                            }
                        }
                        // Skipped and failed features are counted as well, so the fraction reaches
                        // 1 once every source feature has been visited.
                        count++;
                        // Progress is a fraction from 0 to 1; for example 5 of 20 features gives
                        // 0.25.
                        progress?.SetProgress( count / selectedFeatures.Count);

                        // Cancel is checked after each feature. Rows already inserted stay in the
                        // layer and are still selected and counted below.
                        if (pi.Canceled)
                        {
                            break;
                        }
                    }
                }

                // This includes features created before a cancel or a per-feature error, so the
                // user sees exactly what was added.
                main.EditedFeatureLayer.SetFeatureSelection(false, false, featuresToSelect);

                if (errorInformations.Count != 0)
                {
                    // All collected messages appear in a single box, one per line.
                    MessageBoxEx.Show(string.Join(Environment.NewLine, errorInformations), 
                                 ResLibViewerStrings.Copy, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }

                // The count is shown in a dialog the user can stop and also in the status bar for
                // 3000 ms.
                WinFormsMessageBox message = WinFormsMessageBoxManager.CreateMessageBox(GetTypeString());
                // With both flags set, a "do not show again" answer is saved under this command's
                // type string and later runs skip the dialog. The status-bar message below is
                // shown either way.
                message.AllowSaveResponse = true;
                message.UseSavedResponse = true;
                // The count is of created rows, which can differ from the number of source
                // features because of skips and multi-row inserts.
                message.Text = featuresToSelect.Count + " " + ResLibViewerStrings.Features_copied + ".";
                message.Icon = MessageBoxExIcon.Information;
                message.Caption = Text;
                message.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                message.ShowDialog();
                main.ShowMessage(featuresToSelect.Count + " " + ResLibViewerStrings.Features_copied + ".", 3000);
            }
            catch (Exception ex)
            {
                // Errors outside the per-feature handling are only logged; EndUpdate still runs
                // afterward.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.EndUpdate();
            }
        }
        #endregion
    }
}
