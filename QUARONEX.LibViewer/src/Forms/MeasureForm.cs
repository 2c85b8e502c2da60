/*
 * Measures length or area either for the shape being drawn with the measure tool or for the
 * geometries of the features selected in all feature layers, and shows the results in read-only
 * boxes. Unit, mode and length-dimension choices sit in static fields, so they are shared by every
 * instance and restored each time the form is built. Control events lead to UpdateMeasurement,
 * which either measures the selection itself through SetMeasureGeometries or asks the tool to
 * refresh; SetMeasureGeometry is the public entry for a single geometry. The ignoreUIChanges flag
 * keeps handlers quiet while the constructor or code changes controls, and the change-event
 * subscription lasts from construction until the form has closed.
 */
using System.ComponentModel;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.SatelliteSceneSearch;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.Forms
{
    public partial class MeasureForm : Form
    {
        /// <summary>
        /// Static, so a later form opens with the units the user last picked; the combo handlers
        /// write these back on each valid selection.
        /// </summary>
        private static UnitLengthAbbr selectedLenUnit = UnitLengthAbbr.m;
        private static UnitAreaAbbr selectedAreaUnit = default(UnitAreaAbbr);
        private static UnitLengthAbbr selectedPeriUnit = UnitLengthAbbr.m;
        private static bool measuredArea = false;
        /// <summary>
        /// Encodes the length dimension: 0 direct, 1 horizontal, 2 vertical. The constructor treats
        /// any value other than 1 or 2 as direct.
        /// </summary>
        private static int measuredDimension = 1;

        private readonly MeasureTool measureTool;
        private readonly MapViewerManager main;
        /// <summary>
        /// Starts true so that events raised during InitializeComponent and the constructor's setup
        /// (Checked, DataSource, SelectedValue) return at once and cannot overwrite the static
        /// choices; the constructor clears it as its last setup step.
        /// </summary>
        private bool ignoreUIChanges = true;
        /// <summary>
        /// Last geometry passed to SetMeasureGeometry, read by the create-graphic button;
        /// UpdateMeasurement sets it to null in selection mode.
        /// </summary>
        private DGeometry measureGeometry;
        private bool isShowingMeasurementOfFeatureSelection;

        public MeasureForm(MeasureTool measureTool)
        {
            InitializeComponent();
            this.FixDpiScalingIssues();
            this.comboBox_lenUnit.DisplayMember = nameof(LocVal<object>.Name);
            this.comboBox_lenUnit.ValueMember = nameof(LocVal<object>.Value);
            this.comboBox_arUnit.DisplayMember = nameof(LocVal<object>.Name);
            this.comboBox_arUnit.ValueMember = nameof(LocVal<object>.Value);
            this.comboBox_periUnit.DisplayMember = nameof(LocVal<object>.Name);
            this.comboBox_periUnit.ValueMember = nameof(LocVal<object>.Value);

            this.measureTool = measureTool;
            this.main = measureTool.Main;

            // Starts disabled; Reset later enables whichever panel matches the checked mode.
            this.panel_area.Enabled = false;
            // Both mode radios sit directly on the form, so checking area here also unchecks
            // length.
            this.radioButton_area.Checked = measuredArea;

            if (measureTool.ShowAzimuthAsDip)
            {
                this.label_azimuth.Text = "Dip";
            }

            // The dimension must be restored before updateLenUnits, because that method picks the
            // unit list from the horizontal radio.
            if (measuredDimension == 1)
            {
                this.radioButton_horizontal.Checked = true;
            }
            else if (measuredDimension == 2)
            {
                this.radioButton_vertical.Checked = true;
            }
            else
            {
                this.radioButton_direct.Checked = true;
            }

            this.comboBox_arUnit.DataSource = LocalizedEnums.Default.GetEnumLocalization<UnitAreaAbbr>().GetLocVals();
            this.comboBox_periUnit.DataSource = LocalizedEnums.Default.GetEnumLocalization<UnitLengthAbbr>().GetLocVals();
            updateLenUnits();

            // Values are assigned after the DataSource is bound; the handlers are still ignored
            // here, so the static fields keep their values.
            this.comboBox_arUnit.SelectedValue = selectedAreaUnit;
            this.comboBox_lenUnit.SelectedValue = selectedLenUnit;
            this.comboBox_periUnit.SelectedValue = selectedPeriUnit;

            HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());

            // Removed again in OnFormClosed.
            this.main.ChangeEventSuspender.ChangesProcessedEvent += ChangeEventSuspender_ChangesProcessedEvent;

            this.ignoreUIChanges = false;
            // One forced pass through the mode handler applies the restored state: it clears the
            // result boxes, enables the matching panel, sets the button icon, tells the tool which
            // shape to draw, and measures.
            this.radioButton_CheckedChanged(null, null);
        }

        /// <summary>
        /// Horizontal length offers every length unit; vertical and direct offer only km, m and cm.
        /// Replacing the DataSource can change the selection and raise SelectedIndexChanged, so the
        /// dimension handler calls this with ignoreUIChanges set.
        /// </summary>
        private void updateLenUnits()
        {
            if (this.radioButton_horizontal.Checked)
            {
                this.comboBox_lenUnit.DataSource = LocalizedEnums.Default.GetEnumLocalization<UnitLengthAbbr>().GetLocVals();
            }
            else
            {
                this.comboBox_lenUnit.DataSource = LocalizedEnums.Default.GetEnumLocalization<UnitLengthAbbr>().GetSomeLocVals(UnitLengthAbbr.km, UnitLengthAbbr.m, UnitLengthAbbr.cm);
            }
        }

        /// <summary>
        /// Both mode radios are wired here, so one switch raises it for the radio being cleared and
        /// for the one being set; the body reads only current Checked states.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ignoreUIChanges) return;

            this.Reset();

            if (this.radioButton_area.Checked)
            {
                this.button_createGraphic.Image = ResLibViewerImages.GraphicsPolygonTool;
            }
            if (this.radioButton_length.Checked)
            {
                this.button_createGraphic.Image = ResLibViewerImages.GraphicsLineTool;
            }

            // Saving a graphic is allowed for area, and for length only in horizontal mode; for
            // example, length with vertical checked disables the button.
            this.button_createGraphic.Enabled = this.radioButton_area.Checked || (!this.radioButton_vertical.Checked && !this.radioButton_direct.Checked);
            measuredArea = radioButton_area.Checked;

            measureTool.SetShapeType(this.radioButton_area.Checked ? GeometryType.Polygon : GeometryType.Polyline);
            this.UpdateMeasurement();
        }

        /// <summary>
        /// Clears every result box and enables only the panel of the checked mode; the tool's
        /// drawing is left untouched, unlike buttonReset_Click.
        /// </summary>
        public void Reset()
        {
            this.textBox_area.Text = this.label_utmZone.Text = this.textBox_length.Text = this.textBox_periLength.Text = this.textBox_azimuth.Text = "";
            this.panel_area.Enabled = this.radioButton_area.Checked;
            this.panel_length.Enabled = this.radioButton_length.Checked;
        }

        /// <summary>
        /// Only a true value does anything; false leaves the radios as they are. Setting Checked
        /// raises the radio handlers, which remeasure unless ignoreUIChanges is set.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LengthDirect
        {
            get
            {
                return this.radioButton_length.Checked && this.radioButton_direct.Checked;
            }
            set
            {
                if (value)
                {
                    this.panel_length.Enabled = true;
                    this.radioButton_length.Checked = true;
                    this.radioButton_direct.Checked = true;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LengthVertical
        {
            get
            {
                return this.radioButton_length.Checked && this.radioButton_vertical.Checked;
            }
            set
            {
                if (value)
                {
                    this.panel_length.Enabled = true;
                    this.radioButton_length.Checked = true;
                    this.radioButton_vertical.Checked = true;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LengthHorizontal
        {
            get
            {
                return this.radioButton_length.Checked && this.radioButton_horizontal.Checked;
            }
            set
            {
                if (value)
                {
                    this.panel_length.Enabled = true;
                    this.radioButton_length.Checked = true;
                    this.radioButton_horizontal.Checked = true;
                }
            }
        }

        /// <summary>
        /// Read by ChangeEventSuspender_ChangesProcessedEvent to decide whether a selection change
        /// switches the form to the selection.
        /// </summary>
        public bool ReactOnFeatureSelection
        {
            get
            {
                return this.checkBox_FeatureSelection.Checked;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsShowingMeasurementOfFeatureSelection
        {
            get { return isShowingMeasurementOfFeatureSelection; }
            // Acts only on an actual change. Entering selection mode clears the tool's drawing,
            // and azimuth and reset are disabled because neither applies to selected features.
            set
            {
                if (value != isShowingMeasurementOfFeatureSelection)
                {
                    isShowingMeasurementOfFeatureSelection = value;

                    if (value)
                    {
                        this.measureTool.Reset();
                    }

                    this.label_azimuth.Enabled = !isShowingMeasurementOfFeatureSelection;
                    this.textBox_azimuth.Enabled = !isShowingMeasurementOfFeatureSelection;
                    this.label1.Enabled = !isShowingMeasurementOfFeatureSelection;
                    this.buttonReset.Enabled = !isShowingMeasurementOfFeatureSelection;
                }
            }
        }

        private void SetAzimuth(string azimuth)
        {
            this.textBox_azimuth.Text = azimuth;
        }

        /// <summary>
        /// Shows the azimuth (degrees clockwise from north) of the line's last segment; no line
        /// or one without a segment clears it.
        /// </summary>
        public void SetAzimuthLine(DLine? azimuthLine)
        {
            if (azimuthLine == null || azimuthLine.PointCount < 2)
            {
                this.SetAzimuth("");
                return;
            }
            // The last segment is the vector from the second-to-last point to the last; for points
            // (0,0), (3,4) the direction is (3,4). The result is shown with one decimal and a
            // degree sign.
            DVector2 direction = azimuthLine.Points[azimuthLine.PointCount - 1] - azimuthLine.Points[azimuthLine.PointCount - 2];
            this.SetAzimuth(QUARONEX.LibGo.Vector.Helpers.GeometryHelpers.GetAzimuth(direction).ToString("0.0") + "°");
        }

        /// <summary>
        /// The values arrive already measured for the static units, and the same units are passed
        /// on for formatting.
        /// </summary>
        private void SetAreaAndPerimeter(double area, double perimeter, string utmZone)
        {
            this.label_utmZone.Text = utmZone;
            this.textBox_area.Text = UnitHelpers.GetAreaString(area, selectedAreaUnit);
            this.textBox_periLength.Text = UnitHelpers.GetLengthString(perimeter, selectedPeriUnit);
        }

        private void SetLength(double length, string utmZone)
        {
            this.label_utmZone.Text = utmZone;
            this.textBox_length.Text = UnitHelpers.GetLengthString(length, selectedLenUnit);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The tool is told before the base class raises FormClosing.
            this.measureTool.OnFormClosing();

            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Unsubscribing here stops the manager from holding this form and calling into its
            // disposed controls after close.
            this.main.ChangeEventSuspender.ChangesProcessedEvent -= ChangeEventSuspender_ChangesProcessedEvent;
        }

        private void comboBox_lenUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ignoreUIChanges) return;

            // The type test skips a null or non-enum SelectedValue, such as one seen while the
            // list is rebound; only a real unit is stored and remeasured.
            if (this.comboBox_lenUnit.SelectedValue is UnitLengthAbbr unitVal)
            {
                UnitLengthAbbr unit = unitVal;
                selectedLenUnit = unit;
                this.UpdateMeasurement();
            }
        }

        private void comboBox_periUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ignoreUIChanges) return;

            if (this.comboBox_periUnit.SelectedValue is UnitLengthAbbr unitVal)
            {
                UnitLengthAbbr unit = unitVal;
                selectedPeriUnit = unit;
                this.UpdateMeasurement();
            }
        }

        private void comboBox_arUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ignoreUIChanges) return;

            if (this.comboBox_arUnit.SelectedValue is UnitAreaAbbr unitVal)
            {
                UnitAreaAbbr unit = unitVal;
                selectedAreaUnit = unit;
                this.UpdateMeasurement();
            }
        }

        /// <summary>
        /// In selection mode the selected features are inserted by the command and the form's own
        /// geometry is ignored. Otherwise DMultiPolygon is tested before DPolyline; an empty
        /// suggested name creates nothing, and a null or other geometry gets the
        /// not-enough-vertices message.
        /// </summary>
        private void button_createGraphic_Click(object sender, EventArgs e)
        {
            if (this.IsShowingMeasurementOfFeatureSelection)
            {
                InsertSelectedFeaturesToGraphicsCommand.InsertSelectedFeaturesAsGraphics(this.main);
                return;
            }

            if (this.measureGeometry is DMultiPolygon measurePolygon)
            {
                string lname = ResLibViewerStrings.MeasurePolygon;
                lname = this.main.SuggestLayerName(lname, true);
                if (!string.IsNullOrEmpty(lname))
                {
                    PolygonLayer polyLayer = new PolygonLayer(main, lname, measurePolygon, main.GraphicsSymbology.PolygonSymbology.Create());
                    this.main.AddGraphicsLayers(polyLayer);
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Created_new_0_, lname), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                }
            }
            else if (this.measureGeometry is DPolyline measurePolyline)
            {
                string lname = ResLibViewerStrings.MeasureLine;
                lname = this.main.SuggestLayerName(lname, true);
                if (!string.IsNullOrEmpty(lname))
                {
                    PolylineLayer polyLayer = new PolylineLayer(main, lname, measurePolyline, main.GraphicsSymbology.LineSymbology.Create());
                    this.main.AddGraphicsLayers(polyLayer);
                    MessageBoxEx.Show(string.Format(ResLibViewerStrings.Created_new_0_, lname), this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
                }
            }
            else
            {
                MessageBoxEx.Show(ResLibViewerStrings.Not_enough_vertices_yet_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
            }
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            // Cancel is set before Close so that a caller using ShowDialog receives it.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Like the mode radios, the three dimension radios share this handler, so one switch
        /// raises it twice; each pass reads only the current Checked states.
        /// </summary>
        private void radioButton_dimension_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ignoreUIChanges) return;

            this.UpdateMeasurement();

            if (this.radioButton_direct.Checked)
            {
                measuredDimension = 0;
            }
            else if (this.radioButton_horizontal.Checked)
            {
                measuredDimension = 1;
            }
            else if (this.radioButton_vertical.Checked)
            {
                measuredDimension = 2;
            }

            // Vertical and direct lists hold only km, m and cm, so a non-metric unit falls back to
            // m; for example, switching to vertical with a non-metric unit stored leaves m
            // selected.
            if (measuredDimension != 1)
            {
                if (!selectedLenUnit.IsMetricMeasure())
                {
                    selectedLenUnit = UnitLengthAbbr.m;
                }
            }

            // The flag stops the list rebinding from raising the unit handler and overwriting
            // selectedLenUnit; finally restores it even if binding throws.
            this.ignoreUIChanges = true;
            try
            {
                this.updateLenUnits();
                this.comboBox_lenUnit.SelectedValue = selectedLenUnit;
            }
            finally
            {
                this.ignoreUIChanges = false;
            }

            this.button_createGraphic.Enabled = this.radioButton_area.Checked || (!this.radioButton_vertical.Checked && !this.radioButton_direct.Checked);
        }

        /// <summary>
        /// Clears both the tool's drawn shape and this form's result boxes.
        /// </summary>
        private void buttonReset_Click(object sender, EventArgs e)
        {
            this.measureTool.Reset();
            this.Reset();
        }

        private void checkBox_FeatureSelection_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ignoreUIChanges) return;

            // Unchecking leaves selection mode, and UpdateMeasurement then goes back to the tool.
            this.IsShowingMeasurementOfFeatureSelection = this.checkBox_FeatureSelection.Checked;
            this.UpdateMeasurement();
        }

        private void ChangeEventSuspender_ChangesProcessedEvent(CollectableChanges[] changesArr)
        {
            // With the checkbox on, any selection change switches to the selection. Geometry edits
            // only remeasure when the selection is already shown; a selection change with the
            // checkbox off does nothing.
            if (this.ReactOnFeatureSelection && changesArr.OfType<FeatureLayerChanges>().Any(changes => changes.HasFlag(FeatureLayerChangeFlags.SelectionChanged)))
            {
                this.IsShowingMeasurementOfFeatureSelection = true;
                this.UpdateMeasurement();
            }
            else if (this.IsShowingMeasurementOfFeatureSelection && changesArr.OfType<FeatureLayerChanges>().Any(changes => changes.HasFlag(FeatureLayerChangeFlags.GeometryChanged)))
            {
                this.UpdateMeasurement();
            }
        }

        public void SetMeasureGeometry(DGeometry _measureGeometry)
        {
            this.measureGeometry = _measureGeometry;
            // A null geometry is skipped inside the loop, which gives zero totals and an empty
            // description.
            this.SetMeasureGeometries(new[] { this.measureGeometry });
        }

        /// <summary>
        /// Measures each geometry and sums the results: area as magnitudes and length as given. In
        /// area mode the length total is the perimeter, so the perimeter unit chooses the length
        /// path.
        /// </summary>
        private void SetMeasureGeometries(IEnumerable<DGeometry> geometries)
        {
            UsedMeasureSpatRefs usedSpatRefs = new UsedMeasureSpatRefs();

            bool measureArea = this.radioButton_area.Checked;

            UnitAreaAbbr areaUnit = selectedAreaUnit;
            UnitLengthAbbr lenUnit = measureArea ? selectedPeriUnit : selectedLenUnit;

            // True until the first failure; later failures in the same call are swallowed without
            // logging or a message.
            bool reprojectionException = true;
            double totalArea = 0.0;
            double totalLength = 0.0;
            bool hasResults = false;
            foreach (DGeometry geometry in geometries)
            {
                try
                {
                    if (geometry == null) continue;
                    bool lengthDirect = this.LengthDirect;
                    DGeometry geom = geometry;
                    // A geometry without a spatial reference takes the map's; if the map has none
                    // either, the WGS84 pass below is skipped.
                    if (geometry.SpatRef == null && this.main.SpatialReference != null)
                    {
                        geom = geometry.CreateAdjusted(this.main.SpatialReference, geometry.IsZAware);
                    }

                    double? area = null;
                    double? length = null;

                    // The ellipsoidal pass runs when either requested unit is metric and fills
                    // both outputs.
                    if ((measureArea && areaUnit.IsMetricMeasure()) || lenUnit.IsMetricMeasure())
                    {
                        EllipsoidalMeasurements.GetMeasures(geom, out area, out length, lengthDirect, true, out var usedSpatRefs2);
                        usedSpatRefs.Add(usedSpatRefs2);
                    }

                    // A non-metric unit is measured on WGS84 geographic coordinates and overwrites
                    // only that output. For example, with a metric area and a non-metric
                    // perimeter, the ellipsoidal area is kept and its length is replaced.
                    if (geom.SpatRef != null)
                    {
                        // additional measure by planar wgs84 coordinates

                        if ((measureArea && !areaUnit.IsMetricMeasure()) || !lenUnit.IsMetricMeasure())
                        {
                            // Reproject to geographic, if necessary
                            if (!geom.SpatRef.IsGeographic())
                            {
                                geom = geom.Reproject(SpatRefHelpers.GcsWgs84);
                            }

                            if (measureArea && !areaUnit.IsMetricMeasure())
                            {
                                area = geom.Area();
                            }

                            if (!lenUnit.IsMetricMeasure())
                            {
                                length = geom.Length();
                            }

                            usedSpatRefs.Add(new UsedMeasureSpatRefs(SpatRefHelpers.GcsWgs84));
                        }
                    }

                    // Vertical length is the Z extent of the original, unreprojected geometry and
                    // replaces any length above; for example, MinZ 10 and MaxZ 35 give 25.
                    if (this.LengthVertical)
                    {
                        length = geometry.MaxZ - geometry.MinZ;
                    }

                    // A geometry with neither value adds nothing and does not count as a result.
                    if (area == null && length == null)
                    {
                        continue;
                    }

                    hasResults = true;

                    // Math.Abs adds area as a magnitude, whatever the sign of the measured value.
                    if (area != null) totalArea += Math.Abs(area.Value);
                    if (length != null) totalLength += length.Value;
                }
                catch (Exception ex)
                {
                    if (reprojectionException)
                    {
                        reprojectionException = false;
                        GlobalLog.LogWarning(ex);
                        string message = ex.Message;
                        if (ex.InnerException != null)
                        {
                            message += " " + ex.InnerException.Message;
                        }
                        this.main.ShowMessage(message, 2000);
                    }
                }
            }

            // The description of the spatial references used is shown only when at least one
            // geometry produced a value.
            string utmDesc = hasResults ? (usedSpatRefs ?? new UsedMeasureSpatRefs()).GetDescription(this.main.SpatialReference) : string.Empty;

            if (measureArea)
            {
                this.SetAreaAndPerimeter(totalArea, totalLength, utmDesc);
            }
            else
            {
                this.SetLength(totalLength, utmDesc);
            }
        }

        /// <summary>
        /// Drawing is suspended for the whole update and resumed in finally; errors are logged, not
        /// thrown, so a failed measurement leaves the form usable.
        /// </summary>
        private void UpdateMeasurement()
        {
            this.main.SuspendDrawing();
            try
            {
                if (this.IsShowingMeasurementOfFeatureSelection)
                {
                    // In selection mode the drawn geometry is dropped and the azimuth cleared,
                    // because the selected features of all feature layers are measured together.
                    this.measureGeometry = null;
                    this.SetAzimuth("");

                    this.SetMeasureGeometries(this.main.FeatureLayers
                        .SelectMany(l => l.SelectedFeatures)
                        .Select(f => f.Geometry));
                }
                else
                {
                    measureTool.UpdateMeasureGeometry();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.main.ResumeDrawing();
            }
        }
    }
}
