/*
 * Adds a dissolve features command to the tools menu's Vector Processing submenu, once the base
 * setup has run.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleDissolveFeatures : ModuleBase
{
	public const string Name = "DissolveFeatures";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Dissolve_Features;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// Path and label both use resource strings directly, so this item is unaffected by edits
		// to the two localized properties.
		new DissolveFeaturesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Dissolve_Features + DDD));
	}
}
