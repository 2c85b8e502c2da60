/*
 * Groups seven vector geometry conversion commands in the Vector Processing submenu of the tools
 * menu. Initialize runs the base setup, requests a separator in that submenu, and then adds one
 * menu item and command per conversion. The conversions are points to line, points to polygon,
 * line to polygon, inner rings to polygons, polygon to line, polygon to point, and line to point.
 * Each label is a resource string plus DDD.
 */
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.LibViewer.Modules;

public sealed class ModuleGeometryConversion : ModuleBase
{
	public const string Name = "GeometryConversion";

	public override string LocalizedDescription
		=> ResLibViewerStrings.Geometry_Conversion;

	public override string LocalizedCategory
		=> ResLibViewerStrings.Vector_Processing;

	public override void Initialize(MapViewerManager main, PlugInControls plugInControls)
	{
		base.Initialize(main, plugInControls);

		//-- To Polygon modules

		plugInControls.MenuManager.AddMenuSeparator(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing);

		// The separator request comes before this first AddMenuItem call. Every path here
		// hardcodes Vector_Processing, which matches LocalizedCategory only while both use that
		// same resource string.
		new PointsToLineCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Convert_Points_to_Line + DDD));
		new PointsToPolygonCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.ConvertPointsToPolygon + DDD));
		new LineToPolygonCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Convert_Line_to_Polygon + DDD));
		// The inner rings label comes from a resource key named after this module and method,
		// unlike the shorter keys used for the other six items.
		new InnerRingsToPolygonsCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.ModuleGeometryConversion_Initialize_Convert_Inner_Rings_to_Polygons + DDD));

		//-- To Line modules
		new PolygonToLineCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Polygon_to_Line + DDD));

		//-- To Point modules
		new PolygonToPointCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Polygon_to_Point + DDD));
		new LineToPointCommand(main, null, plugInControls.MenuManager.AddMenuItem(plugInControls.ToolsMenuPath + "\\" + ResLibViewerStrings.Vector_Processing, ResLibViewerStrings.Line_to_Point + DDD));
	}
}
