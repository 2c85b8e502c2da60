/*
 * Shows a fixed set of colours as an owner-drawn list and converts between the selected item and
 * an ARGB value. The constructor fills Items with Color values, which OnDrawItem and SelectedColor
 * cast back to Color. The SelectedColor setter raises settingColor around its change of
 * SelectedIndex, so OnSelectedIndexChanged, which runs for that change, skips ColorWasChanged.
 */
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;

namespace QUARONEX.LibGo.WinForms.ColorPicker;

/// <summary>
/// A list of named colours, each drawn as a swatch with its name. Selecting an item raises
/// <see cref="ColorWasChanged"/>; setting <see cref="SelectedColor"/> from code selects the
/// matching item (or none) and raises nothing.
/// </summary>
public class ColorListBox : ListBox
{
    /// <summary>
    /// True only while the SelectedColor setter runs; the finally block clears it even if selecting
    /// throws.
    /// </summary>
    private bool settingColor;

    public event ColorWasChangedHandler ColorWasChanged;

    public ColorListBox(List<Color> colors)
    {
        // Owner drawing with a fixed item height makes OnDrawItem paint every item.
        DrawMode = DrawMode.OwnerDrawFixed;
        IntegralHeight = false;
        foreach (var color in colors)
            Items.Add(color);
    }

    public ARGB SelectedColor
    {
        // With nothing selected this yields default(ARGB).
        get => SelectedItem is Color c ? new ARGB(c) : default;
        set
        {
            settingColor = true;
            try
            {
                // The index stays -1 when no item equals the value, which clears the selection;
                // with duplicate colours the first match wins.
                int index = -1;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (new ARGB((Color)Items[i]) == value)
                    {
                        index = i;
                        break;
                    }
                }
                SelectedIndex = index;
            }
            finally
            {
                settingColor = false;
            }
        }
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        e.DrawBackground();
        // Guards against an index outside Items, such as -1, while the background and focus
        // rectangle are still drawn.
        if (e.Index >= 0 && e.Index < Items.Count)
        {
            var color = (Color)Items[e.Index];
            // The swatch is twice as wide as the row is high and inset by 2: a 16-pixel row gives
            // a 32 by 12 box at (Left+2, Top+2).
            var swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, e.Bounds.Height * 2, e.Bounds.Height - 4);
            using (var brush = new SolidBrush(color))
                e.Graphics.FillRectangle(brush, swatch);
            e.Graphics.DrawRectangle(Pens.Gray, swatch);
            var textRect = new Rectangle(swatch.Right + 4, e.Bounds.Top, e.Bounds.Width - swatch.Width - 6, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, color.Name, e.Font, textRect, e.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }
        e.DrawFocusRectangle();
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
        base.OnSelectedIndexChanged(e);
        if (!settingColor && SelectedItem is Color c)
            ColorWasChanged?.Invoke(this, new ARGB(c));
    }
}
