/*
 * Adds a raster extent shape command under the tools menu, in the submenu named by this module's
 * own category, Data Processing.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCreateRasterExtentShape : ModuleBase
{
	public const string Name = "CreateRasterExtentShape";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Create_Raster_Extent_Shape;

	public override string LocalizedCategory => ResLibViewerStrings.Data_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The path reads LocalizedCategory, so changing the category property also moves this menu
		// item.
		new CreateRasterExtentShapeCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + this.LocalizedCategory, LocalizedDescription + DDD));
	}
}
