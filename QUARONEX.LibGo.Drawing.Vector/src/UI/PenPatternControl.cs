/*
 * Holds a grid of booleans indexed [x, y] and paints it as black (set) and white (clear) cells
 * stretched over the control. Presses and drags map pixel positions to cells through the
 * fractional cell size; the left button sets cells and any other button clears them. Fill, Clear
 * and the two size properties change many cells with SetValue's repaint turned off, then repaint
 * and raise PatternChanged once. Resizing the control only repaints, because the cell size is
 * recomputed from Width and Height each time it is read.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;


using D2 = System.Drawing.Drawing2D;
using System.Numerics;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    /// <summary>
    /// Edits a two-dimensional fill pattern grid scaled to fill the control, 25 by 25 at start.
    /// </summary>
    public class PenPatternControl : UserControl
    {


        /// <summary>
        /// The first index runs over columns (PatternWidth) and the second over rows
        /// (PatternHeight); both size properties read their values straight from this array's
        /// dimensions.
        /// </summary>
        private bool[,] pattern;

        DVector2 cellsize
        {
            // Cell size in pixels may be fractional, so cells keep to the control's edges.
            get { return new DVector2(1.0 * Width / PatternWidth, 1.0 * Height / PatternHeight); }
        }



        public PenPatternControl()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            pattern = new bool[25, 25];
        }

        /// <summary>
        /// The grid's dimensions do not depend on the control size, so only a repaint is needed to
        /// stretch the cells to the new bounds.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            Invalidate();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PatternWidth
        {
            get { return pattern.GetLength(0); }
            set
            {
                bool[,] oldValue = pattern;
                // Cells outside the new size are dropped by SetValue's bounds check; new cells
                // start clear.
                pattern = new bool[value, PatternHeight];
                for (int x = 0; x < oldValue.GetLength(0); x++)
                {
                    for (int y = 0; y < oldValue.GetLength(1); y++)
                    {
                        SetValue(x, y, oldValue[x, y], false);
                    }
                }
                Invalidate();
                OnPatternChanged();
            }


        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PatternHeight
        {
            get { return pattern.GetLength(1); }
            set
            {
                // The array is replaced before the copy, so SetValue's bounds check already uses
                // the new height; shrinking from 25 to 10 rows keeps rows 0 to 9 and skips the
                // rest.
                bool[,] oldValue = pattern;
                pattern = new bool[PatternWidth, value];
                for (int x = 0; x < oldValue.GetLength(0); x++)
                {
                    for (int y = 0; y < oldValue.GetLength(1); y++)
                    {
                        SetValue(x, y, oldValue[x, y], false);
                    }
                }
                Invalidate();
                OnPatternChanged();
            }


        }


        /// <summary>
        /// Affects painting only; it is not part of the pattern and raises no PatternChanged.
        /// </summary>
        private bool showGrid = true;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowGrid
        {
            get { return showGrid; }
            set
            {
                showGrid = value;
                Invalidate();
            }

        }


        public void Fill()
        {
            // The loop names are swapped, but the first index still runs over PatternWidth as
            // SetValue expects.
            for (int y = 0; y < PatternWidth; y++)
            {
                for (int x = 0; x < PatternHeight; x++)
                {
                    SetValue(y, x, true, false);
                }
            }
            Invalidate();
            OnPatternChanged();
        }

        /// <summary>
        /// Mirrors Fill, clearing every cell with a single repaint and event at the end.
        /// </summary>
        public void Clear()
        {
            for (int y = 0; y < PatternWidth; y++)
            {
                for (int x = 0; x < PatternHeight; x++)
                {
                    SetValue(y, x, false, false);
                }
            }
            Invalidate();
            OnPatternChanged();
        }

        private void SetValue(int x, int y, bool value, bool invalidate = true)
        {
            // Positions outside the grid, such as drags past the edge, are ignored.
            if (x > -1 && x < PatternWidth && y > -1 && y < PatternHeight)
            {
                pattern[x, y] = value;
                // Bulk callers pass false and raise a single repaint and event when done.
                if (invalidate)
                {
                    Invalidate();
                    OnPatternChanged();
                }

            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool[,] Pattern
        {
            // The getter hands out the live array, and the setter stores the caller's array
            // itself, so later edits through the control change that same array.
            get { return pattern; }
            set
            {
                pattern = value;
                Invalidate();
                OnPatternChanged();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Brush tBrush = Brushes.Black;
            Brush fBrush = Brushes.White;
            // The cell size is read once per paint; at Width 100 and 25 columns each cell is 4
            // pixels wide, so column 3 starts at x 12.
            var cSize = cellsize;
            for (int x = 0; x < PatternWidth; x++)
            {
                for (int y = 0; y < PatternHeight; y++)
                {
                    e.Graphics.FillRectangle(pattern[x, y] ? tBrush : fBrush, (float)(x * cSize.X), (float)(y * cSize.Y), (float)cSize.X, (float)cSize.Y);
                }
            }
            // Grid lines are drawn only when each cell is wider than three pixels, so small grids
            // are not hidden by lines.
            if (showGrid && PatternWidth * 3 < Width)
            {
                // Interior lines fall on the shared borders between cells, starting at index 1
                // because the outer border is drawn separately below.
                for (int x = 1; x < PatternWidth; x++)
                {
                    e.Graphics.DrawLine(Pens.Gray, (float)(x * cSize.X), 0, (float)(x * cSize.X), Height - 1);
                }
                for (int y = 1; y < PatternHeight; y++)
                {
                    e.Graphics.DrawLine(Pens.Gray, 0, (float)(y * cSize.Y), Width - 1, (float)(y * cSize.Y));
                }
                // The outer border uses Width - 1 and Height - 1 so the right and bottom edges
                // land inside the client area.
                e.Graphics.DrawLine(Pens.Gray, 0, 0, 0, Height - 1);
                e.Graphics.DrawLine(Pens.Gray, Width - 1, 0, Width - 1, Height - 1);
                e.Graphics.DrawLine(Pens.Gray, 0, 0, Width - 1, 0);
                e.Graphics.DrawLine(Pens.Gray, 0, Height - 1, Width - 1, Height - 1);
            }


        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Pixel positions map to cells by truncated division; left sets a cell and other
            // buttons clear it.
            SetValue((int)(e.X / cellsize.X), (int)(e.Y / cellsize.Y), e.Button == MouseButtons.Left);

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Moves with no button held are ignored; a drag sets or clears the single cell under
            // each reported pointer position. Truncation rounds toward zero, so with 4-pixel cells
            // a pointer at x -2 gives -0.5 and maps to column 0.
            if (e.Button != MouseButtons.None)
            {
                SetValue((int)(e.X / cellsize.X), (int)(e.Y / cellsize.Y), e.Button == MouseButtons.Left);
            }
        }
        public event System.EventHandler PatternChanged;
        /// <summary>
        /// Subclasses that override this should call the base method, or PatternChanged is no
        /// longer raised.
        /// </summary>
        protected virtual void OnPatternChanged()
        {
          
            PatternChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
