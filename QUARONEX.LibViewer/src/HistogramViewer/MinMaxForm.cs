namespace QUARONEX.LibViewer.HistogramViewer;

using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;

/// <summary>
/// Asks for a value range; the dialog closes with OK only when both values parse and min is
/// below max.
/// </summary>
public partial class MinMaxForm : Form
{
	public double Min { get; private set; }
	public double Max { get; private set; }

	/// <summary>A null title keeps the designer's.</summary>
	public MinMaxForm(double min, double max, string title = null)
	{
		this.InitializeComponent();
		GuiHelpers.FixDpiScalingIssues(this);
		if (!string.IsNullOrEmpty(title))
			this.Text = title;
		this.textBox_min.Text = min.ToString();
		this.textBox_max.Text = max.ToString();
	}

	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		// Only closing with OK checks the input; parsing uses the current culture, as the
		// constructor's ToString does.
		if (this.DialogResult == DialogResult.OK)
		{
			if (double.TryParse(this.textBox_min.Text, out double min) && double.TryParse(this.textBox_max.Text, out double max) && min < max)
			{
				this.Min = min;
				this.Max = max;
			}
			else
			{
				MessageBoxEx.Show(LibViewer.ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
				e.Cancel = true;
			}
		}
		base.OnFormClosing(e);
	}
}
