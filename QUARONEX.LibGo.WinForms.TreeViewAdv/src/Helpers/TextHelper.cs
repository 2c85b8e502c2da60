/*
 * Converts WinForms HorizontalAlignment and GDI+ StringTrimming values into the StringAlignment
 * and TextFormatFlags that DrawString and TextRenderer take. The three methods are stateless and
 * independent, and each falls back to a centered or default value for any input it does not match.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers
{
    public static class TextHelper
    {
        /// <summary>
        /// Left gives Near and Right gives Far; Center and any undefined value give Center.
        /// </summary>
        public static StringAlignment TranslateAligment(HorizontalAlignment alignment)
        {
            if (alignment == HorizontalAlignment.Left)
            {
                return StringAlignment.Near;
            }

            if (alignment == HorizontalAlignment.Right)
            {
                return StringAlignment.Far;
            }

            return StringAlignment.Center;
        }

        /// <summary>
        /// Same mapping as TranslateAligment, but as TextRenderer flags; anything not Left or Right
        /// gives HorizontalCenter.
        /// </summary>
        public static TextFormatFlags TranslateAligmentToFlag(HorizontalAlignment alignment)
        {
            if (alignment == HorizontalAlignment.Left)
            {
                return TextFormatFlags.Left;
            }

            if (alignment == HorizontalAlignment.Right)
            {
                return TextFormatFlags.Right;
            }

            return TextFormatFlags.HorizontalCenter;
        }

        public static TextFormatFlags TranslateTrimmingToFlag(StringTrimming trimming)
        {
            switch (trimming)
            {
                // None and Character both give Default, so no trimming flag is passed for them.
                case StringTrimming.None:
                    return TextFormatFlags.Default;

                case StringTrimming.Character:
                    return TextFormatFlags.Default;

                // Word maps to WordBreak, which wraps the text over lines.
                case StringTrimming.Word:
                    return TextFormatFlags.WordBreak;

                case StringTrimming.EllipsisWord:
                    return TextFormatFlags.WordEllipsis;

                case StringTrimming.EllipsisCharacter:
                    return TextFormatFlags.EndEllipsis;

                case StringTrimming.EllipsisPath:
                    return TextFormatFlags.PathEllipsis;

                // Undefined trimming values also fall back to Default.
                default:
                    return TextFormatFlags.Default;
            }
        }
    }
}
