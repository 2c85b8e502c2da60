/*
 * Edits gamma, min and max as text and only fills the properties when the form closes with values
 * that parse.
 */
namespace QUARONEX.LibViewer.HistogramViewer;

using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using System;
using System.Windows.Forms;

public partial class GammaMinMaxForm : Form
{
	public double Gamma { get; private set; }
	public double Min { get; private set; }
	public double Max { get; private set; }

	public GammaMinMaxForm(double gamma, double min, double max)
	{
		this.InitializeComponent();
		GuiHelpers.FixDpiScalingIssues(this);

		this.textBox_gamma.Text = gamma.ToString();
		this.textBox_min.Text   = min.ToString();
		this.textBox_max.Text   = max.ToString();
	}

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Gamma must parse and be positive; any failure warns and cancels the close so the input
        // can be corrected. Properties parsed before the failure keep their new values.
        try {
			this.Gamma = double.Parse(this.textBox_gamma.Text);
			if(this.Gamma <= 0.0) throw new Exception();
			this.Min = double.Parse(this.textBox_min.Text);
			this.Max = double.Parse(this.textBox_max.Text);
		} catch {
			MessageBoxEx.Show(LibViewer.ResLibViewerStrings.Check_your_input_, this.Text, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
			e.Cancel = true;
		}
        base.OnFormClosing(e);
    }
}
