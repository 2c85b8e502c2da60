/*
 * Attaches a context menu to a PropertyGrid that can reset the selected property, the properties
 * of a selected category or every property of a PropBag, and can collapse or expand all
 * categories. The constructor builds the menu once. Initialize binds it to a grid and bag, and
 * Unload detaches it. Each time the menu is about to open, item availability is recomputed from
 * the grid's selected item, and the opening is cancelled when no item is available.
 * Single-property resets go through the grid, while category resets write to each PropSpec
 * directly and then raise the bag's change notification once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.WinForms.Helpers
{
    public class PropertyContextMenuHelper : IDisposable
    {
        protected System.Windows.Forms.ToolStripMenuItem menuItemResetSelected;
        protected System.Windows.Forms.ToolStripMenuItem menuItemResetCategory;
        protected System.Windows.Forms.ToolStripMenuItem menuItemResetAll;
        protected System.Windows.Forms.ToolStripMenuItem menuItemCollapseAllCategories;
        protected System.Windows.Forms.ToolStripMenuItem menuItemExpandAllCategories;

        protected System.Windows.Forms.ContextMenuStrip contextMenu;

        protected System.Windows.Forms.PropertyGrid propertyGrid;
        protected PropBag currentPropBag;

        /// <summary>
        /// When false, Reset All is never made available, because the popup handler ANDs this flag
        /// into its check.
        /// </summary>
        protected bool useResetAll = true;

        public PropertyContextMenuHelper()
        {
            contextMenu = new ContextMenuStrip();
            // The wrapper is subscribed rather than contextMenu_Popup itself, so the cancel
            // decision always runs after any overridden visibility logic.
            contextMenu.Opening += contextMenu_PopupWrapped;

            // Reset selected property.
            this.menuItemResetSelected = contextMenu.Items.Add(
                ResLibGoStrings.Reset_Property,
                null,
                OnResetProperty) as ToolStripMenuItem;

            // Reset properties in category.
            this.menuItemResetCategory = contextMenu.Items.Add(
                ResLibGoStrings.Reset_properties_in_category,
                null,
                OnResetCategory) as ToolStripMenuItem;

            // Reset all properties.
            this.menuItemResetAll = contextMenu.Items.Add(
                ResLibGoStrings.Reset_All_Properties,
                null,
                OnResetAllProperties) as ToolStripMenuItem;

            // Collapse all categories.
            this.menuItemCollapseAllCategories = contextMenu.Items.Add(
                ResLibGoStrings.Collapse_all_categories,
                null,
                OnCollapseAllCategories) as ToolStripMenuItem;

            // Expand all categories.
            this.menuItemExpandAllCategories = contextMenu.Items.Add(
                ResLibGoStrings.Expand_all_categories,
                null,
                OnExpandAllCategories) as ToolStripMenuItem;
        }

        /// <summary>
        /// Replaces any ContextMenuStrip the grid already had. A null grid throws on the assignment
        /// below.
        /// </summary>
        public virtual void Initialize(PropertyGrid propertyGrid, PropBag currentPropBag)
        {
            this.propertyGrid = propertyGrid;
            this.currentPropBag = currentPropBag;
            this.propertyGrid.ContextMenuStrip = contextMenu;
        }

        /// <summary>
        /// Clears both fields so the popup and reset handlers see no bag and skip their work. This
        /// does not dispose the menu; Dispose does that.
        /// </summary>
        public virtual void Unload()
        {
            if (this.propertyGrid != null)
            {
                this.propertyGrid.ContextMenuStrip = null;
            }

            this.propertyGrid = null;
            this.currentPropBag = null;
        }

        /// <summary>
        /// If every item ends up with Available false, e.g. a category item with no resettable
        /// children, already collapsed, not expandable, and no resettable property in the bag, the
        /// menu is not shown at all.
        /// </summary>
        void contextMenu_PopupWrapped(object sender, CancelEventArgs e)
        {
            contextMenu_Popup(sender, e);
            e.Cancel = contextMenu.Items.Cast<ToolStripItem>()
                .All(i => !i.Available);
        }

        /// <summary>
        /// When no bag is bound or nothing is selected, no availability is changed, so items keep
        /// the state from the previous opening; on first use that means all of them are available.
        /// </summary>
        protected virtual void contextMenu_Popup(object sender, CancelEventArgs e)
        {
            // Set visibility of menu items.
            if ((this.currentPropBag != null)
                && (this.propertyGrid.SelectedGridItem != null))
            {
                bool isResttable = IsResettable(this.propertyGrid.SelectedGridItem);
                bool hasResettable = CategoryContainsResettable(this.propertyGrid.SelectedGridItem);

                bool resettable = useResetAll && ContainsResettable(this.currentPropBag);
                bool collapsable = CanCollapse(this.propertyGrid.SelectedGridItem);
                bool expandable = CanExpand(this.propertyGrid.SelectedGridItem);

                this.menuItemResetSelected.Available = isResttable;
                this.menuItemResetCategory.Available = hasResettable;
                this.menuItemResetAll.Available = resettable;

                this.menuItemCollapseAllCategories.Available = collapsable;
                this.menuItemExpandAllCategories.Available = expandable;
            }
        }

        /// <summary>
        /// Returns true on the first spec that is both browsable and resettable. An empty PropSpecs
        /// collection gives false.
        /// </summary>
        static bool ContainsResettable(PropBag propBag)
        {
            foreach (var item in propBag.PropSpecs.Values)
            {
                if (item.Browsable && item.CanResetValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at the direct children of a category item; any other item type gives false.
        /// </summary>
        static bool CategoryContainsResettable(GridItem item)
        {
            if (item.GridItemType == GridItemType.Category)
            {
                foreach (GridItem childItem in item.GridItems)
                {
                    if (IsResettable(childItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only properties described by a PropSpecDescriptor count. Items with any other descriptor
        /// type are never resettable here. CanResetValue is called with no component.
        /// </summary>
        static bool IsResettable(GridItem item)
        {
            if (item.GridItemType == GridItemType.Property)
            {
                var propertyDescriptor = item.PropertyDescriptor as PropBag.PropSpecDescriptor;
                if (propertyDescriptor != null
                    && propertyDescriptor.IsBrowsable
                    && propertyDescriptor.CanResetValue(null))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Depends only on the selected item, not on the other categories. An expanded category
        /// shows Collapse, and a property item shows neither Collapse nor Expand.
        /// </summary>
        static bool CanCollapse(GridItem item)
        {
            return (item.GridItemType == GridItemType.Category) &&
                item.Expanded;
        }

        /// <summary>
        /// A collapsed category still needs Expandable to be true before Expand all is offered.
        /// </summary>
        static bool CanExpand(GridItem item)
        {
            return (item.GridItemType == GridItemType.Category) &&
                !item.Expanded &&
                item.Expandable;
        }

        /// <summary>
        /// Rechecks the same condition as IsResettable at click time, then lets the grid reset the
        /// selected property itself.
        /// </summary>
        protected void OnResetProperty(object sender, EventArgs e)
        {
            if ((this.currentPropBag != null)
                && (this.propertyGrid.SelectedGridItem != null))
            {
                var propertyDescriptor = this.propertyGrid.SelectedGridItem.PropertyDescriptor as PropBag.PropSpecDescriptor;
                if (propertyDescriptor != null
                    && propertyDescriptor.IsBrowsable
                    && propertyDescriptor.CanResetValue(null))
                {
                    this.propertyGrid.ResetSelectedProperty();
                }
            }
        }

        protected void OnResetCategory(object sender, EventArgs e)
        {
            if ((this.currentPropBag != null)
                && (this.propertyGrid.SelectedGridItem != null)
                && (this.propertyGrid.SelectedGridItem.GridItemType == GridItemType.Category))
            {
                // Tracks whether anything changed, so the bag is notified only once and only when
                // at least one reset happened.
                bool resetted = false;
                foreach (GridItem childItem in this.propertyGrid.SelectedGridItem.GridItems)
                {
                    var propertyDescriptor = childItem.PropertyDescriptor as PropBag.PropSpecDescriptor;
                    if (propertyDescriptor != null
                        && propertyDescriptor.IsBrowsable
                        && propertyDescriptor.CanResetValue(null))
                    {
                        // Resets the spec directly instead of through the grid, which is why the
                        // change notification below must be raised by hand.
                        propertyDescriptor.PropSpec.ResetValue();
                        resetted = true;
                    }
                }

                if (resetted)
                {
                    this.currentPropBag.OnPropBagChanged();
                }
            }
        }

        protected void OnResetAllProperties(object sender, EventArgs e)
        {
            // Does nothing when no bag is bound.
            this.currentPropBag?.ResetAll();
        }

        /// <summary>
        /// Dereferences propertyGrid without a check. The menu reaches a grid only through
        /// Initialize.
        /// </summary>
        void OnCollapseAllCategories(object sender, EventArgs e)
        {
            this.propertyGrid.CollapseAllGridItems();
        }

        void OnExpandAllCategories(object sender, EventArgs e)
        {
            this.propertyGrid.ExpandAllGridItems();
        }

        /// <summary>
        /// Only the owned ContextMenuStrip is released. With disposing false, nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.contextMenu.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
