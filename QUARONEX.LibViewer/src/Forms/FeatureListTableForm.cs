/*
 * Shows the rows of a feature view in a read-only grid whose columns are built from the layer's
 * attribute order and column widths. On first display it selects the grid row holding the given
 * feature, if there is one. Clicking a row header highlights that feature's geometry on the
 * layer's main view. Double-clicking a row header closes the form and passes the feature to the
 * layer's selection. Closing the form unbinds the grid from the view.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Controls;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

#nullable enable


namespace QUARONEX.LibViewer.Forms;

/// <summary>
/// This class presents the features of a layer in a data table.
/// </summary>
public partial class FeatureListTableForm : Form
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public FeatureListTableForm(FeatureLayer layer, DataView featureView, string title, FeatureRow? selectedFeature)
    {
        InitializeComponent();
        GuiHelpers.FixDpiScalingIssues(this);
        this.layer = layer;
        Text = title;
        this.selectedFeature = selectedFeature;
        this.featureView = featureView;
        // Columns are not generated from the view, so the grid shows only the columns the helper
        // creates below.
        dataGridView1.AutoGenerateColumns = false;
        dataGridView1.Columns.Clear();
        dataGridView1.DataSource = this.featureView;
        // The helper takes these by ref, but any values it writes into the locals are not stored
        // back on the layer here.
        var attOrder = layer.AttributeOrder;
        var colWidths = layer.AttributeColumnWidths;
        FeatureRowDataGridViewHelpers.CreateDataGridViewColumns(dataGridView1, layer, ref attOrder, ref colWidths, false, null);
        dataGridView1.ReadOnly = true;
    }

    /// <summary>
    /// The selected feature.
    /// </summary>
    [AllowNull] private readonly FeatureRow selectedFeature;

    /// <summary>
    /// The feature view (cannot be null).
    /// </summary>
    private readonly DataView featureView;

    /// <summary>
    /// The feature layer (cannot be null).
    /// </summary>
    private readonly FeatureLayer layer;

    /// <summary>
    /// Event fired once when the window is first shown
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        if (selectedFeature != null)
        {
            dataGridView1.ClearSelection();
            // Counts rows in view order, relying on grid row i showing view row i because the view
            // is the grid's data source.
            var i = 0;
            foreach (DataRowView rowView in featureView)
            {
                // Compares references, so only the exact row object passed to the constructor
                // matches; if none matches, nothing is selected.
                if (rowView.Row == selectedFeature)
                {
                    dataGridView1.Rows[i].Selected = true;
                    break;
                }

                ++i;
            }
        }
    }

    /// <summary>
    /// Event fired when the window is closed.
    /// </summary>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        base.OnFormClosed(e);
        // Unbinding ends the grid's link to the view, which outlives this form.
        dataGridView1.DataSource = null;
    }

    private void dataGridView1_RowHeaderMouseDoubleClick(object? sender, DataGridViewCellMouseEventArgs e)
    {
        // The row is read before Close, which may run OnFormClosed and unbind the grid.
        var feature = (FeatureRow)((DataRowView)dataGridView1.Rows[e.RowIndex].DataBoundItem).Row;
        Close();
        layer.SetFeatureSelection(false, false, feature);
    }

    private void dataGridView1_RowHeaderMouseClick(object? sender, DataGridViewCellMouseEventArgs e)
    {
        var feature = (FeatureRow)((DataRowView)dataGridView1.Rows[e.RowIndex].DataBoundItem).Row;
        // Features without geometry have nothing to draw, so a click on their header does nothing.
        if (feature.Geometry != null)
        {
            // Draws the geometry with the viewer's highlight symbology under the name "Highlight".
            layer.Main.HighLight(new ShapeElement("Highlight", feature.Geometry,
                layer.Main.ViewingSettings.HighlightSymbology));
        }
    }

    private void dataGridView1_CellFormatting(object? sender, DataGridViewCellFormattingEventArgs e)
    {
        FeatureRowDataGridViewHelpers.PerformCellFormatting(sender, e);
    }

    private void dataGridView1_DataError(object? sender, DataGridViewDataErrorEventArgs e)
    {
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    [MemberNotNull(nameof(dataGridView1))]
    private void InitializeComponent()
    {
        dataGridView1 = new DoubleBufferedDataGridView();
        ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
        SuspendLayout();
        // 
        // dataGridView1
        // 
        dataGridView1.AllowUserToAddRows = false;
        dataGridView1.AllowUserToDeleteRows = false;
        dataGridView1.AllowUserToResizeRows = false;
        dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridView1.Dock = DockStyle.Fill;
        dataGridView1.EditMode = DataGridViewEditMode.EditOnEnter;
        dataGridView1.Location = new Point(0, 0);
        dataGridView1.MultiSelect = false;
        dataGridView1.Name = "dataGridView1";
        dataGridView1.Size = new Size(984, 187);
        dataGridView1.TabIndex = 1;
        dataGridView1.CellFormatting += dataGridView1_CellFormatting;
        dataGridView1.DataError += dataGridView1_DataError;
        dataGridView1.RowHeaderMouseClick += dataGridView1_RowHeaderMouseClick;
        dataGridView1.RowHeaderMouseDoubleClick += dataGridView1_RowHeaderMouseDoubleClick;
        // 
        // FeatureListTableForm
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new Size(984, 187);
        Controls.Add(dataGridView1);
        Name = "FeatureListTableForm";
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterParent;
        ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
        ResumeLayout(false);
    }

    private System.ComponentModel.IContainer? components;
    private QUARONEX.LibGo.WinForms.Controls.DoubleBufferedDataGridView dataGridView1;

    #endregion
}
