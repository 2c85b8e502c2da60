using System.Drawing;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Layout
{
    /// <summary>
    /// Specifies how the rows of tree nodes are laid out and sized
    /// </summary>
    interface IRowLayout
    {
        int PreferredRowHeight { get; set; }

        /// <summary>
        /// Number of rows that fit on one page of the view.
        /// </summary>
        int PageRowCount { get; }

        int CurrentPageSize { get; }

        /// <summary>
        /// Get the row boundaries for the specified row, 0 based across the 
        /// whole tree.
        /// </summary>
        /// <param name="rowNo">The row to get the boundaries of</param>
        /// <returns>The on screen boundaries of the row</returns>
        public Rectangle GetRowBounds(int rowNo);

        /// <summary>
        /// Returns the index of the row drawn at this point
        /// </summary>
        public int GetRowAt(Point point);

        /// <summary>
        /// Returns the first row index of the page that ends with the given row.
        /// </summary>
        public int GetFirstRow(int lastPageRow);

        /// <summary>
        /// Clear cached row layout measurements
        /// </summary>
        public void ClearCache();
    }
}
