/*
 * A double-buffered grid that blocks row, cell and column selection unless the matching public
 * flag is set. It can also set the current cell without selecting it, and can scroll a row into
 * view.
 */
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class NoSelectDataGridView : DoubleBufferedDataGridView
    {
        /// <summary>
        /// The three flags default to false, so all selection is blocked until a caller turns one
        /// on.
        /// </summary>
        public bool AllowRowSelections;
        public bool AllowCellSelections;
        public bool AllowColumnSelections;

        protected override void SetSelectedRowCore(int rowIndex, bool selected)
        {
            if (AllowRowSelections)
            {
                base.SetSelectedRowCore(rowIndex, selected);
            }
        }

        protected override void SetSelectedCellCore(int columnIndex, int rowIndex, bool selected)
        {
            if (AllowCellSelections)
            {
                base.SetSelectedCellCore(columnIndex, rowIndex, selected);
            }
        }

        protected override void SetSelectedColumnCore(int columnIndex, bool selected)
        {
            if (AllowColumnSelections)
            {
                base.SetSelectedColumnCore(columnIndex, selected);
            }
        }

        public void SetCurrentCellAddressEx(int rowIndex, int columnIndex)
        {
            // Takes the row first and swaps the order for the core call, which sets the anchor
            // cell and skips validation of the current cell.
            this.SetCurrentCellAddressCore(columnIndex, rowIndex, true, false, false);
        }

        /// <summary>
        /// Out-of-range rows are ignored. Example: with row 10 displayed first and 5 rows showing,
        /// asking for row 17 sets the first row to 13, so rows 13 to 17 are visible.
        /// </summary>
        public void EnsureRowVisible(int rowToShow)
        {
            if (rowToShow >= 0 && rowToShow < this.RowCount)
            {
                int displayableRows = this.DisplayedRowCount(false);
                int firstDisplayedRow = this.FirstDisplayedScrollingRowIndex;

                if (rowToShow < firstDisplayedRow)
                {
                    this.FirstDisplayedScrollingRowIndex = rowToShow;
                }
                else if (rowToShow >= firstDisplayedRow + displayableRows)
                {
                    this.FirstDisplayedScrollingRowIndex = rowToShow - displayableRows + 1;
                }
            }
        }
    }
}
