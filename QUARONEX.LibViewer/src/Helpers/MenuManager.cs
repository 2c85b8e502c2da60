using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.Helpers
{
	/// <summary>
	/// Adds items to a menu strip by path: the captions from the main menu down, separated by
	/// backslashes. Missing submenus on the way are created.
	/// </summary>
	public class MenuManager
	{
		private readonly MenuStrip mainMenu;

		public MenuManager(MenuStrip mainMenu)
		{
			this.mainMenu = mainMenu;
		}

		/// <summary>
		/// Adds a menu item with the given caption at the end of the menu at the path.
		/// </summary>
		public ToolStripMenuItem AddMenuItem(string path, string text)
		{
			var item = new ToolStripMenuItem(text);
			getOrCreateMenu(path).DropDownItems.Add(item);
			return item;
		}

		/// <summary>
		/// Adds a separator at the end of the menu at the path.
		/// </summary>
		public void AddMenuSeparator(string path)
		{
			getOrCreateMenu(path).DropDownItems.Add(new ToolStripSeparator());
		}

		/// <summary>
		/// The path of a menu item of this menu strip.
		/// </summary>
		public string GetPath(ToolStripMenuItem item)
		{
			string path = item.Text;
			for (var owner = item.OwnerItem; owner != null; owner = owner.OwnerItem)
				path = owner.Text + "\\" + path;
			return path;
		}

		private ToolStripMenuItem getOrCreateMenu(string path)
		{
			ToolStripItemCollection items = mainMenu.Items;
			ToolStripMenuItem menu = null;
			foreach (string caption in path.Split('\\'))
			{
				menu = items.OfType<ToolStripMenuItem>().FirstOrDefault(i => sameCaption(i.Text, caption));
				if (menu == null)
				{
					menu = new ToolStripMenuItem(caption);
					items.Add(menu);
				}
				items = menu.DropDownItems;
			}
			return menu;
		}

		// Captions are compared without the '&' that marks an access key.
		private static bool sameCaption(string a, string b) => a?.Replace("&", "") == b?.Replace("&", "");
	}
}
