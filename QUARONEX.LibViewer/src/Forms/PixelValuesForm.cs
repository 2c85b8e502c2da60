using System.Windows.Forms;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.Forms
{
    /// <summary>
    /// Lists the values at a clicked point of a map, one row per raster band: the band and
    /// layer, the value and the pixel (the tools fill the rows and may rename the columns).
    /// </summary>
    public class PixelValuesForm : Form
    {
        private readonly DataGridView dataGridView;

        public PixelValuesForm(IMapControl mapControl)
        {
            dataGridView = new DataGridView();
            SuspendLayout();

            dataGridView.Dock = DockStyle.Fill;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.ReadOnly = true;
            dataGridView.RowHeadersVisible = false;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.Name = "dataGridView";
            dataGridView.Columns.Add("Column_Layer", ResLibViewerStrings.Layer);
            dataGridView.Columns.Add("Column_Value", "Value");
            dataGridView.Columns.Add("Column_Pixel", "Pixel");

            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(480, 220);
            Controls.Add(dataGridView);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            Name = "PixelValuesForm";
            Text = "PixelInfo";
            ResumeLayout(false);

            GuiHelpers.FixDpiScalingIssues(this);
        }

        public DataGridView DataGridView => dataGridView;

        /// <summary>
        /// The map point the listed values belong to; the tools reload the rows at it.
        /// </summary>
        public DPoint Point { get; set; }
    }
}
