/*
 * Plugs CustomFloatWindow into the docking panel: both factory overloads return one, with or
 * without starting bounds.
 */
using WeifenLuo.WinFormsUI.Docking;
using System.Drawing;
namespace QUARONEX.LibViewer.Helpers
{
	public class CustomFloatWindowFactory : DockPanelExtender.IFloatWindowFactory
	{
		
		public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds)
		{
			return new CustomFloatWindow(dockPanel, pane, bounds);
		}

		public FloatWindow CreateFloatWindow(DockPanel dockPanel, DockPane pane)
		{
			return new CustomFloatWindow(dockPanel, pane);
		}

	}
}
