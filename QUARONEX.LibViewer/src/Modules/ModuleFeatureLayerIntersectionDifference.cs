/*
 * Registers five vector overlay commands after the base setup: intersect, symmetric difference,
 * clip, identity and split. All five share one submenu under the tools menu, and each gets its own
 * menu item.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleFeatureLayerIntersectionDifference : ModuleBase
{
	public const string Name = "FeatureLayerIntersectionDifference";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Layer_Intersection_Difference;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	/// <summary>
	/// Every item path here reads LocalizedCategory, which returns Vector_Processing. Changing the
	/// category therefore moves all five items together.
	/// </summary>
	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		//-- Intersection modules

		new IntersectVectorLayerCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + LocalizedCategory, ResLibViewerStrings.Intersect_Vector_Layer + DDD));
		new SymmetricDifferenceVectorLayerCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + LocalizedCategory, ResLibViewerStrings.Symmetrical_Difference_of_Vector_Layers + DDD));
		new ClipVectorLayerCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + LocalizedCategory, ResLibViewerStrings.Clip_Vector_Layer + DDD));
		// IdentityVectorLayerCommand is given the Combine_Vector_Layers label, so the menu text
		// and the class name differ.
		new IdentityVectorLayerCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + LocalizedCategory, ResLibViewerStrings.Combine_Vector_Layers + DDD));
		// None of the five command instances is kept in a variable. Each constructor receives the
		// menu item returned by its own AddMenuItem call.
		new SplitVectorLayerCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + LocalizedCategory, ResLibViewerStrings.Split_Vector_Layer + DDD));
	}
}
