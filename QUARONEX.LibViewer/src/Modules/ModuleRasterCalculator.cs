/*
 * Adds a raster calculator command to the Raster Processing submenu of the tools menu, after the
 * base setup.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterCalculator : ModuleBase
{
	public const string Name = "RasterCalculator";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Raster_Calculator;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// Path and label use resource strings directly, so this item does not move or rename when
		// the module's localized properties change.
		new RasterCalculatorCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Raster_Calculator + DDD));
	}
}
