/*
 * Registers a command that splits a feature class by attribute, placed in the Vector Processing
 * submenu of the tools menu after base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleFeatureClassSplitByAttribute : ModuleBase
{
	public const string Name = "FeatureClassSplitByAttribute";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Split_FeatureClass_by_Attribute;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The label follows LocalizedDescription, which returns Split_FeatureClass_by_Attribute.
		// The path hardcodes Vector_Processing instead of reading LocalizedCategory.
		new FeatureClassSplitByAttributeCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, LocalizedDescription + DDD));
	}
}
