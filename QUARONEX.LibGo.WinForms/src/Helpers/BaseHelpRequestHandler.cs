/*
 * Shared base for help handlers that call the subclass's ShowHelp when the user asks for help.
 * Help can be requested through the parent control's HelpRequested event or by clicking an
 * optional help button. The constructor wires up whichever sources are supplied, and the button's
 * image is swapped on hover.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibGo.WinForms.Helpers;

public abstract class BaseHelpRequestHandler
{
	protected readonly HelpTopicProvider helpProvider;

	protected readonly Control parentForm;

	protected readonly Button helpButton;

	protected BaseHelpRequestHandler(HelpTopicProvider helpProvider, Control parentForm, Button helpButton, bool isMainTopic)
	{
		this.helpProvider = helpProvider;
		this.parentForm = parentForm;
		this.helpButton = helpButton;
		// Only the handler for the main topic hooks the parent's HelpRequested event, and a null
		// parent or button skips that part of the wiring.
		if (parentForm != null && isMainTopic)
		{
			parentForm.HelpRequested += control_HelpRequested;
		}
		if (helpButton != null)
		{
			// Transparent flat-style colours stop the button's background from changing on press,
			// hover or check, so the image swap below is the only hover feedback.
			helpButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
			helpButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
			helpButton.FlatAppearance.CheckedBackColor = Color.Transparent;
			this.helpButton.Image = GuiHelpers.GetDpiScaledImage(ResLibGoWinFormsImages.help_unselected);
			helpButton.Click += button_Click;
			helpButton.MouseEnter += button_MouseEnter;
			helpButton.MouseLeave += button_MouseLeave;
		}
	}

	private void button_MouseLeave(object sender, EventArgs e)
	{
		helpButton.Image = GuiHelpers.GetDpiScaledImage(ResLibGoWinFormsImages.help_unselected);
	}

	private void button_MouseEnter(object sender, EventArgs e)
	{
		helpButton.Image = GuiHelpers.GetDpiScaledImage(ResLibGoWinFormsImages.help_selected);
	}

	private void control_HelpRequested(object sender, HelpEventArgs hlpevent)
	{
		// Marking the event handled stops it from being passed on to parent controls after this
		// handler shows help.
		hlpevent.Handled = true;
		ShowHelp();
	}

	private void button_Click(object sender, EventArgs e)
	{
		ShowHelp();
	}

	protected abstract void ShowHelp();
}
