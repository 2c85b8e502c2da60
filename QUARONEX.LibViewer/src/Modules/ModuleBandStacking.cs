/*
 * Adds a band stacking command to the Raster Processing submenu of the tools menu, once Initialize
 * has run the base setup.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleBandStacking : ModuleBase
{
	public const string Name = "BandStacking";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Band_Stacking;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// Path and label use resource strings directly, so editing LocalizedCategory or
		// LocalizedDescription neither moves nor renames this item.
		new BandStackingCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Band_Stacking + DDD));
	}
}
