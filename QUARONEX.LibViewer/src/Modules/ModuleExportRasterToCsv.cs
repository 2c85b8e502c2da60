/*
 * Registers a raster-to-CSV export command in the Raster Processing submenu of the tools menu,
 * created after base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleExportRasterToCsv : ModuleBase
{
	public const string Name = "ExportRasterToCsv";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Export_Raster_to_CSV;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label reuses LocalizedDescription, so renaming the module's description also renames
		// this menu item. The path does not follow LocalizedCategory.
		new ExportRasterToCSVCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, LocalizedDescription + DDD));
	}
}
