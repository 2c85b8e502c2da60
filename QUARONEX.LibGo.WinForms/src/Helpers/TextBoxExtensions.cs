using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers;

/// <summary>
/// Source and more details:
/// http://www.codeproject.com/KB/vb/textboxappendtext.aspx
/// http://msdn.microsoft.com/en-us/library/ms644904%28v=vs.85%29.aspx
/// http://msdn.microsoft.com/en-us/library/ms644788%28v=vs.85%29.aspx
/// http://msdn.microsoft.com/en-us/library/ms633510%28v=vs.85%29.aspx
/// http://msdn.microsoft.com/en-us/library/ms632664%28v=vs.85%29.aspx
/// http://msdn.microsoft.com/en-us/library/ms633534%28v=vs.85%29.aspx
/// </summary>
public static class TextBoxExtensions
{
    private const int SB_VERT = 0x1;
    private const int WM_VSCROLL = 0x115;
    private const int SB_THUMBPOSITION = 4;
    private const int SB_BOTTOM = 7;

    [DllImport("user32.dll",CharSet=CharSet.Auto)]
	private static extern int GetScrollPos(nint hWnd, int nBar);
	
	[DllImport("user32.dll")]
	private static extern int SetScrollPos(nint hWnd, int nBar, int nPos, bool bRedraw);

	[DllImport("user32.dll")]
    private static extern bool PostMessageA(nint hWnd, int nBar, int wParam, int lParam);

    /// <summary>
    /// Appends text to a TextBox whilst keeping the currently selected text selected and the
    /// scroll position. This is done by determining the currently selected
    /// range and setting the selection back to it after the call
    /// </summary>
    /// <param name="textBox">TextBox to append to</param>
    /// <param name="text">Text to append</param>
    /// <param name="keepSelection">Tell the Control to keep the selection.</param>
    /// <param name="keepScrollPosition">Tell the Control to keep the scroll position.</param>
    public static void AppendTextEx(this TextBox textBox, string text, bool keepSelection, bool keepScrollPosition)
    {
        if (keepSelection)
        {
            int currentSelectionStart = textBox.SelectionStart;
            int currentSelectionLength = textBox.SelectionLength;

            var caretPosition = TextBoxExtension.GetCaretPosition(textBox);

            // append new text at the end of the current selection
            textBox.Select(currentSelectionStart, 0);

            // If selecting the start did not move the caret, the caret was already at the start,
            // so the selection is restored from its end with a negative length to keep the caret
            // where it was.
            if (TextBoxExtension.GetCaretPosition(textBox) == caretPosition)
            {
                // the caret was not at the end of the selection
                currentSelectionStart += currentSelectionLength;
                currentSelectionLength *= -1;
            }

            // store the current scroll position so that we can restore it later
            int scroll_horz = GetScrollPos(textBox.Handle, SB_VERT);

            // Note: the caret doesn't need to be at the end of the selection also on some machines.
            // Nevertheless any current selection will still be kept.
            textBox.AppendText(text);

            if (keepScrollPosition)
            {
                SetScrollPos(textBox.Handle, SB_VERT, scroll_horz, true);
                // The thumb position goes in the high word of wParam, e.g. position 3 gives 4 +
                // 0x30000; posting makes the control actually scroll, not only move the bar.
                PostMessageA(textBox.Handle, WM_VSCROLL, SB_THUMBPOSITION + 0x10000 * scroll_horz, 0);
            }
            else
            {
                // Without keeping the position the view jumps to the end, showing the appended
                // text.
                PostMessageA(textBox.Handle, WM_VSCROLL, SB_BOTTOM, 0);
            }

			// restore current selection
            textBox.Select(currentSelectionStart, currentSelectionLength);
        }
        else
        {
            textBox.AppendText(text);
        }
    }
}
