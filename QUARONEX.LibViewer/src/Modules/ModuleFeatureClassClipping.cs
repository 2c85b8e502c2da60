/*
 * Adds a feature class clipping command to the tools menu's Vector Processing submenu, after the
 * base setup has run.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleFeatureClassClipping : ModuleBase
{
	public const string Name = "FeatureClassClipping";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Feature_Class_Clipping;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The path repeats Vector_Processing rather than reading LocalizedCategory. The label is
		// LocalizedDescription plus DDD.
		new FeatureClassClippingCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, LocalizedDescription + DDD));
	}
}
