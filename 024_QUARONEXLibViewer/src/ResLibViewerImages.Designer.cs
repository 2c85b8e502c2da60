using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibViewer;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResLibViewerImages
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("QUARONEX.LibViewer.ResLibViewerImages", typeof(ResLibViewerImages).Assembly);
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	public static Bitmap AddGraphicsGroupLayer => (Bitmap)ResourceManager.GetObject("AddGraphicsGroupLayer", resourceCulture);
	public static Bitmap AddGroupLayer => (Bitmap)ResourceManager.GetObject("AddGroupLayer", resourceCulture);
	public static Bitmap Anaglyph => (Bitmap)ResourceManager.GetObject("Anaglyph", resourceCulture);
	public static Bitmap Borehole_Layer => (Bitmap)ResourceManager.GetObject("Borehole_Layer", resourceCulture);
	public static Bitmap Check_All => (Bitmap)ResourceManager.GetObject("Check_All", resourceCulture);
	public static Bitmap CollapseAll => (Bitmap)ResourceManager.GetObject("CollapseAll", resourceCulture);
	public static Bitmap DEM_RasterLayer => (Bitmap)ResourceManager.GetObject("DEM_RasterLayer", resourceCulture);
	public static Bitmap Down => (Bitmap)ResourceManager.GetObject("Down", resourceCulture);
	public static Bitmap Edit_undo => (Bitmap)ResourceManager.GetObject("Edit_undo", resourceCulture);
	public static Bitmap EditingStarted => (Bitmap)ResourceManager.GetObject("EditingStarted", resourceCulture);
	public static Bitmap ElevationProfile => (Bitmap)ResourceManager.GetObject("ElevationProfile", resourceCulture);
	public static Bitmap ExpandAll => (Bitmap)ResourceManager.GetObject("ExpandAll", resourceCulture);
	public static Bitmap FeatureEdit => (Bitmap)ResourceManager.GetObject("FeatureEdit", resourceCulture);
	public static Bitmap Filter => (Bitmap)ResourceManager.GetObject("Filter", resourceCulture);
	public static Bitmap Filter_11x => (Bitmap)ResourceManager.GetObject("Filter_11x", resourceCulture);
	public static Bitmap Filter_Pause => (Bitmap)ResourceManager.GetObject("Filter_Pause", resourceCulture);
	public static Bitmap Filter_Remove => (Bitmap)ResourceManager.GetObject("Filter_Remove", resourceCulture);
	public static Bitmap FlightIcon => (Bitmap)ResourceManager.GetObject("FlightIcon", resourceCulture);
	public static Bitmap FlightLineIcon => (Bitmap)ResourceManager.GetObject("FlightLineIcon", resourceCulture);
	public static Bitmap FlipLineDirection => (Bitmap)ResourceManager.GetObject("FlipLineDirection", resourceCulture);
	public static Bitmap Folder => (Bitmap)ResourceManager.GetObject("Folder", resourceCulture);
	public static Bitmap FullExtent => (Bitmap)ResourceManager.GetObject("FullExtent", resourceCulture);
	public static Bitmap GraphicsGroupLayer => (Bitmap)ResourceManager.GetObject("GraphicsGroupLayer", resourceCulture);
	public static Bitmap GraphicsLineTool => (Bitmap)ResourceManager.GetObject("GraphicsLineTool", resourceCulture);
	public static Bitmap Grid => (Bitmap)ResourceManager.GetObject("Grid", resourceCulture);
	public static Bitmap GroupLayer => (Bitmap)ResourceManager.GetObject("GroupLayer", resourceCulture);
	public static Bitmap Hillshade => (Bitmap)ResourceManager.GetObject("Hillshade", resourceCulture);
	public static Bitmap LayoutLayer => (Bitmap)ResourceManager.GetObject("LayoutLayer", resourceCulture);
	public static Bitmap MainGraphicsLayer => (Bitmap)ResourceManager.GetObject("MainGraphicsLayer", resourceCulture);
	public static Bitmap MainGroupLayer => (Bitmap)ResourceManager.GetObject("MainGroupLayer", resourceCulture);
	public static Bitmap MapAdd => (Bitmap)ResourceManager.GetObject("MapAdd", resourceCulture);
	public static Bitmap MapControlPan => (Bitmap)ResourceManager.GetObject("MapControlPan", resourceCulture);
	public static Bitmap MapControlZoomIn => (Bitmap)ResourceManager.GetObject("MapControlZoomIn", resourceCulture);
	public static Bitmap MapControlZoomOut => (Bitmap)ResourceManager.GetObject("MapControlZoomOut", resourceCulture);
	public static Bitmap MapLayer => (Bitmap)ResourceManager.GetObject("MapLayer", resourceCulture);
	public static Bitmap Minus => (Bitmap)ResourceManager.GetObject("Minus", resourceCulture);
	public static Bitmap Missing => (Bitmap)ResourceManager.GetObject("Missing", resourceCulture);
	public static Bitmap MultiProfile => (Bitmap)ResourceManager.GetObject("MultiProfile", resourceCulture);
	public static Bitmap MultiReshapeTool => (Bitmap)ResourceManager.GetObject("MultiReshapeTool", resourceCulture);
	public static Bitmap MultimediaLayer => (Bitmap)ResourceManager.GetObject("MultimediaLayer", resourceCulture);
	public static Bitmap NotSelectable => (Bitmap)ResourceManager.GetObject("NotSelectable", resourceCulture);
	public static Bitmap Pan => (Bitmap)ResourceManager.GetObject("Pan", resourceCulture);
	public static Bitmap ProfileLayer => (Bitmap)ResourceManager.GetObject("ProfileLayer", resourceCulture);
	public static Bitmap RGB_RasterLayer => (Bitmap)ResourceManager.GetObject("RGB_RasterLayer", resourceCulture);
	public static Bitmap RasterSubset => (Bitmap)ResourceManager.GetObject("RasterSubset", resourceCulture);
	public static Bitmap RemoveGraphicsGroupLayer => (Bitmap)ResourceManager.GetObject("RemoveGraphicsGroupLayer", resourceCulture);
	public static Bitmap RemoveGroupLayer => (Bitmap)ResourceManager.GetObject("RemoveGroupLayer", resourceCulture);
	public static Bitmap ScaleText => (Bitmap)ResourceManager.GetObject("ScaleText", resourceCulture);
	public static Bitmap Scalebar => (Bitmap)ResourceManager.GetObject("Scalebar", resourceCulture);
	public static Bitmap SelectFeature => (Bitmap)ResourceManager.GetObject("SelectFeature", resourceCulture);
	public static Bitmap Show3D => (Bitmap)ResourceManager.GetObject("Show3D", resourceCulture);
	public static Bitmap SightLine => (Bitmap)ResourceManager.GetObject("SightLine", resourceCulture);
	public static Bitmap SingleBand_RasterLayer => (Bitmap)ResourceManager.GetObject("SingleBand_RasterLayer", resourceCulture);
	public static Bitmap Sort => (Bitmap)ResourceManager.GetObject("Sort", resourceCulture);
	public static Bitmap Toggle_Checked => (Bitmap)ResourceManager.GetObject("Toggle_Checked", resourceCulture);
	public static Bitmap Uncheck_All => (Bitmap)ResourceManager.GetObject("Uncheck_All", resourceCulture);
	public static Bitmap UnselectFeatures => (Bitmap)ResourceManager.GetObject("UnselectFeatures", resourceCulture);
	public static Bitmap Up => (Bitmap)ResourceManager.GetObject("Up", resourceCulture);
	public static Bitmap ViewPoint => (Bitmap)ResourceManager.GetObject("ViewPoint", resourceCulture);
	public static Bitmap ViewShedLayerIcon => (Bitmap)ResourceManager.GetObject("ViewShedLayerIcon", resourceCulture);
	public static Bitmap VolumeLayer => (Bitmap)ResourceManager.GetObject("VolumeLayer", resourceCulture);
	public static Bitmap XY => (Bitmap)ResourceManager.GetObject("XY", resourceCulture);
	public static Bitmap aspect => (Bitmap)ResourceManager.GetObject("aspect", resourceCulture);
	public static Bitmap asterisk => (Bitmap)ResourceManager.GetObject("asterisk", resourceCulture);
	public static Bitmap calculator => (Bitmap)ResourceManager.GetObject("calculator", resourceCulture);
	public static Bitmap clipboard => (Bitmap)ResourceManager.GetObject("clipboard", resourceCulture);
	public static Bitmap countours => (Bitmap)ResourceManager.GetObject("countours", resourceCulture);
	public static Bitmap file => (Bitmap)ResourceManager.GetObject("file", resourceCulture);
	public static Bitmap georectify => (Bitmap)ResourceManager.GetObject("georectify", resourceCulture);
	public static Bitmap layer_Projection => (Bitmap)ResourceManager.GetObject("layer_Projection", resourceCulture);
	public static Bitmap layer_delete => (Bitmap)ResourceManager.GetObject("layer_delete", resourceCulture);
	public static Bitmap layer_export => (Bitmap)ResourceManager.GetObject("layer_export", resourceCulture);
	public static Bitmap layer_import => (Bitmap)ResourceManager.GetObject("layer_import", resourceCulture);
	public static Bitmap layer_settings => (Bitmap)ResourceManager.GetObject("layer_settings", resourceCulture);
	public static Bitmap legend_layer => (Bitmap)ResourceManager.GetObject("legend_layer", resourceCulture);
	public static Bitmap overlay3D => (Bitmap)ResourceManager.GetObject("overlay3D", resourceCulture);
	public static Bitmap overlayZAware => (Bitmap)ResourceManager.GetObject("overlayZAware", resourceCulture);
	public static Bitmap plus => (Bitmap)ResourceManager.GetObject("plus", resourceCulture);
	public static Bitmap projection => (Bitmap)ResourceManager.GetObject("projection", resourceCulture);
	public static Bitmap raster_histogram => (Bitmap)ResourceManager.GetObject("raster_histogram", resourceCulture);
	public static Bitmap refresh => (Bitmap)ResourceManager.GetObject("refresh", resourceCulture);
	public static Bitmap search => (Bitmap)ResourceManager.GetObject("search", resourceCulture);
	public static Bitmap send => (Bitmap)ResourceManager.GetObject("send", resourceCulture);
	public static Bitmap settings => (Bitmap)ResourceManager.GetObject("settings", resourceCulture);
	public static Bitmap shadows => (Bitmap)ResourceManager.GetObject("shadows", resourceCulture);
	public static Bitmap slope => (Bitmap)ResourceManager.GetObject("slope", resourceCulture);
	public static Bitmap snapshot => (Bitmap)ResourceManager.GetObject("snapshot", resourceCulture);
	public static Bitmap table => (Bitmap)ResourceManager.GetObject("table", resourceCulture);
	public static Bitmap table_export => (Bitmap)ResourceManager.GetObject("table_export", resourceCulture);
	public static Bitmap zoom_1to1 => (Bitmap)ResourceManager.GetObject("zoom_1to1", resourceCulture);
	public static Bitmap zoom_layer => (Bitmap)ResourceManager.GetObject("zoom_layer", resourceCulture);
	public static Bitmap zoom_pyramid => (Bitmap)ResourceManager.GetObject("zoom_pyramid", resourceCulture);
	public static Bitmap zoom_region => (Bitmap)ResourceManager.GetObject("zoom_region", resourceCulture);
	public static Bitmap zoom_specific => (Bitmap)ResourceManager.GetObject("zoom_specific", resourceCulture);
}
