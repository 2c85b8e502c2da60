/*
 * Adds a point feature at the current GPS position to the layer being edited and fills known
 * attribute columns from the fix. GetStatus enables the command only for an editable point layer
 * that allows new features while the GPS device is active. OnClick rechecks the device, lets
 * PositionAggregationForm gather a position, creates the feature, and copies time, dilution
 * values, satellite count, coordinates, height and speed into whichever matching columns the table
 * has. Any exception during this goes to the global log instead of reaching the user.
 */
using System;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;


namespace QUARONEX.LibViewer.MapCommands
{
    public class AddGpsPointCommand : ButtonBaseCommand
    {
        public AddGpsPointCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem, params string[] requiredExtensions)
          : base(_main, ResLibViewerStrings.AddGPSPoint, ResLibViewerImages.GPS_Point, arrangeable, _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            // Every condition must hold; for example a line layer in edit mode with an active GPS
            // stays disabled because its shape type is not Point.
            enabled = enabled
                && main.EditedFeatureLayer != null
                && main.EditedFeatureLayer.Editing
                && main.EditedFeatureLayer.AllowCreateFeatures
                && main.EditedFeatureLayer.ShapeType == GeometryType.Point
                && main.GpsDevice.IsActive;
        }

        public override void OnClick(object sender, System.EventArgs e)
        {
            // The click can arrive after the button state was computed, so a missing edited layer
            // ends it silently.
            if (main.EditedFeatureLayer == null)
            {
                return;
            }

            try
            {
                // An inactive device shows a warning titled with the button text instead of
                // opening the dialog.
                if (main.GpsDevice.IsActive)
                {
                    GPS.PositionAggregationForm form = new GPS.PositionAggregationForm(main);
                    if (form.ShowDialogEx(main.Form) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Cancelling the dialog, or closing it without a position, adds nothing.
                        if (form.Position.HasValue)
                        {
                            var positionWgs84 = form.Position.Value;
                            var position = positionWgs84;
                            // When a ToWgs84Transform exists, only the Lon, Lat and Height columns
                            // below use the transformed value. The geometry keeps the dialog's
                            // position paired with the map's spatial reference.
                            if (main.ToWgs84Transform != null)
                            {
                                position = main.ToWgs84Transform.Transform3D(positionWgs84);
                            }

                            var lastSignal = form.LastSignal;

                            var feature = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
                            feature.Geometry = new DPoint(positionWgs84, main.SpatialReference);

                            // The time goes into the first existing column among GPSTime, GPS_Time
                            // and Date_Time, in that order of preference.
                            string dateFieldCandidate = null;
                            if (feature.Table.Columns.Contains("GPSTime"))
                            {
                                dateFieldCandidate = "GPSTime";
                            }
                            else if (feature.Table.Columns.Contains("GPS_Time"))
                            {
                                dateFieldCandidate = "GPS_Time";
                            }
                            else if (feature.Table.Columns.Contains("Date_Time"))
                            {
                                dateFieldCandidate = "Date_Time";
                            }

                            if (dateFieldCandidate != null)
                            {
                                // Only DateTime and string columns receive a time; a column of any
                                // other type is left unset.
                                if (feature.Table.Columns[dateFieldCandidate].DataType == typeof(DateTime))
                                {
                                    feature[dateFieldCandidate] = lastSignal.DateTime;
                                }

                                if (feature.Table.Columns[dateFieldCandidate].DataType == typeof(string))
                                {
                                    feature[dateFieldCandidate] = lastSignal.Str_datetime;
                                }
                            }

                            if (feature.Table.Columns.Contains("PDOP"))
                            {
                                // The aggregated maximum PDOP and HDOP are stored, converted to
                                // the column's own type with invariant culture. A value that
                                // cannot be converted throws, which ends the click through the
                                // catch below.
                                feature["PDOP"] = Convert.ChangeType(form.MaxPdop, feature.Table.Columns["PDOP"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (feature.Table.Columns.Contains("HDOP"))
                            {
                                feature["HDOP"] = Convert.ChangeType(form.MaxHdop, feature.Table.Columns["HDOP"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (feature.Table.Columns.Contains("Satellites"))
                            {
                                feature["Satellites"] = Convert.ChangeType(lastSignal.NumSatellites, feature.Table.Columns["Satellites"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (feature.Table.Columns.Contains("Lon"))
                            {
                                // Lon, Lat and Height take X, Y and Z of the position, which is
                                // transformed when a transform exists.
                                feature["Lon"] = System.Convert.ChangeType(position.X, feature.Table.Columns["Lon"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (feature.Table.Columns.Contains("Lat"))
                            {
                                feature["Lat"] = System.Convert.ChangeType(position.Y, feature.Table.Columns["Lat"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (feature.Table.Columns.Contains("Height"))
                            {
                                feature["Height"] = System.Convert.ChangeType(position.Z, feature.Table.Columns["Height"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            if (feature.Table.Columns.Contains("Speed"))
                            {
                                feature["Speed"] = System.Convert.ChangeType(lastSignal.Speed, feature.Table.Columns["Speed"].DataType, System.Globalization.CultureInfo.InvariantCulture);
                            }

                            // The new feature is passed to SetFeatureSelection before the
                            // attributes form may open for it.
                            main.EditedFeatureLayer.SetFeatureSelection(false, false, feature);

                            // The attributes form opens when the editing setting asks for it, or
                            // for this click alone when Alt is held.
                            if (main.FeatureEditingSettings.OpenFeatureAttributes || QUARONEX.LibGo.WinForms.Helpers.CurrentKeyState.IsAltPressed())
                            {
                                main.EditedFeatureLayer.ShowAttributesForm(feature);
                            }
                        }
                    }
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.GPS_offline_, Button.Text, MessageBoxExButtons.Ok, MessageBoxExIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }
    }
}
