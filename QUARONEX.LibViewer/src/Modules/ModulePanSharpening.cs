/*
 * Registers a pan sharpening command in the Raster Processing submenu of the tools menu, after
 * base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePanSharpening : ModuleBase
{
	public const string Name = "PanSharpening";

	public override string LocalizedDescription
		=> ResLibViewerStrings.PanSharpening;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label is LocalizedDescription plus DDD. The path hardcodes Raster_Processing instead
		// of reading LocalizedCategory.
		new PanSharpeningCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, LocalizedDescription + DDD));
	}
}
