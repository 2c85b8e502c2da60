using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// The main window's menus that modules and extensions hang their items into. A menu path is
	/// the captions from the main menu down, separated by backslashes.
	/// </summary>
	public class PlugInControls
	{
		public PlugInControls(MenuStrip mainMenu, ToolStripMenuItem fileMenu, ToolStripMenuItem toolsMenu, ToolStripMenuItem gpsMenu, ToolStripMenuItem extrasMenu, ToolStripMenuItem helpMenu)
		{
			MenuManager = new MenuManager(mainMenu);
			ToolsMenuPath = MenuManager.GetPath(toolsMenu);
			ExtrasMenuPath = MenuManager.GetPath(extrasMenu);
			HelpMenuPath = MenuManager.GetPath(helpMenu);
		}

		public MenuManager MenuManager { get; }

		public string ToolsMenuPath { get; }

		public string ExtrasMenuPath { get; }

		public string HelpMenuPath { get; }
	}
}
