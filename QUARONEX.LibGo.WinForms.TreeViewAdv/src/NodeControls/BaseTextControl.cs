/*
 * Renders a node's label as a single line of text and measures it for layout. GetLabel turns the
 * node's value into text, and MeasureSize and Draw both go through it. TextAlign and Trimming feed
 * GetFlags, which only Draw uses, and setting either asks the tree to redraw. MeasureSize ignores
 * alignment and trimming, so it reports the label's natural width.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// Draws the bound value as one line of text. Within a column the text takes the rest of the
    /// column and is aligned and trimmed there.
    /// </summary>
    public abstract class BaseTextControl : InteractiveControl
    {
        private HorizontalAlignment textAlign = HorizontalAlignment.Left;
        private StringTrimming trimming = StringTrimming.None;

        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment TextAlign
        {
            get => textAlign;
            set
            {
                textAlign = value;
                // With no tree attached, the value is only stored; Draw reads it whenever it next
                // runs.
                Tree?.UpdateView();
            }
        }

        [DefaultValue(StringTrimming.None)]
        public StringTrimming Trimming
        {
            get => trimming;
            set
            {
                trimming = value;
                Tree?.UpdateView();
            }
        }

        /// <summary>
        /// Typing in the tree jumps to the next node whose label starts with the typed text.
        /// </summary>
        [DefaultValue(false)]
        public bool IncrementalSearchEnabled { get; set; }

        public virtual string GetLabel(TreeNodeAdv node)
        {
            // A null value, or a ToString that returns null, gives an empty label, so measuring
            // and drawing never receive null text.
            return GetValue(node)?.ToString() ?? string.Empty;
        }

        private TextFormatFlags GetFlags()
        {
            return TextHelper.TranslateAligmentToFlag(TextAlign) | TextHelper.TranslateTrimmingToFlag(Trimming)
                   | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
        }

        public override Size MeasureSize(TreeNodeAdv node, DrawContext context)
        {
            // An empty proposed size with SingleLine measures the untrimmed text, so a label
            // measuring 120 pixels is reported as 120 wide even in an 80-pixel column.
            var size = TextRenderer.MeasureText(context.Graphics, GetLabel(node), context.Font, Size.Empty,
                TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);
            return new Size(size.Width, size.Height);
        }

        public override void Draw(TreeNodeAdv node, DrawContext context)
        {
            // The label under an open editor is left to the editor.
            if (context.CurrentEditorOwner == this && Tree?.EditedNode == node)
                return;

            var label = GetLabel(node);
            var bounds = context.Bounds;
            var flags = GetFlags();
            // Disabled text is always gray. Enabled text uses the tree's fore colour, or the
            // system control-text colour when there is no tree.
            var color = context.Enabled ? Tree?.ForeColor ?? SystemColors.ControlText : SystemColors.GrayText;

            if (context.DrawSelection == DrawSelectionMode.Active || context.DrawSelection == DrawSelectionMode.Inactive)
            {
                // Only the text itself is highlighted, placed as the alignment puts it.
                var width = System.Math.Min(bounds.Width, TextRenderer.MeasureText(context.Graphics, label, context.Font, Size.Empty, flags).Width);
                // The width is capped at the bounds width, so a long label's highlight stays
                // inside the cell. For a centred label measuring 60 in bounds 100 wide at X 10, x
                // = 10 + (100 - 60) / 2 = 30.
                var x = TextAlign == HorizontalAlignment.Left ? bounds.X
                    : TextAlign == HorizontalAlignment.Right ? bounds.Right - width
                    : bounds.X + (bounds.Width - width) / 2;
                var active = context.DrawSelection == DrawSelectionMode.Active;
                // The fill is inset one pixel at the top and bottom. Inactive selection uses a
                // light fill and keeps the normal text colour.
                using (var brush = new SolidBrush(active ? SystemColors.Highlight : SystemColors.ControlLight))
                    context.Graphics.FillRectangle(brush, x, bounds.Y + 1, width, bounds.Height - 2);
                if (active)
                    color = SystemColors.HighlightText;
            }
            else if (context.DrawSelection == DrawSelectionMode.FullRowSelect && Tree != null && Tree.Focused)
            {
                // Full-row selection only changes the text colour, and only while the tree has
                // focus; no background is painted here.
                color = SystemColors.HighlightText;
            }

            // The text is drawn with the same flags that the highlight width was measured with, so
            // the fill and the text line up.
            TextRenderer.DrawText(context.Graphics, label, context.Font, bounds, color, flags);
        }
    }
}
