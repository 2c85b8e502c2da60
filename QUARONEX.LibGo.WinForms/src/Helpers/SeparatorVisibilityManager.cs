/*
 * Hides redundant separators in tool strips and their menus: leading, repeated and trailing ones.
 * Strips and untagged menus with no visible content are hidden too. An instance counts
 * registrations of tool strips, with drop-down menus resolved to their owning strip, so one call
 * refreshes all of them and saves or restores split button selections by button name. The menu
 * pass also reports whether every visible item needs a host, and that flag adjusts the menu text
 * through ExtensionConfig.GetAdjustedName.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class SeparatorVisibilityManager
{
    /// <summary>
    /// Each AddToolStrip call adds one usage and each RemoveToolStrip call removes one; the
    /// refresh, save and load methods iterate its Keys.
    /// </summary>
    private readonly Collections.UsageCounter<ToolStrip> usedToolStrips = new();

    public static void UpdateSeparatorVisibilities(ToolStrip toolStrip, bool setToolStripVisibility = true)
    {
        var lastToolStripItem = default(ToolStripItem);

        // True means the last shown item was a separator or nothing has been shown yet. Starting
        // with true hides leading separators. For example [Sep, A, Sep, Sep, B, Sep] shows A, the
        // first middle separator and B, and hides the rest; the trailing separator is hidden after
        // the loop.
        bool separatorDisplayed = true;
        bool contentDisplayed = false;

        foreach (ToolStripItem item in toolStrip.Items)
        {
            if (item is ToolStripSeparator)
            {
                if (!separatorDisplayed)
                {
                    separatorDisplayed = true;

                    if (!item.Available)
                    {
                        item.Available = true;
                    }

                    // Remembers a shown separator that has no content after it yet; any later
                    // visible content resets it to null.
                    lastToolStripItem = item;
                }
                else
                {
                    if (item.Available)
                    {
                        item.Available = false;
                    }
                }
            }
            else
            {
                // When UpdateAvailability returns false, the item falls through to the later
                // branches, so its Available value still decides whether it counts as content.
                if (item is Controls.CustomToolStripSplitButton splitButton &&
                    splitButton.UpdateAvailability())
                {
                    contentDisplayed = true;
                    separatorDisplayed = false;
                    lastToolStripItem = null;
                }
                else if (item is ToolStripMenuItem menu &&
                         menu.DropDownItems.Count > 0)
                {
                    // The menu is updated before its Available value is read, so an untagged menu
                    // that ends up empty is not counted as content; the host flag it returns is
                    // not used here.
                    UpdateSeparatorVisibilities(menu);
                    if (item.Available)
                    {
                        contentDisplayed = true;
                        separatorDisplayed = false;
                        lastToolStripItem = null;
                    }
                }
                else if (item.Available)
                {
                    contentDisplayed = true;
                    separatorDisplayed = false;
                    lastToolStripItem = null;
                }
            }
        }

        if (lastToolStripItem != null && lastToolStripItem.Available)
        {
            lastToolStripItem.Available = false;
        }

        // With false the strip's visibility is left untouched; Visible is compared first so the
        // property is set only when it changes.
        if (setToolStripVisibility && toolStrip.Visible != contentDisplayed)
        {
            toolStrip.Visible = contentDisplayed;
        }
    }

    /// <summary>
    /// Applies the same separator rules to the drop-down items and recurses into submenus. It
    /// returns true when every available non-separator item needs a host, and also when there is
    /// none. An item's need comes from its IKeyControl tag if it has one, otherwise from its
    /// submenu's result, and is false for a plain leaf. For example, a tagged item that requires
    /// the extension plus a submenu returning false gives false.
    /// </summary>
    public static bool UpdateSeparatorVisibilities(ToolStripMenuItem menu)
    {
        var lastSeparator = default(ToolStripSeparator);

        bool separatorDisplayed = true;
        bool contentDisplayed = false;

        bool hostSideNeedsHost = true;

        foreach (ToolStripItem item in menu.DropDownItems)
        {
            bool childNeedsHost = false;
            if (item is ToolStripMenuItem childMenu &&
                childMenu.DropDownItems.Count > 0)
            {
                // The recursion runs before the item's own checks, whether or not the item is
                // available, so a submenu's Available value already reflects its contents.
                childNeedsHost = UpdateSeparatorVisibilities(childMenu);
            }

            if (item is ToolStripSeparator)
            {
                if (!separatorDisplayed)
                {
                    separatorDisplayed = true;

                    if (!item.Available)
                    {
                        item.Available = true;
                    }

                    lastSeparator = item as ToolStripSeparator;
                }
                else
                {
                    if (item.Available)
                    {
                        item.Available = false;
                    }
                }
            }
            else if (item.Available)
            {
                contentDisplayed = true;
                separatorDisplayed = false;
                lastSeparator = null;

                if (item.Tag is IKeyControl control)
                {
                    childNeedsHost = control.RequiresInternalExtension;
                }

                // Only available items feed the flag; hidden items and separators never make it
                // false.
                hostSideNeedsHost &= childNeedsHost;
            }
        }

        if (lastSeparator != null && lastSeparator.Available)
        {
            lastSeparator.Available = false;
        }

        if (menu != null)
        {
            var menuItemNotNull = menu;

            // Only untagged menus get their availability set here; a tagged menu keeps its own.
            if (menuItemNotNull.Available != contentDisplayed && menuItemNotNull.Tag == null)
            {
                menuItemNotNull.Available = contentDisplayed;
            }

            // The text is adjusted only when the menu has visible content.
            if (contentDisplayed)
            {
                menuItemNotNull.Text = QUARONEX.LibGo.Helpers.ExtensionConfig.GetAdjustedName(menuItemNotNull.Text, hostSideNeedsHost);
            }
        }

        return hostSideNeedsHost;
    }
    /// <summary>
    /// A drop-down menu is not registered itself; the call climbs through OwnerItem.Owner, level by
    /// level for nested menus, until it reaches a strip that is not a drop-down. A drop-down with
    /// no owner item is ignored.
    /// </summary>
    public void AddToolStrip(ToolStrip/*?*/ toolStrip)
    {
        if (toolStrip != null)
        {
            if (toolStrip is ToolStripDropDownMenu menu)
            {
                var ownerItem = menu.OwnerItem;
                if (ownerItem != null)
                {
                    AddToolStrip(ownerItem.Owner);
                }
            }
            else
            {
                usedToolStrips.AddUsage(toolStrip);
            }
        }
    }
    public void RemoveToolStrip(ToolStrip/*?*/ toolStrip)
    {
        if (toolStrip != null)
        {
            usedToolStrips.RemoveUsage(toolStrip);
        }
    }

    /// <summary>
    /// This will refresh the separator visibilities for the
    /// specified tool strips
    /// </summary>
    public void UpdateSeparatorVisibilities()
    {
        // Uses the static overload with its default, so a registered strip with nothing visible is
        // also hidden.
        foreach (var toolStrip in usedToolStrips.Keys)
        {
            UpdateSeparatorVisibilities(toolStrip);
        }
    }

    /// <summary>
    /// Fills the dictionary to be used with
    /// <see cref="LoadSplitButtonsSelectedItems"/>.
    /// </summary>
    public void SaveSplitButtonsSelectedItems(Dictionary<string, string> splitButtonsSelectedItems)
    {
        // Only the top-level items of each registered strip are scanned, and buttons with no name
        // or no selected item are skipped.
        foreach (var toolStrip in usedToolStrips.Keys)
        {
            foreach (ToolStripItem item in toolStrip.Items)
            {
                if (item is Controls.CustomToolStripSplitButton button && !string.IsNullOrEmpty(button.Name))
                {
                    var selectedItemName = button.SelectedToolStripItemName;

                    if (!string.IsNullOrEmpty(selectedItemName))
                    {
                        // An existing entry is overwritten, so with two buttons of the same name
                        // in different strips, the one visited last wins.
                        if (!splitButtonsSelectedItems.TryAdd(button.Name, selectedItemName))
                        {
                            splitButtonsSelectedItems[button.Name] = selectedItemName;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the dictionary created by <see cref="SaveSplitButtonsSelectedItems"/>.
    /// </summary>
    public void LoadSplitButtonsSelectedItems(Dictionary<string, string> splitButtonsSelectedItems)
    {
        foreach (var toolStrip in usedToolStrips.Keys)
        {
            foreach (ToolStripItem item in toolStrip.Items)
            {
                if (item is Controls.CustomToolStripSplitButton button && !string.IsNullOrEmpty(button.Name))
                {
                    // A button with no entry keeps its current selection.
                    if (splitButtonsSelectedItems.TryGetValue(button.Name, out string selectedItemName))
                    {
                        button.SelectedToolStripItemName = selectedItemName;
                    }
                }
            }
        }
    }
}
