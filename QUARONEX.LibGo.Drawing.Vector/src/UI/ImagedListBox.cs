/*
 * Shows each bound item as an owner-drawn cell with a preview image in a box and the item's text
 * centred beneath it. BindListItems stores the list and icon size, derives the row height and
 * column width from them, then makes the list the data source. The overridden OnPaint fills the
 * background and calls OnDrawItem for each item whose rectangle meets the clip area, passing a
 * Selected or Default state. OnDrawItem reads items from the stored list, so after UnbindListItems
 * it paints only backgrounds. Previews are drawn through a replaceable delegate.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.Drawing.Vector.UI;

public class ImagedListBox : ListBox
{
    private IList itemList;
    private Size iconSize;

    /// <summary>
    /// Padding is the pixel gap above the icon and below the text; fontHeight is the height
    /// reserved for the text row.
    /// </summary>
    private int padding = 5, fontHeight = 12;

    public bool DrawBox;

    /// <summary>
    /// The default casts each item to IPreviewable, so items bound without a replacement delegate
    /// must implement it.
    /// </summary>
    public Action<object, Graphics, Rectangle> DrawPreviewAction = delegate(object obj, Graphics graphics,
                                                                                  Rectangle rectangle)
    {
        ((IPreviewable) obj).DrawPreview(SymbolCacheInstance.DefaultSymbolCacheInstance, graphics, rectangle,
                                    Symbology.DisplayDpi, 0);
    };

    public ImagedListBox()
    {
        // With UserPaint set, OnPaint below does the drawing and calls OnDrawItem itself for the
        // visible items.
        SetStyle(
            ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        DrawMode = DrawMode.OwnerDrawFixed;
        IntegralHeight = false;
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        base.ScaleControl(factor, specified);
        // The text height follows the horizontal scale factor, so a factor of 1.5 gives 18; it
        // only changes ItemHeight on the next BindListItems call.
        fontHeight = (int) (factor.Width*12);
    }

    public void UnbindListItems()
    {
        itemList = null;
        DataSource = null;
    }

    public void BindListItems(IList itemList, Size iconSize)
    {
        BindListItems(itemList, iconSize, false);
    }

    public void BindListItems(IList itemList, Size iconSize, bool multiColumn)
    {
        this.itemList = itemList;
        this.iconSize = iconSize;

        // For a 32x32 icon with fontHeight 12 and padding 5, the height is 32+12+10+3 = 57 and the
        // column width is 42.
        ItemHeight = iconSize.Height + fontHeight + 2*padding + 3;
        ColumnWidth = iconSize.Width + 2*padding;
        MultiColumn = multiColumn;

        DataSource = itemList;
        // Clearing the selection after binding leaves no item selected at the start.
        ClearSelected();
    }

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        base.OnDrawItem(e);
        // A negative index means there is no item to draw.
        if (e.Index <= -1) return;

        e.DrawBackground();

        if (itemList != null)
        {
            object item = itemList[e.Index];

            string text = item.ToString();
            SizeF stringSize = GdiStringMeasurer.MeasureString(text, e.Font);
            // The measured width centres the text, but the height is fixed to fontHeight so the
            // text's bottom sits padding pixels above the cell's bottom for any font.
            stringSize.Height = fontHeight;

            // The icon is centred across the cell width and placed padding pixels below the cell's
            // top.
            Rectangle rect = new Rectangle(
                e.Bounds.X + (e.Bounds.Width - iconSize.Width)/2,
                e.Bounds.Y + padding,
                iconSize.Width,
                iconSize.Height);

            if (DrawBox)
            {
                // The border is drawn one pixel outside the icon area so the preview does not
                // cover it.
                e.Graphics.DrawRectangle(Pens.Black, rect.X - 1, rect.Y - 1, rect.Width + 1, rect.Height + 1);
            }

            // The white fill gives every preview the same backdrop, whether or not the cell is
            // selected.
            e.Graphics.FillRectangle(Brushes.White, rect);
            DrawPreviewAction(item, e.Graphics, rect);

            using (SolidBrush sb = new SolidBrush(e.ForeColor))
                e.Graphics.DrawString(
                    text,
                    e.Font,
                    sb,
                    e.Bounds.X + (e.Bounds.Width - (int) stringSize.Width)/2,
                    e.Bounds.Y + e.Bounds.Height - (int) stringSize.Height - padding);

            e.DrawFocusRectangle();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        // Define the region to set the invalide area.  Invalid area will not redrawn.
        Region invalidRegion = new Region(e.ClipRectangle);

        // Define the background.
        e.Graphics.FillRegion(new SolidBrush(this.BackColor), invalidRegion);

        if (Items.Count > 0)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // Draw items one by one which is getting redrawn.
                Rectangle rectangleItem = GetItemRectangle(i);
                if (e.ClipRectangle.IntersectsWith(rectangleItem))
                {
                    // SelectionMode.None matches none of these branches, so its items always draw
                    // in the Default state.
                    if ((SelectionMode == SelectionMode.One && this.SelectedIndex == i)
                        || (SelectionMode == SelectionMode.MultiSimple && SelectedIndices.Contains(i))
                        || (SelectionMode == SelectionMode.MultiExtended && SelectedIndices.Contains(i)))
                    {
                        OnDrawItem(
                            new DrawItemEventArgs(e.Graphics, this.Font,
                                                  rectangleItem, i,
                                                  DrawItemState.Selected, this.ForeColor,
                                                  this.BackColor));
                    }
                    else
                    {
                        OnDrawItem(
                            new DrawItemEventArgs(e.Graphics, this.Font,
                                                  rectangleItem, i,
                                                  DrawItemState.Default, this.ForeColor,
                                                  this.BackColor));
                    }

                    invalidRegion.Complement(rectangleItem);
                }
            }
        }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        Invalidate();
    }

    static int compareInversed(int a, int b)
    {
        // Swapping the operands reverses the order, so the sort is descending.
        return b.CompareTo(a);
    }

    /// <summary>
    /// Because the VirtualPointSymbol get removed while rendering the selected indices become stale.
    /// Sorting the array inverse allows the individual symbols to be removed correcty.
    /// </summary>
    public int[] GetSelectedIndicesInversed()
    {
        int[] selectedIndices = new int[SelectedIndices.Count];
        SelectedIndices.CopyTo(selectedIndices, 0);

        // For example, selected indices {1,4,2} become {4,2,1}, so removing items from the highest
        // index first keeps the lower indices valid.
        Array.Sort(selectedIndices, compareInversed);
        return selectedIndices;
    }
}
