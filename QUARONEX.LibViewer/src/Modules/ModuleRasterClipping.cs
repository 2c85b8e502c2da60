/*
 * Registers a raster clipping command in the Raster Processing submenu of the tools menu, after
 * base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterClipping : ModuleBase
{
	public const string Name = "RasterClipping";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Raster_Clipping;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label repeats Raster_Clipping instead of reading LocalizedDescription. The path
		// hardcodes Raster_Processing in the same way.
		new RasterClippingCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Raster_Clipping + DDD));
	}
}
