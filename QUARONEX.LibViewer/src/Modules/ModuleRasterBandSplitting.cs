/*
 * Registers a raster band splitting command in the tools menu's Raster Processing submenu, once
 * base initialization has run.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterBandSplitting : ModuleBase
{
	public const string Name = "RasterBandSplitting";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Raster_Band_Splitting;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label follows LocalizedDescription, while the path repeats the Raster_Processing
		// string instead of reading LocalizedCategory.
		new RasterBandSplittingCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, LocalizedDescription + DDD));
	}
}
