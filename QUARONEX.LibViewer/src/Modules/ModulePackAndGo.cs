/*
 * Sets up pack-and-go in four steps: base setup, then the help provider, then a help item under
 * the help menu's extensions submenu, and finally the main command.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.PackAndGoHelp;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePackAndGo : ModuleBase
{
	public const string Name = "PackAndGo";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Pack_and_Go;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Pack_and_Go;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		PackAndGoHelpProviderCreator.CreateHelpProvider();

		// The help item's label is Pack_and_Go without DDD, unlike the tools item below.
		new OpenPackAndGoHelpCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.HelpMenuPath + "\\" + ResLibViewerStrings.Help_Extensions, ResLibViewerStrings.Pack_and_Go));
		// This item goes straight under ToolsMenuPath, not into a submenu named after
		// LocalizedCategory.
		new PackAndGoCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath, LocalizedDescription + DDD));
	}
}
