/*
 * A split button that acts for one chosen drop-down item: it shows that item's image, passes
 * clicks on the button part to it, and hides itself when no drop-down item is available.
 * UpdateAvailability should run after items are shown or hidden; it drops a hidden selection,
 * falls back to the first available menu item, and decides whether the arrow is drawn. The
 * selection is held in selectedToolStripItem and is set either directly or by item name. OnPaint
 * reads the same selection and the paintDropDown flag, and draws through a private button so the
 * owner's renderer draws the item in the split button's place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Controls
{
    public class CustomToolStripSplitButton : ToolStripSplitButton
    {
        /// <summary>
        /// Returns the new Available value. Example: three items with only one available gives
        /// Available true and paintDropDown false, so the arrow width becomes 0 and the whole
        /// button triggers that one item.
        /// </summary>
        public bool UpdateAvailability()
        {
            ToolStripMenuItem firstAvailable = null;
            int availableCount = 0;
            ToolStripMenuItem selectedItem = this.selectedToolStripItem;
            foreach (ToolStripItem item in this.DropDownItems)
            {
                if (item.Available)
                {
                    // The null check repeats while available items are not menu items, so a
                    // leading separator is skipped and the first available ToolStripMenuItem is
                    // kept.
                    if (firstAvailable == null)
                    {
                        firstAvailable = item as ToolStripMenuItem;
                    }
                    availableCount += 1;
                }
                else
                {
                    // A selection that has been hidden is dropped so that the first available item
                    // can take its place.
                    if (item == selectedItem)
                    {
                        selectedItem = null;
                    }
                }
            }
            this.Available = (availableCount > 0);
            if (selectedItem == null)
            {
                selectedItem = firstAvailable;
            }
            // Goes through the setter even when the item is unchanged, which also refreshes the
            // cached Enabled state.
            this.SelectedToolStripItem = selectedItem;

            if (this.Available)
            {
                // The arrow only matters when there is more than one item to pick from; with a
                // width of 0 the button part covers the whole control.
                this.paintDropDown = availableCount > 1;
                if (this.paintDropDown)
                    this.DropDownButtonWidth = (int)(GuiHelpers.DpiScaling * 9);
                else
                    this.DropDownButtonWidth = 0;
            }

            return this.Available;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStripMenuItem SelectedToolStripItem
        {
            get
            {
                return this.selectedToolStripItem;
            }
            set
            {
                // Setting null clears the selection but leaves Text and ToolTipText as they were.
                if (this.selectedToolStripItem != value)
                {
                    this.selectedToolStripItem = value;
                    if (this.selectedToolStripItem != null)
                    {
                        this.selectedIsEnabled = this.selectedToolStripItem.Enabled;
                        this.Text = this.selectedToolStripItem.Text;
                        // Turns the escaped "&&" back into "&", because the tooltip does not use
                        // mnemonic escaping.
                        this.ToolTipText = this.selectedToolStripItem.Text?.Replace("&&", "&");
                    }
                    this.Invalidate();
                }
                else if (this.selectedToolStripItem != null)
                {
                    // Setting the same item again only repaints if its Enabled state has changed
                    // since it was cached.
                    if (this.selectedIsEnabled != this.selectedToolStripItem.Enabled)
                    {
                        this.selectedIsEnabled = this.selectedToolStripItem.Enabled;
                        this.Invalidate();
                    }
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Rebuilt on every hover so that later changes to the item's text show up in the
            // tooltip.
            this.ToolTipText = this.selectedToolStripItem?.Text?.Replace("&&", "&");
            base.OnMouseEnter(e);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedToolStripItemName
        {
            get
            {
                return this.selectedToolStripItem?.Name;
            }
            set
            {
                // Null or empty names are ignored. Only available menu items are matched, and if
                // no item matches, the selection stays as it was.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                if (this.SelectedToolStripItemName != value)
                {
                    foreach (ToolStripItem item in this.DropDownItems)
                    {
                        if (item.Available)
                        {
                            if (item is ToolStripMenuItem menuItem)
                            {
                                if (menuItem.Name == value)
                                {
                                    this.SelectedToolStripItem = menuItem;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Base is not called, so the click goes only to the selected item, and only while that
        /// item is enabled and available.
        /// </summary>
        protected override void OnButtonClick(EventArgs e)
        {
            if (this.selectedToolStripItem == null ||
                !this.selectedToolStripItem.Enabled ||
                !this.selectedToolStripItem.Available)
            {
                return;
            }
            this.selectedToolStripItem.PerformClick();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The base paint draws the arrow and the hover and press states; it is skipped when
            // there is no arrow, so the highlight is drawn on the private button instead.
            if (this.paintDropDown)
                base.OnPaint(e);
            if (this.selectedToolStripItem != null)
            {
                if (Owner?.Renderer != null)
                {
                    ToolStripMenuItem item = this.selectedToolStripItem;
                    // Example: a 16x16 image size with a scaling of 1 gives an offset of 2, a
                    // 20x20 background, and the image drawn at ButtonBounds plus (2,2).
                    int offset = (int)(GuiHelpers.DpiScaling * 2);
                    var imageSize = Owner.ImageScalingSize;

                    this.dummy.Checked = item.Checked;
                    this.dummy.Image = item.Image;
                    this.dummy.AutoSize = false;
                    this.dummy.Size = new Size(imageSize.Width + 2 * offset, imageSize.Height + 2 * offset);
                    // The hover and press highlight is shown here only when the base paint did not
                    // already draw it.
                    this.dummy.IsSelected = !this.paintDropDown && this.Selected;
                    this.dummy.IsPressed = !this.paintDropDown && this.Pressed;
                    this.dummy.Enabled = item.Enabled && item.Available;

                    DisplayStyle = ToolStripItemDisplayStyle.Image;
                    Owner.Renderer.DrawButtonBackground(new ToolStripItemRenderEventArgs(e.Graphics, this.dummy));

                    Rectangle imageRect = this.ButtonBounds;
                    imageRect.X += offset;
                    imageRect.Y += offset;
                    imageRect.Width = imageSize.Width;
                    imageRect.Height = imageSize.Height;

                    Owner.Renderer.DrawItemImage(new ToolStripItemImageRenderEventArgs(e.Graphics, this.dummy, imageRect));
                }
            }
        }

        /// <summary>
        /// Selected and Pressed are read-only on ToolStripButton; these fields let OnPaint set the
        /// state that the renderer sees.
        /// </summary>
        class DummyToolStripButton : ToolStripButton
        {
            public bool IsSelected;
            public bool IsPressed;

            public override bool Selected => this.IsSelected;
            public override bool Pressed => this.IsPressed;
        }

        ToolStripMenuItem selectedToolStripItem;
        bool selectedIsEnabled;
        /// <summary>
        /// Starts true, so the base paint runs until UpdateAvailability has been called.
        /// </summary>
        bool paintDropDown = true;
        readonly DummyToolStripButton dummy = new DummyToolStripButton();
    }
}
