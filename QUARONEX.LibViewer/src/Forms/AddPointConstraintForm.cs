/*
 * Lets the user place the next sketch point by typing values, either as an absolute x/y position
 * or as a length and angle from the last point. The entries are kept in static fields, so the next
 * instance of the dialog opens with the previous values. When the input is complete, a point is
 * added through the sketch tool; when only one value is given, a matching constraint is set on the
 * tool instead. While the sketch has no points, only position input is offered.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.AddPointConstraints;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.MapTools;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class AddPointConstraintForm : Form
    {
        #region Static Fields

        /// <summary>
        /// These static fields are shared by all instances; a null value shows as an empty box,
        /// because a null nullable's ToString returns "".
        /// </summary>
        private static bool positionMode;
        private static double? x;
        private static double? y;
        private static double? length;
        private static double? angle;
        private static bool relativeAngle;

        #endregion

        #region Fields

        private readonly BaseSketchTool sketchTool;
        private readonly DrawMapInfo mapInfo;

        /// <summary>
        /// Set only when a point is added directly; when only a constraint is set, the field keeps
        /// its default.
        /// </summary>
        public DVector2 Vector;

        #endregion

        #region Constructors

        public AddPointConstraintForm(BaseSketchTool sketchTool, DrawMapInfo mapInfo)
        {
            this.sketchTool = sketchTool;
            this.mapInfo = mapInfo;
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            textBox_length.Text = length.ToString();
            textBox_angle.Text = angle.ToString();
            textBox_x.Text = x.ToString();
            textBox_y.Text = y.ToString();

            // A relative angle is measured against the last segment, so at least two existing
            // points are needed.
            checkBox_relative.Checked = relativeAngle && sketchTool.sketch.StepCount >= 2;
            checkBox_relative.Enabled = sketchTool.sketch.StepCount >= 2;

            if (sketchTool.sketch.StepCount > 0 && !positionMode)
            {
                radioButtonLengthAngle.Checked = true;
            }
            else
            {
                radioButtonPosition.Checked = true;
            }
            // Without a previous point, length and angle have no origin, so the mode choice is
            // hidden.
            if (sketchTool.sketch.StepCount == 0)
            {
                radioButtonLengthAngle.Visible = false;
                radioButtonPosition.Visible = false;
                labelPosition.Visible = true;
            }
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, GetType());
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Both radio buttons share this handler, which shows only the panel for the checked mode.
        /// </summary>
        private void radioButtonLengthAngle_CheckedChanged(object sender, EventArgs e)
        {
            panel_position.Visible = radioButtonPosition.Checked;
            panel_LengthAngle.Visible = radioButtonLengthAngle.Checked;
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            processInputAndCloseForm();
        }

        /// <summary>
        /// Stores the entries for the next dialog. Position mode: x and y together add that point, one of them
        /// constrains the next point to it. Length and angle mode (angle in degrees, counter-clockwise from the x
        /// axis, or when relative the angle at the last point between the last segment and the new one): both
        /// together add the point, one of them constrains the next point to it.
        /// </summary>
        private void processInputAndCloseForm()
        {
            positionMode = radioButtonPosition.Checked;
            relativeAngle = checkBox_relative.Checked;
            x = parseTextBox(textBox_x);
            y = parseTextBox(textBox_y);
            length = parseTextBox(textBox_length);
            angle = parseTextBox(textBox_angle);
            // The condition is recomputed here because the stored flag may be true while the
            // sketch has fewer than two points.
            bool relative = relativeAngle && sketchTool.sketch.StepCount >= 2;

            // An empty sketch forces position handling even if the length/angle mode was
            // remembered.
            if (positionMode || sketchTool.sketch.StepCount == 0)
            {
                if (x != null && y != null)
                {
                    addPoint(new DVector2(x.Value, y.Value));
                }
                else if (x != null)
                {
                    sketchTool.SetConstraint(new AddPointXConstraint(x.Value));
                }
                else if (y != null)
                {
                    sketchTool.SetConstraint(new AddPointYConstraint(y.Value));
                }
            }
            else if (length != null && angle != null)
            {
                DVector2 last = sketchTool.sketch.GetLastPosition().getVec2();
                DVector2 baseDir = new DVector2(1, 0);
                if (relative)
                {
                    // This direction points from the last point back toward the second-last one,
                    // and a zero-length segment falls back to the x axis. Example: second-last
                    // (0,0) and last (4,0) give baseDir (-1,0).
                    baseDir = sketchTool.sketch.GetSecondLastPosition().getVec2() - last;
                    baseDir = baseDir.LengthSq() > 0 ? DVector2.Normalize(baseDir) : new DVector2(1, 0);
                }
                double rad = GeometryHelpers.DegreeToRadian(angle.Value), cos = Math.Cos(rad), sin = Math.Sin(rad);
                // The code rotates baseDir by the angle and scales it by the length. Example: last
                // (2,3), absolute mode, angle 90, length 5 gives a rotated vector of about (0,1),
                // so the new point is about (2,8).
                addPoint(last + new DVector2(baseDir.X * cos - baseDir.Y * sin, baseDir.X * sin + baseDir.Y * cos) * length.Value);
            }
            else if (length != null)
            {
                sketchTool.SetConstraint(new AddPointLengthConstraint(length.Value));
            }
            else if (angle != null)
            {
                sketchTool.SetConstraint(new AddPointAngleConstraint(GeometryHelpers.DegreeToRadian(angle.Value), relative));
            }

            // If every box is empty, nothing is added or constrained, yet the dialog still returns
            // OK.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void addPoint(DVector2 pos)
        {
            Vector = pos;
            // The height comes from the sketch tool for the 2D position.
            sketchTool.AddPoint(mapInfo, new DVector3(pos.X, pos.Y, sketchTool.GetPointHeight(pos)), SketchSource.Viewer2D);
        }

        private static double? parseTextBox(TextBox textBox)
        {
            // An empty box yields null. Otherwise the text is parsed with the current culture, and
            // non-numeric text throws.
            return textBox.TextLength > 0 ? double.Parse(textBox.Text) : null;
        }

        #endregion
    }
}
