/*
 * Inserts extra vertices into the selected polylines and polygons of the edited layer at a spacing
 * the user enters in metres. The spacing is remembered in a static field across clicks and
 * converted to degrees for geographic maps. All changes run as a single undo operation while
 * drawing and updates are suspended. If the user cancels the progress, the operation is undone and
 * its redo cleared, so the features go back to how they were.
 */
using QUARONEX.LibGo.WinForms;
using System;
using System.Data;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Forms;

namespace QUARONEX.LibViewer.MapCommands
{
    /// <summary>
    /// Command for densifying the selected features.
    /// </summary>
    public class DensifySelectedFeaturesCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Static, so every instance shares the last entered distance; 0 means no value has been
        /// set yet.
        /// </summary>
        static double distance;
        public DensifySelectedFeaturesCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.Densify, ResLibViewerImages.Densify, arrangeable, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.AdvancedFeatureEditTools)
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        /// <summary>
        /// Enabled only while a polyline or polygon layer is being edited.
        /// </summary>
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing &&
                        (main.EditedFeatureLayer.ShapeType == GeometryType.Polyline || main.EditedFeatureLayer.ShapeType == GeometryType.Polygon);
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // With no edited layer or an empty selection, a warning is shown and nothing happens.
            if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // First default: one hundredth of the layer extent width, rounded by GetNiceNumber;
            // for example, a width of 12 340 gives 123.4 before rounding.
            if (distance == 0)
            {
                var ext = main.EditedFeatureLayer.GetMapExtent();
                distance = MiscHelpers.GetNiceNumber(ext.Width / 100.0);
            }

            // The prompt is in metres and is keyed by the command's full type name.
            var fr = new GetNumberForm(ResLibViewerStrings.Densify, ResLibViewerStrings.Distance + " [" + ResLibGoStrings.m + "]", distance, GetType().FullName);
            if (fr.ShowDialogEx() != DialogResult.OK)
                return;

            // The input is stored as the next default before it is checked; zero passes the check
            // and only negative values are rejected.
            var dist = distance = fr.number;
            if (dist < 0)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, ResLibViewerStrings.Densify, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }

            // For geographic references, metres become degrees at 111 319.49 m per degree; for
            // example, 1 000 m becomes about 0.00898°.
            if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
                dist = dist / 111319.49079327358;

            // The three begin calls are undone in reverse order by EndUpdate, StopOperation and
            // ResumeDrawing in the inner finally.
            var cancel = false;
            main.SuspendDrawing();
            main.UndoRedoManager.StartOperation();
            main.BeginUpdate();
            try
            {
                // Finishes any open edit sketch before the selection is copied.
                main.FinishFeatureEditSketch();
                // Taken as an array snapshot, because geometries are replaced while the loop runs.
                var features = main.EditedFeatureLayer.SelectedFeatures.ToArray();
                try
                {
                    if (features.Length > 0)
                    {
                        using var pi = ProcessInfo.Create(out var info, Text);
                        using (var pbc = info.Pbc?.Create(Text))
                            foreach (var featureRow in features)
                            {
                                try
                                {
                                    // Deleted or detached rows and rows without geometry are
                                    // skipped, but they still count toward progress.
                                    if (featureRow.RowState != DataRowState.Deleted && featureRow.RowState != DataRowState.Detached && featureRow.Geometry != null)
                                    {
                                        // Only DPolyline and DMultiPolygon geometries are
                                        // replaced; any other geometry type is left unchanged.
                                        if (featureRow.Geometry is DPolyline polyline)
                                            featureRow.Geometry = polyline.CreateDensifiedPolyline(dist);
                                        else if (featureRow.Geometry is DMultiPolygon multiPolygon)
                                            featureRow.Geometry = multiPolygon.CreateDensifiedMultiPolygon(dist);
                                    }

                                    // Each feature adds 1/n of the progress; a cancel is checked
                                    // after each one, so at most one more feature is changed after
                                    // the request.
                                    pbc.IncrementProgress(1.0 / features.Length);
                                    if (info.Canceled)
                                        break;
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one feature is logged to the process info and
                                    // the loop goes on with the next.
                                    info.LogError(ex, "Could not densify geometry of feature: " + featureRow);
                                }
                            }

                        // Read after the loop, so a cancel during the last feature still triggers
                        // the undo below.
                        cancel = info.Canceled;
                    }
                }
                finally
                {
                    main.EndUpdate();
                    // The undo runs only when the operation was cancelled and StopOperation
                    // returned true; the redo is then cleared so the partial densify can't be
                    // reapplied.
                    var op = main.UndoRedoManager.StopOperation();
                    if (cancel && op)
                    {
                        main.UndoOperation();
                        main.UndoRedoManager.ClearRedos();
                    }

                    main.ResumeDrawing();
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-feature loop, such as one while finishing the sketch, are
                // logged only.
                GlobalLog.LogError(ex);
            }
        }
    }
}
