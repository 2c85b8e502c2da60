/*
 * Registers the ConvertToNewPixelType command in the Raster Processing submenu of the tools menu,
 * after base initialization.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModulePixelTypeConversion : ModuleBase
{
	public const string Name = "PixelTypeConversion";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Convert_to_new_Pixel_Type;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Raster_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		// Path and label both repeat resource strings rather than reading the module's localized
		// properties, so they must be edited together.
		new ConvertToNewPixelType(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Raster_Processing, ResLibViewerStrings.Convert_to_new_Pixel_Type + DDD));
	}
}
