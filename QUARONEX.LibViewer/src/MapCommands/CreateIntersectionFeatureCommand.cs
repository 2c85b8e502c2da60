/*
 * Builds a new polygon from the overlap of exactly two selected features in the layer being
 * edited, and selects it. GetStatus limits the command to editable, non-Z-aware polygon layers
 * that allow new features. OnClick checks the selection count, then creates the feature while map
 * drawing is suspended, so the map redraws once afterwards.
 */
using System;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.MapTools;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapCommands
{
    public class CreateIntersectionFeatureCommand : ButtonBaseCommand
    {
        public CreateIntersectionFeatureCommand(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.CreateIntersection, ResLibViewerImages.intersect, arrangeable, _button, _menuItem, true, GlobalLicensing.ModuleNameCaseSensitive.AdvancedFeatureEditTools)
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        /// <summary>
        /// Narrows the base result, so the command is enabled only while the edited layer exists,
        /// is in edit mode, allows creating features, holds polygons and is not Z-aware.
        /// </summary>
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            enabled &= main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowCreateFeatures &&
                        main.EditedFeatureLayer.ShapeType == GeometryType.Polygon && !main.EditedFeatureLayer.ZAware;
        }

        public override void OnClick(object sender, EventArgs e)
        {
            // Precondition: the selection must hold exactly two features, because the intersection
            // is taken between features[0] and features[1]; one or three selected features both
            // end here with a warning.
            if (main.EditedFeatureLayer == null || main.EditedFeatureLayer.SelectedFeatures.Count != 2)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Exactly_two_features_have_to_be_selected_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                return;
            }

            // Paired with ResumeDrawing in the finally block, so drawing resumes even when
            // creating the feature throws.
            main.SuspendDrawing();
            try
            {
                var features = main.EditedFeatureLayer.SelectedFeatures.ToArray();
                var newFeature = BaseFeatureEditTool.CreateIntersectionFeature(main.EditedFeatureLayer, features[0], features[1]);
                // A null result is reported as an intersection that is not a polygon, and nothing
                // is selected.
                if (newFeature == null)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Intersection_Geometry_is_not_a_Polygon, ResLibViewerStrings.Create_Intersection, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                }
                else
                {
                    // Selects the newly created feature so that the result is visible to the user.
                    main.EditedFeatureLayer.SetFeatureSelection(true, false, newFeature);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed intersection shows no message to the user.
                GlobalLog.LogError(ex);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }
    }
}
