namespace QUARONEX.LibViewer.Rendering.Printing
{
    using System;
    using System.Drawing;

    /// <summary>
    /// A layout page printed as a poster: the page (in hundredths of an inch, like the printer's
    /// units) is cut into tiles of the printable area of a sheet, each tile BottomMargin shorter so
    /// that the sheets can be glued over each other. Tiles run left to right, then top to bottom.
    /// </summary>
    public class PosterPrintSettings
    {
        public readonly double PageWidth;
        public readonly double PageHeight;
        public readonly float BottomMargin;

        public PosterPrintSettings(double pageWidth, double pageHeight, float bottomMargin)
        {
            PageWidth = pageWidth;
            PageHeight = pageHeight;
            BottomMargin = bottomMargin;
        }

        /// <summary>
        /// The size of one tile on a sheet with this printable area.
        /// </summary>
        public SizeF GetTileSize(RectangleF printableArea) => new SizeF(printableArea.Width, printableArea.Height - BottomMargin);

        public int GetColumnCount(RectangleF printableArea) => (int)Math.Ceiling(PageWidth / GetTileSize(printableArea).Width);

        public int GetTileCount(RectangleF printableArea) => GetColumnCount(printableArea) * (int)Math.Ceiling(PageHeight / GetTileSize(printableArea).Height);

        /// <summary>
        /// The part of the page (in hundredths of an inch from its top left) that tile index prints.
        /// </summary>
        public RectangleF GetTile(RectangleF printableArea, int index)
        {
            SizeF tile = GetTileSize(printableArea);
            int columns = GetColumnCount(printableArea);
            return new RectangleF(index % columns * tile.Width, index / columns * tile.Height, tile.Width, tile.Height);
        }
    }
}
