/*
 * Adds a working units settings command to the Specific Workflows submenu of the tools menu, after
 * base initialization and a separator request.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleWorkingUnits : ModuleBase
{
	public const string Name = "WorkingUnits";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Multiuser_Editing_with_Working_Units;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Specific_Workflows;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		plugInControls.MenuManager.AddMenuSeparator(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Specific_Workflows);

		// The label is Working_Units_Settings plus DDD, not LocalizedDescription, so renaming the
		// module does not rename this item.
		new WorkingUnitsSettingsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Specific_Workflows, ResLibViewerStrings.Working_Units_Settings + DDD));
	}
}
