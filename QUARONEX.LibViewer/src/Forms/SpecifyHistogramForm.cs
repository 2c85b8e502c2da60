/*
 * Dialog that asks for a histogram range and bin count, prefilling each box from any non-null
 * argument. On OK the text is parsed straight into the public fields, and the dialog closes with
 * DialogResult.OK only if all three values are valid, so callers should read Min, Max and BinCount
 * only after that result.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Forms
{
    public partial class SpecifyHistogramForm : Form
    {
        public double Min;
        public double Max;
        public int BinCount;

        public SpecifyHistogramForm(double? min, double? max, int? binCount)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            // The round-trip format lets an unchanged value parse back to exactly the same double.
            if (min != null) textBox_min.Text = min.Value.ToString("R");
            if (max != null) textBox_max.Text = max.Value.ToString("R");
            if (binCount != null) textBox_binCount.Text = binCount.Value.ToString();
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            // Example: min 5 and max 5 fail because Min >= Max, and a bin count of 0 fails the < 1
            // test.
            if (!(double.TryParse(textBox_min.Text, out Min) && double.TryParse(textBox_max.Text, out Max) && int.TryParse(textBox_binCount.Text, out BinCount))
                || Min >= Max || BinCount < 1)
            {
                MessageBoxEx.Show(ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
