/*
 * Holds a column's header text, width, visibility, sort order and header alignment. Each setter
 * asks the owning tree to lay out and repaint again. A column not yet added has a null Owner and
 * skips that step.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// A column of a TreeViewAdv; node controls name it as their ParentColumn. Width changes,
    /// whether from code or from dragging the header edge, raise WidthChanged.
    /// </summary>
    [ToolboxItem(false), DesignTimeVisible(false)]
    public class TreeColumn : Component
    {
        private string header = string.Empty;
        private int width = 50;
        private bool isVisible = true;
        private SortOrder sortOrder = SortOrder.None;
        private HorizontalAlignment textAlign = HorizontalAlignment.Left;

        public event EventHandler WidthChanged;

        /// <summary>
        /// Set and cleared by TreeColumnCollection as the column is added, replaced or removed.
        /// </summary>
        internal TreeViewAdv Owner { get; set; }

        /// <summary>
        /// Position in the owner's Columns, or -1 when not added.
        /// </summary>
        [Browsable(false)]
        public int Index => Owner?.Columns.IndexOf(this) ?? -1;

        [Localizable(true)]
        public string Header
        {
            get => header;
            set
            {
                // Null is stored as empty, so readers of Header never get null.
                header = value ?? string.Empty;
                Owner?.UpdateView();
            }
        }

        [Localizable(true), DefaultValue(50)]
        public int Width
        {
            get => width;
            set
            {
                // Negative widths clamp to 0, so -5 becomes 0. If the width is already 0, nothing
                // further happens.
                value = Math.Max(0, value);
                if (width != value)
                {
                    width = value;
                    // WidthChanged is raised only for an actual change, and before the owner's
                    // UpdateView.
                    WidthChanged?.Invoke(this, EventArgs.Empty);
                    Owner?.UpdateView();
                }
            }
        }

        [DefaultValue(true)]
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    Owner?.UpdateView();
                }
            }
        }

        [DefaultValue(SortOrder.None)]
        public SortOrder SortOrder
        {
            get => sortOrder;
            set
            {
                // There is no equality check, unlike Width and IsVisible, so setting the same
                // value still asks for a redraw.
                sortOrder = value;
                Owner?.UpdateView();
            }
        }

        /// <summary>
        /// Alignment of the header text.
        /// </summary>
        [Localizable(true), DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlign
        {
            get => textAlign;
            set
            {
                textAlign = value;
                Owner?.UpdateView();
            }
        }

        public override string ToString()
        {
            // An empty header shows as the type name, so a list of columns never shows a blank
            // entry.
            return string.IsNullOrEmpty(Header) ? GetType().Name : Header;
        }
    }
}
