/*
 * Opens a dockable timeline window from a button or menu item. The window is created on first use,
 * reused while it stays open, and pointed at the active map control on each click.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Extensions.TimeLine;

public class ControlTimeLineCommand : ButtonBaseCommand
{
	private DockableTimeLineForm dockableTimeLineForm;

	public override bool AllowKeyShortCut => false;

	public ControlTimeLineCommand(MapViewerManager _main, ToolStripItem _button, ToolStripMenuItem _menuItem)
		: base(_main, ResLibViewerExtTimeLineStrings.TimeLine, ResLibViewerImages.timeline, true, _button, _menuItem, true, new string[1] { "TimeLine" })
	{
	}

	public DockableTimeLineForm GetOrCreateForm()
	{
		// Only one window is kept at a time. Without a license, none is created and null is
		// returned.
		if (dockableTimeLineForm == null)
		{
			if (!base.IsLicensed)
			{
				return null;
			}
			dockableTimeLineForm = new DockableTimeLineForm(main);
			// Clearing the field on close makes the next call build a new window instead of
			// returning the closed one.
			dockableTimeLineForm.FormClosed += delegate
			{
				dockableTimeLineForm = null;
			};
		}
		return dockableTimeLineForm;
	}

	public override void OnClick(object sender, EventArgs e)
	{
		DockableTimeLineForm orCreateForm = GetOrCreateForm();
		orCreateForm.Show(main.DockPanel, main.Form);
		// This runs on every click, so an already open window switches to whichever map control is
		// active at that moment.
		orCreateForm.UserControl.SetMapControl(main.GetActiveMapControl());
	}

	public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
	{
		base.GetStatus(out licensed, out available, out visible, out enabled);
	}
}
