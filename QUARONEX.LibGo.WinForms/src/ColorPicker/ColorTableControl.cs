/*
 * Draws a list of colours as a grid of equal fields and lets the left mouse button pick one.
 * fieldRect turns an index into its rectangle and serves both OnPaint and OnMouseDown, so drawing
 * and hit testing always agree. selectedColor is compared with every field while painting, so
 * every field of that colour gets the frame. Only a click raises ColorWasChanged, after
 * SelectedColor has stored the colour and invalidated.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.WinForms.ColorPicker;

/// <summary>
/// A table of colour fields, a given number a row. Clicking a field selects its colour and raises
/// <see cref="ColorWasChanged"/>; setting <see cref="SelectedColor"/> from code raises nothing.
/// </summary>
public class ColorTableControl : Control
{
    private const int Spacing = 3;

    /// <summary>
    /// This is the caller's list itself, not a copy, so changes to it show at the next paint and
    /// count at the next click.
    /// </summary>
    private readonly List<Color> colors;
    private readonly int columns;
    private Size fieldSize = new Size(16, 16);
    private ARGB selectedColor;

    public event ColorWasChangedHandler ColorWasChanged;

    public ColorTableControl(List<Color> colors, int columns)
    {
        this.colors = colors;
        // At least one column, so fieldRect never divides by zero.
        this.columns = Math.Max(1, columns);
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    public Size FieldSize
    {
        get => fieldSize;
        set
        {
            fieldSize = value;
            Invalidate();
        }
    }

    public ARGB SelectedColor
    {
        get => selectedColor;
        set
        {
            selectedColor = value;
            Invalidate();
        }
    }

    private Rectangle fieldRect(int index)
    {
        // Fields run row by row: with 4 columns and 16 by 16 fields, index 5 is column 1, row 1,
        // so its top left is 3 + 1*(16+3) = 22 on both axes.
        int col = index % columns, row = index / columns;
        return new Rectangle(Spacing + col * (fieldSize.Width + Spacing), Spacing + row * (fieldSize.Height + Spacing),
            fieldSize.Width, fieldSize.Height);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        var g = e.Graphics;
        for (int i = 0; i < colors.Count; i++)
        {
            var r = fieldRect(i);
            using (var brush = new SolidBrush(colors[i]))
                g.FillRectangle(brush, r);
            if (new ARGB(colors[i]) == selectedColor)
            {
                // The selected field gets a black frame 2 pixels out and a white one 1 pixel out,
                // both drawn in the spacing around it.
                g.DrawRectangle(Pens.Black, r.Left - 2, r.Top - 2, r.Width + 3, r.Height + 3);
                g.DrawRectangle(Pens.White, r.Left - 1, r.Top - 1, r.Width + 1, r.Height + 1);
            }
            else
            {
                // DrawRectangle covers Width+1 pixels, so the -1 keeps the grey outline inside the
                // field.
                g.DrawRectangle(Pens.Gray, r.Left, r.Top, r.Width - 1, r.Height - 1);
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button != MouseButtons.Left)
            return;
        for (int i = 0; i < colors.Count; i++)
        {
            // Clicks in the spacing between fields match nothing and change nothing.
            if (fieldRect(i).Contains(e.Location))
            {
                SelectedColor = new ARGB(colors[i]);
                ColorWasChanged?.Invoke(this, selectedColor);
                return;
            }
        }
    }
}
