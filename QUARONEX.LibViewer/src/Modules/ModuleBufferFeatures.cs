/*
 * Places a buffer features command in the Vector Processing submenu of the tools menu, created
 * after ModuleBase.Initialize.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleBufferFeatures : ModuleBase
{
	public const string Name = "BufferFeatures";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Buffer_Features;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// The path hardcodes Vector_Processing instead of reading LocalizedCategory, so the two
		// must be changed together to stay matched.
		new BufferFeaturesCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Buffer_Features + DDD));
	}
}
