/*
 * Registers the advanced raster calculator in the tools menu's Raster Processing submenu.
 * Initialize runs the base setup first, then builds one command bound to a new menu item.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleAdvancedRasterCalculator : ModuleBase
{
	public const string Name = "AdvancedRasterCalculator";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Advanced_Raster_Calculator;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label is LocalizedDescription plus DDD. The created command is not stored in any
		// field or variable here.
		new AdvancedRasterCalculatorCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, LocalizedDescription + DDD));
	}
}
