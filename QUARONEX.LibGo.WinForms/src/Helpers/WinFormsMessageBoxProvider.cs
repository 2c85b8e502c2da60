/*
 * Shows message boxes through WinFormsMessageBox as an IMessageBoxProvider, with a priority fixed
 * at construction. Both public entry points route to the six-argument Show, which adds the
 * requested buttons, sets icon, text and caption, and blocks on ShowDialog for the result;
 * ShowOnTop passes no owner and makes the box topmost and visible in the taskbar.
 */
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.WinForms.Helpers;

public class WinFormsMessageBoxProvider : IMessageBoxProvider
{
	public WinFormsMessageBoxProvider(int priority = 1000)
	{
		Priority = priority;
	}

	public int Priority { get; }

	[Localizable(true)]
	public MessageBoxExResult ShowOnTop(string text, string caption,
		MessageBoxExButtons buttons, MessageBoxExIcon icon)
	{
		return Show(null, text, caption, buttons, icon, true);
	}

	[Localizable(true)]
	public MessageBoxExResult Show(object owner, string text, string caption,
		MessageBoxExButtons buttons, MessageBoxExIcon icon)
	{
		return Show(owner, text, caption, buttons, icon, false);
	}

	[Localizable(true)]
	public MessageBoxExResult Show(object owner, string text, string caption,
		MessageBoxExButtons buttons, MessageBoxExIcon icon, bool onTop)
	{
		var wfMessageBox = new WinFormsMessageBox();
		wfMessageBox.AddButtons(buttons);
		wfMessageBox.Icon = icon;
		wfMessageBox.Text = text;
		wfMessageBox.Caption = caption;
		if (onTop)
		{
			wfMessageBox.ShowInTaskbar = true;
			wfMessageBox.TopLevel = true;
			wfMessageBox.TopMost = true;
		}

		// The `as` cast turns any owner that is not an IWin32Window into null, so the dialog is
		// then shown without an owner.
		return wfMessageBox.ShowDialog(owner as IWin32Window);
	}
}
