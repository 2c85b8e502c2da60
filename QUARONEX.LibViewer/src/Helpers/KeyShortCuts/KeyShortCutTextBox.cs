/*
 * Shows the pressed key combination instead of typed text and swallows every key press. Pressing
 * the same combination again clears the box.
 */
using QUARONEX.LibGo.WinForms.Helpers;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts;

public class KeyShortCutTextBox : System.Windows.Forms.TextBox
{
	protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
	{
		e.SuppressKeyPress = true;
		e.Handled = true;
		string curKeyStr = CurrentKeyState.KeyToString(CurrentKeyState.GetPressedKeyCode(e));
		if (curKeyStr == Text)
			Text = string.Empty;
		else
			Text = curKeyStr;
	}
}
