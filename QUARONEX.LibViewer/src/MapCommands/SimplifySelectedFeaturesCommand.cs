/*
 * Simplifies the geometries of the selected polyline or polygon features in the edited layer with
 * a Douglas-Peucker simplifier and a tolerance the user enters in meters. The tolerance is
 * converted to the map's units before use, and all edits run between BeginUpdate and EndUpdate.
 * Features whose simplified geometry comes back null are collected and, after asking the user,
 * deleted.
 */
namespace QUARONEX.LibViewer.MapCommands
{
    public class SimplifySelectedFeaturesCommand : ButtonBaseCommand
    {
        /// <summary>
        /// Static, so the last entered value is the default for every instance for the rest of the
        /// process.
        /// </summary>
        private static double tolerance = 1.0; // in meter

        public SimplifySelectedFeaturesCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Simplify, ResLibViewerImages.simplify, arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Enabled only while an edited layer is in an edit session and holds polygons or
            // polylines.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && (main.EditedFeatureLayer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polygon || main.EditedFeatureLayer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polyline);
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count == 0)
            {
                QUARONEX.LibGo.Helpers.MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_in_this_Layer, Text, QUARONEX.LibGo.Helpers.MessageBoxExButtons.OK, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Exclamation);
                return;
            }
            double mapToleranceM = tolerance;
            var f1 = new QUARONEX.LibGo.WinForms.Forms.GetNumberForm(ResLibViewerStrings.Simplify, ResLibViewerStrings.tolerance + " [m]", mapToleranceM, GetType().FullName);

            if (QUARONEX.LibGo.WinForms.GuiHelpers.ShowDialogEx(f1) == System.Windows.Forms.DialogResult.OK)
            {
                // The entry becomes the new default before the sign check, so a negative value
                // ends the command but is still remembered.
                mapToleranceM = tolerance = f1.number;
                if (mapToleranceM < 0)
                {
                    return;
                }

                if (main.SpatialReference != null)
                {
                    if (main.SpatialReference.IsGeographic())
                    {
                        // For example, 1 m becomes about 0.00000898 degrees. The notice that
                        // follows can be suppressed for good, since a saved response is both
                        // allowed and reused.
                        mapToleranceM /= 111319.49079327358; // = meters per degree at the Equator
                        var msgBox = QUARONEX.LibGo.WinForms.Helpers.WinFormsMessageBoxManager.CreateMessageBox(GetType() + "_" + ResLibViewerStrings.The_Size_m__is_converted_to_degrees);
                        msgBox.AllowSaveResponse = true;
                        msgBox.UseSavedResponse = true;
                        msgBox.Text = ResLibViewerStrings.The_Size_m__is_converted_to_degrees;
                        msgBox.Icon = QUARONEX.LibGo.Helpers.MessageBoxExIcon.Exclamation;
                        msgBox.Caption = Text;
                        msgBox.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
                        msgBox.ShowDialog();
                    }
                    else
                    {
                        // For example, if GetLinearUnits returns 0.3048, a tolerance of 1 m
                        // becomes about 3.28 units.
                        mapToleranceM /= main.SpatialReference.GetLinearUnits(); // for projected systems the tolerance must be given in the linear units of the projection
                    }
                }

                // Batching covers all geometry changes and the optional deletion; finally ensures
                // EndUpdate runs even when something throws.
                main.BeginUpdate();
                try
                {
                    main.FinishFeatureEditSketch();
                    var fsimp = new QUARONEX.LibGo.Vector.Helpers.DouglasPeuckerLineSimplifier(main.EditedFeatureLayer.ZAware);
                    // The selection is copied to an array, so rewriting geometries or deleting
                    // rows cannot change what the loop walks over.
                    QUARONEX.LibGo.Data.Feature.FeatureRow[] selected = main.EditedFeatureLayer.SelectedFeatures.ToArray();
                    if (selected.Length > 0)
                    {
                        var noGeometryFeatures = new System.Collections.Generic.List<QUARONEX.LibGo.Data.Feature.FeatureRow>();
                        foreach (QUARONEX.LibGo.Data.Feature.FeatureRow feature in selected)
                        {
                            try
                            {
                                // Rows that are deleted or detached are left alone.
                                if (feature.RowState != System.Data.DataRowState.Deleted && feature.RowState != System.Data.DataRowState.Detached)
                                {
                                    if (feature.Geometry != null)
                                    {
                                        QUARONEX.LibGo.Vector.DGeometry newGeometry = feature.Geometry.CreateGeneralized(mapToleranceM, fsimp);

                                        // A null result is not written back; the feature keeps its
                                        // old geometry and is gathered for the deletion question.
                                        if (newGeometry == null)
                                        {
                                            noGeometryFeatures.Add(feature);
                                        }
                                        else
                                        {
                                            feature.Geometry = newGeometry;
                                        }
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                // A failure on one feature is logged, and the loop moves on to the
                                // next.
                                QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex, "Could not simplify geometry of feature: " + feature);
                            }
                        }
                        if (noGeometryFeatures.Count > 0)
                        {
                            // Only a Yes answer deletes; with No the gathered features keep their
                            // original geometry.
                            if (QUARONEX.LibGo.Helpers.MessageBoxEx.Show(string.Format(ResLibViewerStrings._0__features_have_no_geometry__delete_those_features_, noGeometryFeatures.Count, string.Empty), ResLibViewerStrings.Simplify, QUARONEX.LibGo.Helpers.MessageBoxExButtons.YesNo, QUARONEX.LibGo.Helpers.MessageBoxExIcon.Question)==QUARONEX.LibGo.Helpers.MessageBoxExResult.Yes)
                                    main.EditedFeatureLayer.DeleteFeatures(noGeometryFeatures.ToArray());
                        }
                    }
                }
                finally
                {
                    main.EndUpdate();
                }
            }
        }
    }
}
