/*
 * A DataGridView with double buffering turned on. When the form scales, it widens fixed-width
 * columns by the scale factor, and it makes the protected horizontal scroll bar public.
 */
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class DoubleBufferedDataGridView : DataGridView
    {
        public DoubleBufferedDataGridView()
        {
            this.DoubleBuffered = true;
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            // Touch the TopLeftHeaderCell property to force it to be created before the DataSource is loaded.
            System.Windows.Forms.DataGridViewCell notused;

            notused = this.TopLeftHeaderCell;
            base.OnHandleCreated(e);
        }

        protected override void ScaleControl(System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Only columns that are not auto-sized are scaled, because the grid sizes auto-sized
            // columns itself. Example: a width of 100 with a factor of 1.5 becomes 150.
            if (factor.Width != 1.0f)
            {
                foreach (DataGridViewColumn column in this.Columns)
                {
                    if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.None ||
                        column.AutoSizeMode == DataGridViewAutoSizeColumnMode.NotSet)
                    {
                        column.Width = (int)(factor.Width * column.Width);
                    }
                }
            }
        }

        /// <summary>
        /// Gives outside code access to the protected HorizontalScrollBar.
        /// </summary>
        public ScrollBar HoriScrollBar => base.HorizontalScrollBar;
    }
}
