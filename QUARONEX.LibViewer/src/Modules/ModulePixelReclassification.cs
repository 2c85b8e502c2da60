/*
 * Adds a pixel reclassification command to the tools menu's Raster Processing submenu, once the
 * base setup has run.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePixelReclassification : ModuleBase
{
	public const string Name = "PixelReclassification";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Reclassify_Pixels;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label uses Reclassify_Pixels directly, the same string LocalizedDescription returns.
		// Changing one without the other lets them diverge.
		new ReclassifyPixelsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Reclassify_Pixels + DDD));
	}
}
