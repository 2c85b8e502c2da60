/*
 * Adds a command for setting a NoData value to the Raster Processing submenu of the tools menu,
 * after the base setup.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleNoDataSetting : ModuleBase
{
	public const string Name = "NoDataSetting";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Set_NoData_Value;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// Path and label use resource strings directly, so this item does not follow edits to
		// LocalizedCategory or LocalizedDescription.
		new SetNoDataValueCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Set_NoData_Value + DDD));
	}
}
