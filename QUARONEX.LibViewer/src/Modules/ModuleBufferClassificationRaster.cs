/*
 * Hooks a buffer classification raster command into the tools menu's Raster Processing submenu,
 * after the base initialization runs.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleBufferClassificationRaster : ModuleBase
{
	public const string Name = "BufferClassificationRaster";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Buffer_Classification_Raster;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// For a ToolsMenuPath of "Tools", the path becomes "Tools\" followed by the
		// Raster_Processing text. The label appends DDD to the description string.
		new BufferClassRasterCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Buffer_Classification_Raster + DDD));
	}
}
