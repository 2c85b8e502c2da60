/*
 * Edits a pen dash pattern by letting the user paint pixel columns on and off, with a translucent
 * red slider at x = length marking where the pattern repeats. Painting or moving the slider
 * changes the columns or the repeat length and drops the cached float array. The DashPattern
 * getter rebuilds that array from alternating on/off runs, and the setter rebuilds the columns
 * from an array. Lengths are measured in units of the control's Height, and each change repaints
 * and raises PatternChanged.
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
    public class PenDashPatternControl : UserControl
    {


        private bool[] pattern;

        /// <summary>
        /// How far across the control the pattern extends before repeating
        /// </summary>
        private int length;

        private float[] dashPattern;

        /// <summary>
        /// This is the width, in pixels, of the slider grip drawn at x = length.
        /// </summary>
        private int sliderWidth = 5;

        /// <summary>
        /// This is the distance from the grip's left edge to where it was grabbed, so that dragging
        /// does not make the grip jump.
        /// </summary>
        private int sliderOffset;

        private int mouseDownX;

        /// <summary>
        /// This is true while a left-button drag that began on the grip is resizing Length.
        /// </summary>
        private bool movingSlider;

        public PenDashPatternControl()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            pattern = new bool[Width];
            Length = Width;
        }




        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Length
        {
            get { return length; }
            // The value is clamped to 1..pattern.Length so that it stays a usable bound for the
            // column loops.
            set
            {
                length = value;
                if (length > pattern.Length) length = pattern.Length;
                else if (length <= 0) length = 1;
                dashPattern = null;
                Invalidate();
                OnPatternChanged();
            }

        }

        private void SetValue(int start, int end, bool value)
        {
            MiscHelpers.SwapIfNec(ref start, ref end);
            if (start < 0) start = 0;
            // Painting is clamped to the repeat length, so columns past the slider are never
            // changed.
            if (end >= length) end = length - 1;
            for (int a = start; a <= end; a++) pattern[a] = value;
            dashPattern = null;
            Invalidate();
            OnPatternChanged();

        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float[] DashPattern
        {
            get
            {
                if (dashPattern == null)
                {

                    tempList.Clear();
                    // Runs alternate dash, gap, dash and so on, starting with a dash. State
                    // therefore starts true, and a zero-length first run is dropped.
                    bool state = true;
                    int step = 0;
                    float offset = 0;
                    float leap;
                    for (int index = 0; index < length; index++)
                    {
                        if (pattern[index] != state)
                        {
                            state = pattern[index];
                            leap = (float)System.Math.Round((double)step / Height, 2);
                            if (leap > 0)
                            {
                                // A leading gap is held aside as offset instead of being written,
                                // so the array still starts with a dash.
                                if (tempList.Count == 0 & state) offset = leap;
                                else tempList.Add(leap);
                            }
                            step = 0;
                        }
                        step++;
                    }
                    leap = (float)System.Math.Round((double)step / Height, 2);
                    if (leap > 0) tempList.Add(leap);

                    // The held-back gap moves to the end: it is added to the last gap if the list
                    // ends with one, or else appended as a new gap. For example, with Height 10,
                    // length 30 and columns 5..19 on, offset is 0.5 and the list is 1.5, 1.0,
                    // giving 1.5, 1.5.
                    if (offset > 0 && tempList.Count > 0)
                    {
                        if (tempList.Count % 2 == 0) tempList[tempList.Count - 1] += offset;
                        else tempList.Add(offset);
                    }
                    dashPattern = tempList.ToArray();


                }
                return dashPattern;
            }
            set
            {
                // A null or empty array falls back to the single value 10.
                if (value == null || value.Length == 0) value = new float[] { 10 };
                float total = 0;
                foreach (float dash in value) total += dash;
                // The repeat length is the sum of the values in Height units, clamped by the
                // Length setter.
                Length = (int)(total * Height);
                for (int a = 0; a < pattern.Length; a++) pattern[a] = false;
                total = 0;
                int old = 0;
                int newInt;

                bool state = true;
                foreach (float leap in value)
                {
                    total += leap;
                    // Cumulative sums give the end column of each run, and runs alternate on and
                    // off starting with on. For example, Height 10 with values 2, 1 sets columns
                    // 0..19 on and 20..29 off.
                    newInt = (int)(total * Height);
                    for (int index = old; index < newInt && index < length; index++)
                    {
                        pattern[index] = state;
                    }
                    state = !state;
                    old = newInt;
                }
                dashPattern = value;
                Invalidate();
                OnPatternChanged();
            }
        }

        public event System.EventHandler PatternChanged;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Brush tBrush = Brushes.Black;
            Brush fBrush = Brushes.White;
            int x = 0;
            // Every column of the control is drawn, with x wrapping to 0 at length so that the
            // pattern appears repeated.
            for (int index = 0; index < Width; index++)
            {
                e.Graphics.FillRectangle(pattern[x] ? tBrush : fBrush, index, 0, 1, Height);
                x++;
                if (x >= length) x -= length;
            }

            using (Brush brush = new SolidBrush(Color.FromArgb(128, Color.Red)))
            {
                e.Graphics.FillRectangle(brush, length, 0, sliderWidth, Height);
            }

        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only growth reallocates the array; Length keeps its value.
            if (pattern.Length < Width)
            {
                var oldPattern = new bool[Width];
                pattern.CopyTo(oldPattern, 0);
                pattern = oldPattern;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mouseDownX = e.X;
            // A left press inside the grip starts a drag. Any other press paints, with the left
            // button setting columns and other buttons clearing them.
            if (e.Button == MouseButtons.Left && mouseDownX >= length && mouseDownX < length + sliderWidth)
            {
                sliderOffset = mouseDownX - length;
                movingSlider = true;
            }
            else
            {
                movingSlider = false;
                SetValue(mouseDownX, mouseDownX, e.Button == MouseButtons.Left);

            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.Button != MouseButtons.None)
            {
                if (movingSlider && e.Button == MouseButtons.Left)
                {
                    // Subtracting the grab offset makes the grip follow the pointer, and the
                    // Length setter clamps the result.
                    Length = e.X - sliderOffset;

                }
                else
                {
                    movingSlider = false;
                    SetValue(mouseDownX, e.X, e.Button == MouseButtons.Left);
                }

                mouseDownX = e.X;
            }
        }
        protected virtual void OnPatternChanged()
        {
          
            PatternChanged?.Invoke(this, System.EventArgs.Empty);
        }



        private readonly List<float> tempList = new List<float>();
    }
}
