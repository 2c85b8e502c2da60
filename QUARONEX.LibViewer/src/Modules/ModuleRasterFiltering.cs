/*
 * Adds a raster filtering command to the tools menu's Raster Processing submenu, once the base
 * setup has run.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterFiltering : ModuleBase
{
	public const string Name = "RasterFiltering";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Filter_Raster;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// Path and label repeat resource strings rather than reading the module's properties, so
		// both must be kept in step by hand.
		new FilterRasterCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Filter_Raster + DDD));
	}
}
