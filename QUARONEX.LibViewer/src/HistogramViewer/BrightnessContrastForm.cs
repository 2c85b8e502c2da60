/*
 * Lets the user shift and scale the transfer-function points of one or more histograms with two
 * track bars from -100 to 100, each mirrored in a text box. The constructor snapshots every
 * histogram's points and X extent, and each change rebuilds the live points from that snapshot in
 * UpdateAll, so adjustments never accumulate. Text boxes are read on Enter or when focus leaves
 * them, and their values go through the same track bars.
 */
namespace QUARONEX.LibViewer.HistogramViewer;

using QUARONEX.LibGo;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class BrightnessContrastForm : Form
{
    private readonly List<HistogramViewerControl> histograms;
    /// <summary>
    /// Untouched copies of each histogram's points, index-aligned with histograms; UpdateAll always
    /// starts from these.
    /// </summary>
    private readonly List<List<DVector2>> transferPoints = new List<List<DVector2>>();
    /// <summary>
    /// Per histogram, X holds the first point's X and Y the last point's X; reading points[0] and
    /// points[^1] needs at least one point.
    /// </summary>
    private readonly List<DVector2> minmax = new List<DVector2>();

    public BrightnessContrastForm(List<HistogramViewerControl> histograms)
	{
		this.InitializeComponent();
		GuiHelpers.FixDpiScalingIssues(this);

		this.histograms = histograms;

		this.textBox_brightness.Text = this.trackBar_brightness.Value.ToString();
		this.textBox_contrast.Text = this.trackBar_contrast.Value. ToString();

		foreach(var h in this.histograms)
		{
			this.transferPoints.Add(new List<DVector2>(h.TransferFunction.points));
			this.minmax.Add(new DVector2(
				h.TransferFunction.points[0].X,
				h.TransferFunction.points[^1].X));
		}
	}

	private void trackBar_Scroll(object sender, EventArgs e)
	{
		this.UpdateAll();
	}

	private void UpdateAll()
	{
		this.textBox_brightness.Text = this.trackBar_brightness.Value.ToString();
		this.textBox_contrast.Text = this.trackBar_contrast.Value. ToString();

		for(int i = 0; i < this.histograms.Count; ++i) {
			this.histograms[i].TransferFunction.points.Clear();

			var range     = this.minmax[i].Y - this.minmax[i].X;
			var middle    = (this.minmax[i].Y + this.minmax[i].X) / 2.0;
			var stepBrit  = range / 100.0;
			var brightness = this.trackBar_brightness.Value * stepBrit;
			// Maps the slider's -100..100 to a factor of 2..0, so slider 0 gives factor 1 and
			// leaves the spread unchanged.
			var contrast  = (this.trackBar_contrast.Value - 100) / -100.0;

			// With extent 0..200, brightness 10 and contrast 50, middle is 100, the shift is 20
			// and the factor 0.5, so X 0 becomes (0-100)*0.5+100-20 = 30; Y is kept.
			foreach(var pt in this.transferPoints[i]) {
				this.histograms[i].TransferFunction.points.Add(new DVector2(
				((pt.X - middle) * contrast) + middle - brightness, pt.Y));
			}

			this.histograms[i].UpdateFunction(false);
		}
	}

	private void ReadBrightness()
	{
		try {
			int value = int.Parse(this.textBox_brightness.Text);
			// A value outside -100..100 makes the TrackBar setter throw, which lands in the catch
			// just like a parse failure.
			this.trackBar_brightness.Value = value;
			this.UpdateAll();
		} catch {
			MessageBoxEx.Show(
				QUARONEX.LibGo.ResLibGoStrings.Invalid_number_entered_, "",
				MessageBoxExButtons.OK,
				MessageBoxExIcon.Warning);
			this.textBox_brightness.Text = this.trackBar_brightness.Value.ToString();
		}
	}

	private void textBox_brightness_Leave(object sender, EventArgs e)
	{
		this.ReadBrightness();
	}

	private void textBox_brightness_KeyPress(object sender, KeyPressEventArgs e)
	{
		// 13 is the carriage return sent by the Enter key.
		if(e.KeyChar == 13) {
			this.ReadBrightness();
		}
	}

	private void ReadContrast()
	{
		try {
			int value = int.Parse(this.textBox_contrast.Text);
			this.trackBar_contrast.Value = value;
			this.UpdateAll();
		} catch {
			MessageBoxEx.Show(
				QUARONEX.LibGo.ResLibGoStrings.Invalid_number_entered_, "",
				MessageBoxExButtons.OK,
				MessageBoxExIcon.Warning);
			this.textBox_contrast.Text = this.trackBar_contrast.Value.ToString();
		}
	}

	private void textBox_contrast_KeyPress(object sender, KeyPressEventArgs e)
	{
		if(e.KeyChar == 13) {
			this.ReadContrast();
		}
	}

	private void textBox_contrast_Leave(object sender, EventArgs e)
	{
		this.ReadContrast();
	}

	private void button_OK_Click(object sender, EventArgs e)
	{
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	private void button_cancel_Click(object sender, EventArgs e)
	{
		// Neither button changes the points; both only set the result and close.
		this.DialogResult = DialogResult.Cancel;
		this.Close();
	}
}
