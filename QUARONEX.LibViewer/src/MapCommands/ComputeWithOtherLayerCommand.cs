/*
 * Base for commands that change selected features of the edited layer using a geometry computed
 * against polygons selected in other layers. GetStatus enables the command only for an editable,
 * non Z-aware polygon or polyline layer that allows deletion. OnClick collects the selected
 * polygons of every other multipolygon layer, unions them, and hands each selected feature's
 * geometry plus that union to the subclass's Compute. Results either overwrite the features in
 * place or, with Alt held, become new features with copied attributes. The results are then
 * reselected. Drawing is suspended and updates are batched around the whole operation.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>A generic geometric computation command that uses overlayig multipolygons of the
    /// other layers' selected features</summary>
    public abstract class ComputeWithOtherLayerCommand : ButtonBaseCommand
    {
        protected ComputeWithOtherLayerCommand(MapViewerManager _main, string name, Image icon,
                                               bool arrangeable, ToolStripItem _button,
                                               ToolStripMenuItem _menuItem, bool alsoWorksIn3D,
                                               params string[] requiredExtensions)
            : base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, requiredExtensions)
        { }

        #region IBasicControl

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Deletion must be allowed because in-place mode can offer to delete features whose
            // computed geometry is empty.
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing
                     && main.EditedFeatureLayer.AllowDeleteFeatures
                     && (main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon
                        || main.EditedFeatureLayer.ShapeType == GeometryType.Polyline)
                     && !main.EditedFeatureLayer.ZAware;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            if (main.EditedFeatureLayer == null)
            {
                return;
            }
            if (main.EditedFeatureLayer.SelectedFeatures.Count == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            else
            {
                // Alt held at click time selects copy mode. In that mode only non-empty results
                // become new features and the originals stay untouched. Otherwise each selected
                // geometry is overwritten in place.
                bool createSelectedRemaining = CurrentKeyState.IsAltPressed();

                // ResumeDrawing sits in the outer finally, so drawing resumes even after the early
                // return when no other polygons are found.
                main.SuspendDrawing();
                try
                {
                    List<DSinglePolygon> otherPolygons = new List<DSinglePolygon>();
                    // Only multipolygon layers other than the edited one contribute. Selected
                    // features whose geometry is not a DMultiPolygon are skipped, and only their
                    // single polygons are gathered, to be unioned below.
                    foreach (var layer in main.EnumerateLayers<FeatureLayer>())
                    {
                        if (layer.ShapeType == GeometryType.MultiPolygon && layer != main.EditedFeatureLayer)
                        {
                            foreach (var feature in layer.SelectedFeatures)
                            {
                                DMultiPolygon mp = feature.Geometry as DMultiPolygon;
                                if (mp != null)
                                {
                                    otherPolygons.AddRange(mp.Polygons);
                                }
                            }
                        }
                    }
                    if (otherPolygons.Count > 0)
                    {
                        main.FinishFeatureEditSketch();
                        main.BeginUpdate();
                        try
                        {
                            // All gathered polygons are merged into one multipolygon. For example,
                            // two overlapping squares selected in different layers become a single
                            // outline, so Compute runs once per feature against the combined area.
                            DMultiPolygon otherPolygon = GeometryOperator.ComputeUnionCascaded(otherPolygons, GeoOpCheckMode.Validate);

                            List<FeatureRow> createdFeatures = new List<FeatureRow>();
                            List<FeatureRow> remainingFeatures = new List<FeatureRow>();
                            // Iterating a copy of the selection keeps the loop independent of
                            // features created or changed inside it.
                            foreach (FeatureRow feature in main.EditedFeatureLayer.SelectedFeatures.ToArray())
                            {
                                if (feature.Geometry == null)
                                {
                                    continue;
                                }
                                try
                                {
                                    // Compute's result is reduced by GetComponents to the layer's
                                    // shape type; a null here means the feature has no result.
                                    DGeometry computedGeometry = DGeometry.GetComponents(main.EditedFeatureLayer.ShapeType, Compute(feature.Geometry, otherPolygon));
                                    if (createSelectedRemaining)
                                    {
                                        if (computedGeometry != null)
                                        {
                                            FeatureRow newFeature = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
                                            FeatureTableHelpers.CopyAttributes(feature, newFeature);
                                            newFeature.Geometry = computedGeometry;
                                            createdFeatures.Add(newFeature);
                                        }
                                    }
                                    else
                                    {
                                        // In place, every processed feature is reselected, even
                                        // one whose geometry became null. Such features are also
                                        // remembered so their deletion can be offered.
                                        createdFeatures.Add(feature);
                                        feature.Geometry = computedGeometry;
                                        if (computedGeometry == null)
                                        {
                                            remainingFeatures.Add(feature);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure is logged and the loop continues; that feature
                                    // keeps its old geometry and is not reselected.
                                    GlobalLog.LogError(ex, "Could not complete the geometry operation");
                                }
                            }

                            // Only copy mode reports finding nothing; in-place mode always goes on
                            // to reselect.
                            if (createSelectedRemaining && createdFeatures.Count == 0)
                            {
                                MessageBoxEx.Show(ResLibViewerStrings.No_overlaps_found_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                            }
                            else
                            {
                                if (remainingFeatures.Count > 0)
                                {
                                    // Declining leaves the features in the layer with no geometry.
                                    if (MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_have_no_geometry__delete_those_features_, remainingFeatures.Count, string.Empty),
                                                          Text, MessageBoxExButtons.YesNo, MessageBoxExIcon.Question) == MessageBoxExResult.Yes)
                                    {
                                        main.EditedFeatureLayer.DeleteFeatures(remainingFeatures.ToArray());
                                    }
                                }
                                main.EditedFeatureLayer.SetFeatureSelection(false, false, createdFeatures.ToArray());
                            }
                        }
                        finally
                        {
                            // EndUpdate in finally balances BeginUpdate even when a message box or
                            // a deletion throws.
                            main.EndUpdate();
                        }
                    }
                    else
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_,
                                     Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Errors outside the per-feature loop, such as a failed union, are logged and
                    // not rethrown.
                    GlobalLog.LogError(ex);
                }
                finally
                {
                    main.ResumeDrawing();
                }
            }
        }

        #endregion

        /// <summary>
        /// Subclasses return the geometry to keep for a feature given the union of the other
        /// layers' polygons; null means the feature ends up with no geometry.
        /// </summary>
        protected abstract DGeometry Compute(DGeometry geometry, DMultiPolygon otherPolygon);
    }
}
