/*
 * Shows a histogram's transfer-function points in an editable two-column grid and writes edits
 * back to the function. Each row wraps a point in CTPoint, which shows X unchanged and Y rescaled
 * into the target range. Every committed cell edit, and the closing of the form, rebuilds the
 * function from the grid rows in row order and refreshes the histogram. Selected rows are drawn on
 * the map as a multipoint graphic, which the constructor adds and closing removes.
 */
namespace QUARONEX.LibViewer.HistogramViewer;

using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;

public partial class CustomTransformCoordinatesForm : Form
{
    /// <summary>
    /// Row object bound through the grid columns' DataPropertyName X and Y. Y is stored in p
    /// relative to the target range: with range 255 and min 0, a stored 0.5 shows as 127.5, and
    /// entering 51 stores 0.2.
    /// </summary>
    internal class CTPoint
    {
        public DVector2 p;
        private double range;
        private double min;

        public CTPoint(DVector2 p, double range, double min)
        {
            this.p = p;
            this.range = range;
            this.min = min;
        }

        public double X {
            get => this.p.X;
            set => this.p.X = value;
        }

        public double Y {
            get => this.p.Y * this.range + this.min;
            set => this.p.Y = (value - this.min) / this.range;
        }
    }

    private QUARONEX.LibViewer.GraphicElements.ShapeElement selectedPoints;
    private readonly BandTransferFunctionSettings transferFunction;
    private readonly double targetRange;
	private readonly double targetMin;
	private readonly HistogramViewerControl histogramViewerControl;

    public CustomTransformCoordinatesForm(HistogramViewerControl histogramViewerControl, double targetRange, double targetMin)
    {
        this.InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);

        this.histogramViewerControl = histogramViewerControl;
        this.transferFunction = histogramViewerControl.TransferFunction;
        this.targetRange = targetRange;
        this.targetMin = targetMin;

        // change title string
        this.Text = this.Text + " " + this.histogramViewerControl.ItemName;

        this.UpdatePoints();
        // Drawn with the delete-vertex symbology; its geometry stays null until a selection change
        // sets it.
        this.selectedPoints = new ShapeElement("Selected Coordinates", null,
            this.histogramViewerControl.MapControl.Main.FeatureEditingSettings.DeleteVertexSymbology);
        this.histogramViewerControl.MapControl.GraphicElements.Add(this.selectedPoints);
        this.histogramViewerControl.MapControl.RefreshMap(MapRefresh.Graphics);

        HelpTopicProvider.ActiveHelp.InitHelpButton(this.btnShowHelp, this.GetType());
    }

    public void UpdatePoints()
    {
        // Builds new CTPoint rows on each call, so the grid follows the function's current points
        // and their order.
        this.dataGridView1.DataSource = this.transferFunction.points.Select(
            p => new CTPoint(p, this.targetRange, this.targetMin)).ToArray();
    }

    private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
        this.dataGridView1.CancelEdit();
        MessageBoxEx.Show(e.Exception.Message, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
    }

    private void pointsChanged()
    {
        // The cast gives null when the source is not a CTPoint array, and nothing is written back
        // then.
        var pts = this.dataGridView1.DataSource as CTPoint[];
        if (pts == null) return;

        // Clearing first leaves the function with exactly the grid's points, in row order.
        this.transferFunction.Clear();
        pts.ForEach(p => this.transferFunction.AddPoint(p.p));

        this.histogramViewerControl.UpdateFunction(true);
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Commits the grid on every close path, the OK button included, before the map graphic is
        // removed.
        this.pointsChanged();
        this.histogramViewerControl.MapControl.GraphicElements.Remove(this.selectedPoints);
        this.histogramViewerControl.MapControl.RefreshMap(MapRefresh.Graphics);
        base.OnFormClosing(e);
    }

    private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        // Row index -1 is the column header, which has no bound point.
        if (e.RowIndex > -1) {
            var extent = this.histogramViewerControl.MapControl.MapInfo.Extent;
            // Centers on the stored point p, whose Y is not rescaled to the target range.
            extent.CenterAt((this.dataGridView1.Rows[e.RowIndex].DataBoundItem as CTPoint).p);
            this.histogramViewerControl.MapControl.SetMapExtent(extent);
        }
    }

    private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        this.pointsChanged();
    }

    private void CustomTransformCoordinatesForm_Deactivate(object sender, EventArgs e)
    {
        // Ending the edit when focus leaves the form commits a pending cell value, which raises
        // CellValueChanged and writes it back.
        this.dataGridView1.EndEdit();
    }

    private void dataGridView1_SelectionChanged(object sender, EventArgs e)
    {
        if (this.dataGridView1.SelectedRows.Count == 0) {
            // With a null geometry the highlight graphic has nothing to draw.
            this.selectedPoints.geometry = null;
        } else {
            var pts = new System.Collections.Generic.List<DVector2>();
            foreach (DataGridViewRow row in this.dataGridView1.SelectedRows) {
                pts.Add((row.DataBoundItem as CTPoint).p);
            }

            this.selectedPoints.geometry = new DMultiPoint(pts.ToImmutableArray(), null);
        }

        this.histogramViewerControl.MapControl.RefreshMap(MapRefresh.Graphics);
    }
}
