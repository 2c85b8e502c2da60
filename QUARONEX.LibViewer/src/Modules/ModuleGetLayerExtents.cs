/*
 * Adds a layer extents command under the tools menu, in the Data Processing submenu, after base
 * initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleGetLayerExtents : ModuleBase
{
	public const string Name = "GetLayerExtents";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Get_Layer_Extents;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Data_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The submenu comes from this.LocalizedCategory and the label from LocalizedDescription
		// plus DDD, so both follow edits to those properties.
		new GetLayerExtentsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + this.LocalizedCategory, LocalizedDescription + DDD));
	}
}
