/*
 * Lets the user sketch a line and writes its bearing from geographic north into a numeric
 * attribute of the one selected feature of the edited layer. A right click before any sketch step
 * selects a feature at the click point instead of starting a line. Other clicks go to the base
 * line tool, which calls GeometrySketched once the line is done. The target column starts as AOO
 * and keeps any column the user picks for later sketches. Shift and Control held when the line is
 * finished change how the angle is folded and force the column prompt.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class FillAngleAttributeTool : LineTool
    {
        #region members

        private Cursor mapCursor;

        /// <summary>
        /// Column that receives the angle; replaced by the user's choice from the prompt and kept
        /// for later sketches while this tool instance lives.
        /// </summary>
        private string AngleField = "AOO";

        #endregion members

        public FillAngleAttributeTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.Fill_Angle_Attribute, ResLibViewerImages.fill_angle_attribute,
                arrangeable, _button, _menuItem, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, null,
                "AdvancedFeatureEditTools")
        {
        }

        #region ITool Members

        public override Cursor MapCursor
        {
            get
            {
                // The cursor is built once from embedded resource bytes and cached for every later
                // request.
                if (mapCursor == null)
                {
                    mapCursor = new Cursor(new MemoryStream(ResLibViewerCursors.MeasureAngleCursor));
                }
                return mapCursor;
            }
        }

        public override bool AllowKeyShortCut
        {
            get { return true; }
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // A right click selects only before any sketch step exists; once a line has begun,
            // right clicks go to the base tool.
            if (e.Button == MouseButtons.Right && main.EditedFeatureLayer != null && sketch.StepCount == 0)
            {  //feature selection
                var layer = main.EditedFeatureLayer;
                // With multi-cursor display the combined layer check states decide which layers
                // take part, otherwise the states of this map control.
                var current = main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
                layer.SelectFeatures(current, mapControl.MapInfo, mapControl.MapInfo.PixelToMap(e.X, e.Y), main.FeatureEditingSettings.SnapDistPixel, false, false);
            }
            else
            {
                base.OnMouseDown(mapControl, e);
            }
        }

        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                base.GeometrySketched(geometry);
                // Read before any dialog opens, so the Shift state at the moment the line is
                // finished decides the folding below.
                var reverse = !CurrentKeyState.IsShiftPressed();
                DPolyline poly = geometry as DPolyline;
                if (poly != null && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing)
                {
                    var field = main.EditedFeatureLayer.FeatureTable.Columns[AngleField];
                    // The prompt appears when the layer has no column of the current name or when
                    // Control is held, and it lists only numeric columns the layer allows to be
                    // edited by hand.
                    if (field == null || CurrentKeyState.IsControlPressed())
                    {
                        var fields = main.EditedFeatureLayer.Columns.Where(c => c.DataType.IsNumber() && main.EditedFeatureLayer.AllowManualEditing(c.Ordinal)).Select(c => c.ColumnName).ToList();
                        var s = GuiHelpers.GetUserStringFromComboBox(this.Text, fields, -1, true, this.GetType().FullName);
                        // A blank choice, as from a cancelled prompt, ends the method without
                        // writing anything.
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            AngleField = s;
                            field = main.EditedFeatureLayer.FeatureTable.Columns[AngleField];
                        }
                        else
                        {
                            return;
                        }
                    }

                    // Exactly one selected feature is required; zero or several show a warning and
                    // leave all values unchanged.
                    if (main.EditedFeatureLayer.SelectedFeatures.Count == 0)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.No_features_selected_, Text, icon: MessageBoxExIcon.Warning);
                        return;
                    }

                    if (main.EditedFeatureLayer.SelectedFeatures.Count > 1)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Too_many_features_selected_, Text, icon: MessageBoxExIcon.Warning);
                        return;
                    }


                    // Only the first segment of the sketched polyline counts, from its start point
                    // to its end point, in the polyline's spatial reference.
                    var angle = SpatRefHelpers.GetAngleToGeographicNorth(poly.Lines[0].StartPoint, poly.Lines[0].EndPoint, poly.SpatRef);
                    // Without Shift, bearings above 180 are folded back by half a turn, e.g. 250
                    // becomes 70 while 120 stays 120; with Shift the full value is kept.
                    if (reverse && angle > 180)
                    {
                        angle -= 180;
                    }
                    foreach (FeatureRow feat in main.EditedFeatureLayer.SelectedFeatures)
                    {
                        // The stored value is rounded to a whole number while the message below
                        // shows the unrounded angle, e.g. 70.4 is written as 70 but shown as 70.4.
                        feat[field] = Math.Round(angle);
                    }
                    main.ShowMessage(string.Format("{0} = {1}", AngleField, angle), 2000);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the prompt or the attribute write, is logged
                // instead of reaching the map control.
                GlobalLog.LogError(ex);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // On top of the base conditions, the tool is enabled only while some layer is being
            // edited.
            enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing;
        }

        #endregion ITool Members
    }
}
