/*
 * Registers a merge feature classes command in the Vector Processing submenu of the tools menu,
 * once the base setup has run.
 */
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleMergeFeatureClasses : ModuleBase
{
	public const string Name = "MergeFeatureClasses";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Merge_FeatureClasses;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The path repeats Vector_Processing rather than reading LocalizedCategory. The label is
		// LocalizedDescription plus DDD, and the command object is not kept.
		new MergeFeatureClassesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, LocalizedDescription + DDD));
	}
}
