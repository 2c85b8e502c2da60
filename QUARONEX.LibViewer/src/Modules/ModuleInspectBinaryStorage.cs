/*
 * Adds a command for inspecting the pack-and-go container. It is bound to a menu item placed
 * directly under the extras menu, after base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleInspectBinaryStorage : ModuleBase
{
	public const string Name = "InspectBinaryStorage";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Inspect_Pack_and_Go_Container;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Extras;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The path is ExtrasMenuPath alone, with no category submenu appended, even though
		// LocalizedCategory returns Extras.
		new InspectBinaryStorageCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ExtrasMenuPath, LocalizedDescription + DDD));
	}
}
