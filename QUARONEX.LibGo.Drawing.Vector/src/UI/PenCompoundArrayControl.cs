/*
 * Edits a pen compound array by letting the user paint horizontal stripes, one bool per pixel row.
 * The row pattern and the float array are two views of the same data: a row edit drops the cached
 * array, which the getter rebuilds from runs of set rows, while the setter rebuilds the rows from
 * an array. Each change repaints and raises CompoundArrayChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using QUARONEX.LibGo.Helpers;


using D2 = System.Drawing.Drawing2D;
using System.Numerics;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Vector.UI
{
    public class PenCompoundArrayControl : UserControl
    {


        /// <summary>
        /// There is one entry per pixel row. The array only grows, so it can be longer than Height,
        /// and rows past Height are then ignored.
        /// </summary>
        private bool[] pattern;

        /// <summary>
        /// This caches the CompoundArray result; null means it must be rebuilt from pattern.
        /// </summary>
        private float[] compoundArray;

        /// <summary>
        /// This holds the row of the last mouse event, so a drag fills every row between successive
        /// events.
        /// </summary>
        private int mouseDownY;

       

        public PenCompoundArrayControl()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            pattern = new bool[Height];
  
        }

        /// <summary>
        /// Orders the two rows, clamps them to 0..Height-1, sets the inclusive range and then drops
        /// the cache.
        /// </summary>
        private void SetValue(int start, int end, bool value)
        {
            MiscHelpers.SwapIfNec(ref start, ref end);
            if (start < 0) start = 0;
            if (end >= Height) end = Height - 1;
            for (int a = start; a <= end; a++) pattern[a] = value;
            compoundArray = null;
            Invalidate();
            OnCompoundArrayChanged();
        }

       [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float[] CompoundArray
        {
            get
            {
                if (compoundArray == null)
                {

                    tempList.Clear();
                    
                    // Each run of set rows becomes a start/end pair, as fractions of Height
                    // rounded to two places. For example, Height 100 with rows 20..49 set gives
                    // 0.2 and 0.5, since the end is the first unset row.
                    for (int index = 0; index < Height; index++)
                    {
                        if (pattern[index])
                        {
                            int start = index;
                            index++;
                            // Advances to the first unset row after the run; the outer index++
                            // then steps past that row, which is unset anyway.
                            for (; index < Height && pattern[index]; index++) ;
                            int end = index;
                        
                            tempList.Add((float)System.Math.Round((double)start / Height, 2));
                            tempList.Add((float)System.Math.Round((double)end / Height, 2));
                        }

                    }

                    compoundArray = tempList.ToArray();


                }
                return compoundArray;
            }
            set
            {
                // A null or empty array falls back to {0, 1}, a single stripe across the whole
                // pen.
                if (value == null || value.Length == 0) value = new float[] { 0, 1 };
                for (int a = 0; a < pattern.Length; a++) pattern[a] = false;

                // Values are read in pairs, so an odd last value is ignored. For example, the pair
                // 0.25, 0.5 at Height 80 sets rows 20..39.
                for (int index = 0; index < value.Length - 1; index += 2)
                {
                    int startAt = (int)(value[index] * Height);
                    int endAt = (int)(value[index + 1] * Height);
                    for (int leap = startAt; leap < endAt && leap < Height; leap++) pattern[leap] = true;
                }
                // The given array becomes the cache as is, rather than the rounded values the
                // getter would rebuild.
                compoundArray = value;
                Invalidate();
                OnCompoundArrayChanged();
            }
        }


        public event System.EventHandler CompoundArrayChanged;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Brush tBrush = Brushes.Black;
            Brush fBrush = Brushes.White;
        
            for (int y = 0; y < Height; y++)
            {
                e.Graphics.FillRectangle(pattern[y] ? tBrush : fBrush, 0, y, Width, 1);
            }

        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            if (pattern.Length < Height)
            {
                var oldPattern = new bool[Height];
                pattern.CopyTo(oldPattern, 0);
                pattern = oldPattern;
                if (compoundArray != null)
                {
                    // A cached array is mapped again onto the new rows so the stripes keep their proportions.
                    CompoundArray = compoundArray;
                    return;
                }
                compoundArray = null;
                Invalidate();
                OnCompoundArrayChanged();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
      
            mouseDownY = e.Y;
          
            // The left button sets rows and any other button clears them.
            SetValue(mouseDownY, mouseDownY, e.Button == MouseButtons.Left);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Button != MouseButtons.None)
            {
                SetValue(mouseDownY, e.Y, e.Button == MouseButtons.Left);
                mouseDownY = e.Y;
            }
        }
        protected virtual void OnCompoundArrayChanged()
        {
           
            CompoundArrayChanged?.Invoke(this, System.EventArgs.Empty);
        }


        private readonly List<float> tempList = new List<float>();
    }
}
