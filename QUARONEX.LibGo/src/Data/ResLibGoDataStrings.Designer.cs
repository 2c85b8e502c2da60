using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibGo.Data;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResLibGoDataStrings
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
				resourceMan = new ResourceManager("QUARONEX.LibGo.Data.ResLibGoDataStrings", typeof(ResLibGoDataStrings).Assembly);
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

	public static string All_redo_steps_will_be_lost__Continue__ => ResourceManager.GetString("All_redo_steps_will_be_lost__Continue__", resourceCulture);
	public static string Ask_perform_worklayer_check => ResourceManager.GetString("Ask_perform_worklayer_check", resourceCulture);
	public static string Buffering_Polygon_s____ => ResourceManager.GetString("Buffering_Polygon_s____", resourceCulture);
	public static string Cancel_Edit_Session => ResourceManager.GetString("Cancel_Edit_Session", resourceCulture);
	public static string Check => ResourceManager.GetString("Check", resourceCulture);
	public static string Checking_consistency_of_worklayer => ResourceManager.GetString("Checking_consistency_of_worklayer", resourceCulture);
	public static string Checking_folder_for_raster_files => ResourceManager.GetString("Checking_folder_for_raster_files", resourceCulture);
	public static string Checking_for_unconnected_line_segments => ResourceManager.GetString("Checking_for_unconnected_line_segments", resourceCulture);
	public static string Clean_Geometries => ResourceManager.GetString("Clean_Geometries", resourceCulture);
	public static string Compression_Ratio___0_ => ResourceManager.GetString("Compression_Ratio___0_", resourceCulture);
	public static string Computing_DOP_values => ResourceManager.GetString("Computing_DOP_values", resourceCulture);
	public static string Computing_minimal_elevation_angles => ResourceManager.GetString("Computing_minimal_elevation_angles", resourceCulture);
	public static string Concurrency_Problem_Hint => ResourceManager.GetString("Concurrency_Problem_Hint", resourceCulture);
	public static string Concurrency_Problem_Message => ResourceManager.GetString("Concurrency_Problem_Message", resourceCulture);
	public static string Could_not_delete_feature___0___ => ResourceManager.GetString("Could_not_delete_feature___0___", resourceCulture);
	public static string Could_not_determine_SpatialReference_ => ResourceManager.GetString("Could_not_determine_SpatialReference_", resourceCulture);
	public static string Could_not_get_geometry_for_feature___0___ => ResourceManager.GetString("Could_not_get_geometry_for_feature___0___", resourceCulture);
	public static string Could_not_modify_feature___0___ => ResourceManager.GetString("Could_not_modify_feature___0___", resourceCulture);
	public static string Could_not_parse_line___0___ => ResourceManager.GetString("Could_not_parse_line___0___", resourceCulture);
	public static string Could_not_reproject_coordinate_ => ResourceManager.GetString("Could_not_reproject_coordinate_", resourceCulture);
	public static string Could_not_reproject_geometry_for_feature___0___ => ResourceManager.GetString("Could_not_reproject_geometry_for_feature___0___", resourceCulture);
	public static string Could_not_revert_geometry_for_feature___0___ => ResourceManager.GetString("Could_not_revert_geometry_for_feature___0___", resourceCulture);
	public static string Creating_Mosaic___ => ResourceManager.GetString("Creating_Mosaic___", resourceCulture);
	public static string Current_Size___0_ => ResourceManager.GetString("Current_Size___0_", resourceCulture);
	public static string Datasource_is_already_open_ => ResourceManager.GetString("Datasource_is_already_open_", resourceCulture);
	public static string Downloading_Tiles_for_Level__0____ => ResourceManager.GetString("Downloading_Tiles_for_Level__0____", resourceCulture);
	public static string Ellipsoidal => ResourceManager.GetString("Ellipsoidal", resourceCulture);
	public static string Extracting_metadata => ResourceManager.GetString("Extracting_metadata", resourceCulture);
	public static string FeatureEditConstraint => ResourceManager.GetString("FeatureEditConstraint", resourceCulture);
	public static string Generalizing_Polygon_s____ => ResourceManager.GetString("Generalizing_Polygon_s____", resourceCulture);
	public static string GeometryCleaner_CleanGeometries_Computing_Differences___ => ResourceManager.GetString("GeometryCleaner_CleanGeometries_Computing_Differences___", resourceCulture);
	public static string Growing_Regions___ => ResourceManager.GetString("Growing_Regions___", resourceCulture);
	public static string Importing_tiles___ => ResourceManager.GetString("Importing_tiles___", resourceCulture);
	public static string Loading_Data___ => ResourceManager.GetString("Loading_Data___", resourceCulture);
	public static string Loading_list_of_tile_files___ => ResourceManager.GetString("Loading_list_of_tile_files___", resourceCulture);
	public static string New_feaure_for__0__not_inserted___1_ => ResourceManager.GetString("New_feaure_for__0__not_inserted___1_", resourceCulture);
	public static string Packed__0_ => ResourceManager.GetString("Packed__0_", resourceCulture);
	public static string Processing => ResourceManager.GetString("Processing", resourceCulture);
	public static string Reverting_Features___ => ResourceManager.GetString("Reverting_Features___", resourceCulture);
	public static string Saving_Features___ => ResourceManager.GetString("Saving_Features___", resourceCulture);
	public static string Seeding___ => ResourceManager.GetString("Seeding___", resourceCulture);
	public static string Simple_Region_Growing => ResourceManager.GetString("Simple_Region_Growing", resourceCulture);
	public static string Smoothing_Polygon_s____ => ResourceManager.GetString("Smoothing_Polygon_s____", resourceCulture);
	public static string Splits___0_ => ResourceManager.GetString("Splits___0_", resourceCulture);
	public static string Texture_File => ResourceManager.GetString("Texture_File", resourceCulture);
	public static string Total_Size___0_ => ResourceManager.GetString("Total_Size___0_", resourceCulture);
	public static string Validating => ResourceManager.GetString("Validating", resourceCulture);
	public static string WorkingUnit_already_locked => ResourceManager.GetString("WorkingUnit_already_locked", resourceCulture);
	public static string WorkingUnit_locked_by => ResourceManager.GetString("WorkingUnit_locked_by", resourceCulture);
	public static string WorkingUnit_locked_on => ResourceManager.GetString("WorkingUnit_locked_on", resourceCulture);
	public static string Worklayer => ResourceManager.GetString("Worklayer", resourceCulture);
	public static string Writing__0_ => ResourceManager.GetString("Writing__0_", resourceCulture);
	public static string __0____1__Features_found => ResourceManager.GetString("__0____1__Features_found", resourceCulture);
	public static string __0___started => ResourceManager.GetString("__0___started", resourceCulture);
	public static string _in => ResourceManager.GetString("_in", resourceCulture);
}
