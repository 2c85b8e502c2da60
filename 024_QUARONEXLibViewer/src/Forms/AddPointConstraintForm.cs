using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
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
        /// Static, so values persist across dialog instances and pre-fill the text boxes.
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

        public DVector2 Vector;

        #endregion

        #region Constructors

        public AddPointConstraintForm(BaseSketchTool sketchTool, DrawMapInfo mapInfo)
        {
            this.sketchTool = sketchTool;
            this.mapInfo = mapInfo;
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            // A null value prints as an empty string, which parseTextBox reads back as null.
            textBox_length.Text = length.ToString();
            textBox_angle.Text = angle.ToString();
            textBox_x.Text = x.ToString();
            textBox_y.Text = y.ToString();

            // Relative angle is offered only from two steps on; the stored preference is kept but
            // ignored below that.
            checkBox_relative.Checked = relativeAngle && sketchTool.sketch.StepCount >= 2;
            checkBox_relative.Enabled = sketchTool.sketch.StepCount >= 2;

            // Length and angle need an existing step; with none, position is the only choice.
            if (sketchTool.sketch.StepCount > 0 && !positionMode)
            {
                radioButtonLengthAngle.Checked = true;
            }
            else
            {
                radioButtonPosition.Checked = true;
            }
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
        /// Both radio buttons share this handler, so the panels follow whichever is checked.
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

        private static double? parseTextBox(TextBox textBox)
        {
            // Empty text means no value; non-numeric text throws here, parsed with the current
            // culture.
            return textBox.TextLength > 0 ? double.Parse(textBox.Text) : (double?)null;
        }

        #endregion
    }
}
