/*
 * Adds an XYZ parsing command to the Raster Processing submenu of the tools menu, after the base
 * setup.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleProcessXYZ : ModuleBase
{
	public const string Name = "ProcessXYZ";

	public override string LocalizedDescription
		=> ResLibViewerStrings.ProcessXYZ;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label is LocalizedDescription plus DDD. The path hardcodes Raster_Processing rather
		// than reading LocalizedCategory.
		new XYZParserCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, LocalizedDescription + DDD));
	}
}
