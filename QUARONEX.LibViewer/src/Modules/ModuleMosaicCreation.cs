/*
 * Adds two commands to the tools menu's Raster Processing submenu after base initialization: one
 * creates a mosaic and the other creates a mosaic layer.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleMosaicCreation : ModuleBase
{
	public const string Name = "MosaicCreation";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Create_Mosaic;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		new CreateMosaicCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Create_Mosaic + DDD));
		// This item gets its own Create_Mosaic_Layer label. It shares the same path string as the
		// item above, so both land in one submenu.
		new CreateMosaicLayerCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Create_Mosaic_Layer + DDD));
	}
}
