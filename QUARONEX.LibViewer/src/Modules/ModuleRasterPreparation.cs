/*
 * Registers a raster preparation command in the Raster Processing submenu of the tools menu, after
 * base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleRasterPreparation : ModuleBase
{
	/// <summary>
	/// The value is PrepareRasters, which does not match the class name suffix RasterPreparation.
	/// </summary>
	public const string Name = "PrepareRasters";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Prepare_Rasters;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		new PrepareRastersCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, LocalizedDescription + DDD));
	}
}
