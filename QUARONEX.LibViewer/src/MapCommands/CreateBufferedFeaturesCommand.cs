/*
 * Buffers every selected feature that has a geometry, across all feature layers, by a distance the
 * user enters in metres. Each result is added to the edited polygon layer as a new feature with
 * the source's attributes, and the new features are then selected. The distance is converted to
 * degrees or to the map's linear unit before buffering. It is also remembered for the next use. An
 * outlines-only option buffers a polygon's boundary instead of its area.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>Feature editing command: Creates buffer features out of selected features</summary>
    public class CreateBufferedFeaturesCommand : ButtonBaseCommand
    {
        public CreateBufferedFeaturesCommand(MapViewerManager _main, bool arrangeable,
                                             ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Create_buffered, ResLibViewerImages.BufferNew, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        #region IBasicControl

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            //not for Z-Aware EditedFeatureLayer
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing
                       && main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon
                       && !main.EditedFeatureLayer.ZAware;
        }

        /// <summary>
        /// Static, so the last entered distance is shared by all instances and offered as the
        /// default next time; it starts at 100 m.
        /// </summary>
        static double distance = 100;

        public override void OnClick(object sender, EventArgs e)
        {
            // The warning appears only when the edited layer has no selection and no selected
            // feature in any layer has a geometry. A selection in other layers alone is enough to
            // continue.
            if ((main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0) &&
                main.FeatureLayers.SelectMany(layer => layer.SelectedFeatures).All(f => f.Geometry == null))
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                return;
            }
            GetNumberForm form;
            // The outlines-only choice is offered only when the edited layer holds multipolygons.
            if (main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon)
            {
                form = new GetNumberForm(ResLibViewerStrings.Create_buffered,
                                       ResLibViewerStrings.Distance + " [" + ResLibGoStrings.m + "]", distance,
                                       ResLibViewerStrings.OutlinesOnly, false, GetType().FullName);
            }
            else
            {
                form = new GetNumberForm(ResLibViewerStrings.Create_buffered,
                                       ResLibViewerStrings.Distance + " [" + ResLibGoStrings.m + "]", distance,
                                       GetType().FullName);
            }
            if (form.ShowDialogEx() != DialogResult.OK)
            {
                return;
            }
            // The entered value becomes the next default before any unit conversion. Only zero is
            // rejected; negative values go through to the buffer.
            double size = distance = form.number;

            bool asOutlines = form.option;
            if (size == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, ResLibViewerStrings.Create_buffered, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }
            if (main.SpatialReference != null)
            {
                if (main.SpatialReference.IsGeographic())
                {
                    // For geographic maps the metres are divided by the length of one degree at
                    // the equator. For example, 100 m becomes about 0.000898 degrees. A notice is
                    // shown, and its saved-response key lets "do not show again" be remembered.
                    size = size / 111319.49079327358; // result is in degrees

                    WinFormsMessageBox response = WinFormsMessageBoxManager.CreateMessageBox(GetType()?.ToString() + "_" + ResLibViewerStrings.The_Size_m__is_converted_to_degrees);
                    response.AllowSaveResponse = true;
                    response.UseSavedResponse = true;
                    response.Text = ResLibViewerStrings.The_Size_m__is_converted_to_degrees;
                    response.Icon = MessageBoxExIcon.Information;
                    response.Caption = Text;
                    response.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                    response.ShowDialog();
                }
                else
                {
                    // For projected maps the metres are divided by the unit's length in metres;
                    // with feet (0.3048), 100 m becomes about 328.08.
                    size /= main.SpatialReference.GetLinearUnits();
                }
            }
            main.BeginUpdate();
            try
            {
                main.FinishFeatureEditSketch();
                List<FeatureRow> createdFeatures = new List<FeatureRow>();

                // The list is taken before any feature is created, so new features added to the
                // edited layer are not buffered again in this run.
                foreach (var feature in main.FeatureLayers.SelectMany(layer => layer.SelectedFeatures).Where(f => f.Geometry != null).ToList())
                {
                    try
                    {
                        if (feature.RowState != DataRowState.Deleted && feature.RowState != DataRowState.Detached && feature.Geometry != null)
                        {
                            DGeometry geometry;
                            // Buffering the boundary as a polyline gives a band along both sides
                            // of the outline rather than a grown filled polygon.
                            if (asOutlines && feature.Geometry is DMultiPolygon mp)
                            {
                                geometry = mp.ToPolyline(false, false);
                            }
                            else
                            {
                                geometry = feature.Geometry;
                            }
                            // Only the polygon parts of the buffer are kept; a null result creates
                            // no feature.
                            DMultiPolygon newGeometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(geometry, size, 8, GeoOpCheckMode.Default));
                            if (newGeometry != null)
                            {
                                FeatureRow newFeature = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
                                FeatureTableHelpers.CopyAttributes(feature, newFeature);
                                newFeature.Geometry = newGeometry;
                                createdFeatures.Add(newFeature);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing feature is logged and skipped, and the rest are still
                        // buffered.
                        GlobalLog.LogError(ex, "Could not buffer geometry of feature: " + feature);
                    }
                }

                // The selection is replaced by the newly created features only.
                main.EditedFeatureLayer.SetFeatureSelection(false, false, createdFeatures);
            }
            finally
            {
                main.EndUpdate();
            }
        }
        #endregion
    }
}
