/*
 * Registers a sampling grid creation command in the Specific Workflows submenu of the tools menu,
 * after base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleCreateSamplingGrid : ModuleBase
{
	public const string Name = "CreateSamplingGrid";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Create_Sampling_Grid;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Specific_Workflows;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label comes from LocalizedDescription plus DDD, while the path repeats
		// Specific_Workflows instead of reading LocalizedCategory.
		new CreateSamplingGridCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Specific_Workflows, LocalizedDescription + DDD));
	}
}
