/*
 * Leaf node that binds one key command into the settings tree. Its name is the command's text, and
 * its icon is the command's own icon or a keyboard image. Key1 and Key2 expose the command's keys
 * as strings for the tree editor. Setting either one converts the string back to a key, writes it
 * to the command, and asks the creator to look for other commands that already use that key.
 */
using QUARONEX.LibGo.Xml;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.Drawing.Vector;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibViewer.Helpers.KeyShortCuts.Nodes;

public class KeyShortCutNode : BaseShortCutNode
{
	private readonly ShortCutSettingsCreator creator;

	public IKeyControl MapCommand { get; }

	public KeyShortCutNode(ShortCutSettingsCreator creator, IKeyControl mapCommand) : base(mapCommand.Text, false)
	{
		this.creator = creator;
		this.MapCommand = mapCommand;
		var ic = mapCommand.Icon;
		if (ic != null)
			this.NodeIcon = new ImageIconDrawer(ic, Symbology.GetDefaultIconSize());
		else
			this.NodeIcon = new ImageIconDrawer(ResLibViewerImages.keyboard_command, Symbology.GetDefaultIconSize());
	}

	/// <summary>
	/// Restores both keys to the command's defaults without running the clash check.
	/// </summary>
	public void Reset()
	{
		MapCommand.Key1 = MapCommand.DefaultKey1;
		MapCommand.Key2 = MapCommand.DefaultKey2;
	}

	public string Key1
	{
		get
		{
			return CurrentKeyState.KeyToString(MapCommand.Key1);
		}
		set
		{
			MapCommand.Key1 = CurrentKeyState.StringToKey(value);
			creator.CheckOtherKeyControlsForSameKey(MapCommand, MapCommand.Key1);
		}
	}

	public string Key2
	{
		get
		{
			return CurrentKeyState.KeyToString(MapCommand.Key2);
		}
		set
		{
			MapCommand.Key2 = CurrentKeyState.StringToKey(value);
			creator.CheckOtherKeyControlsForSameKey(MapCommand, MapCommand.Key2);
		}
	}

	public string RequiredExtensionText => MapCommand.ExtensionRequirement == null ? string.Empty : MapCommand.ExtensionRequirement.RequiredExtensionText;

	/// <summary>
	/// Empty when the command is available; otherwise a fixed note that the required extension is
	/// disabled.
	/// </summary>
	public string RequiredExtensionDisabledText => MapCommand.IsAvailable ? string.Empty : ResLibViewerStrings.RequiredExtension_Disabled;
}
