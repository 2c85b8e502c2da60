using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibGo;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResLibGoStrings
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
				resourceMan = new ResourceManager("QUARONEX.LibGo.ResLibGoStrings", typeof(ResLibGoStrings).Assembly);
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

	public static string All_Files => ResourceManager.GetString("All_Files", resourceCulture);
	public static string All_Rasters_must_have_the_same_Spatial_Reference => ResourceManager.GetString("All_Rasters_must_have_the_same_Spatial_Reference", resourceCulture);
	public static string All_Rasters_must_have_the_same_band_count => ResourceManager.GetString("All_Rasters_must_have_the_same_band_count", resourceCulture);
	public static string Band => ResourceManager.GetString("Band", resourceCulture);
	public static string Bottom => ResourceManager.GetString("Bottom", resourceCulture);
	public static string BrowseAndCopyToLayer => ResourceManager.GetString("BrowseAndCopyToLayer", resourceCulture);
	public static string Canceling___ => ResourceManager.GetString("Canceling___", resourceCulture);
	public static string Center => ResourceManager.GetString("Center", resourceCulture);
	public static string Change_Fieldvalue_of_Feature => ResourceManager.GetString("Change_Fieldvalue_of_Feature", resourceCulture);
	public static string Change_Geometry => ResourceManager.GetString("Change_Geometry", resourceCulture);
	public static string Change_Geometry_of_Feature => ResourceManager.GetString("Change_Geometry_of_Feature", resourceCulture);
	public static string Change_Name_to => ResourceManager.GetString("Change_Name_to", resourceCulture);
	public static string Change_Property_0_to_1 => ResourceManager.GetString("Change_Property_0_to_1", resourceCulture);
	public static string Change_SpatialReference_to => ResourceManager.GetString("Change_SpatialReference_to", resourceCulture);
	public static string Changes => ResourceManager.GetString("Changes", resourceCulture);
	public static string Check_your_input => ResourceManager.GetString("Check_your_input", resourceCulture);
	public static string Class_Breaks => ResourceManager.GetString("Class_Breaks", resourceCulture);
	public static string Collapse_all_categories => ResourceManager.GetString("Collapse_all_categories", resourceCulture);
	public static string Computing_Band_Statistics => ResourceManager.GetString("Computing_Band_Statistics", resourceCulture);
	public static string Computing_Histogram => ResourceManager.GetString("Computing_Histogram", resourceCulture);
	public static string Conditional_Hidden => ResourceManager.GetString("Conditional_Hidden", resourceCulture);
	public static string Conditional_Look_Up => ResourceManager.GetString("Conditional_Look_Up", resourceCulture);
	public static string Conditional_Not_Null => ResourceManager.GetString("Conditional_Not_Null", resourceCulture);
	public static string Conditional_PickList => ResourceManager.GetString("Conditional_PickList", resourceCulture);
	public static string Conditional_Readonly => ResourceManager.GetString("Conditional_Readonly", resourceCulture);
	public static string Container => ResourceManager.GetString("Container", resourceCulture);
	public static string Continue => ResourceManager.GetString("Continue", resourceCulture);
	public static string Could_not_compute_histogram => ResourceManager.GetString("Could_not_compute_histogram", resourceCulture);
	public static string Could_not_compute_statistics => ResourceManager.GetString("Could_not_compute_statistics", resourceCulture);
	public static string Could_not_export_field__0__ => ResourceManager.GetString("Could_not_export_field__0__", resourceCulture);
	public static string Count => ResourceManager.GetString("Count", resourceCulture);
	public static string Creating_Anaglyph_Raster => ResourceManager.GetString("Creating_Anaglyph_Raster", resourceCulture);
	public static string Creating_Hillshade => ResourceManager.GetString("Creating_Hillshade", resourceCulture);
	public static string Creating_Isolines => ResourceManager.GetString("Creating_Isolines", resourceCulture);
	public static string Creating_Pyramid => ResourceManager.GetString("Creating_Pyramid", resourceCulture);
	public static string Creating_Segmentation_Mask => ResourceManager.GetString("Creating_Segmentation_Mask", resourceCulture);
	public static string Creating_ViewShed_Raster => ResourceManager.GetString("Creating_ViewShed_Raster", resourceCulture);
	public static string Custom_Transfer => ResourceManager.GetString("Custom_Transfer", resourceCulture);
	public static string DE9IM_Empty => ResourceManager.GetString("DE9IM_Empty", resourceCulture);
	public static string DE9IM_Invalid_Characters => ResourceManager.GetString("DE9IM_Invalid_Characters", resourceCulture);
	public static string DE9IM_Invalid_Length => ResourceManager.GetString("DE9IM_Invalid_Length", resourceCulture);
	public static string Delete => ResourceManager.GetString("Delete", resourceCulture);
	public static string Delete_Feature => ResourceManager.GetString("Delete_Feature", resourceCulture);
	public static string Delete__0___ => ResourceManager.GetString("Delete__0___", resourceCulture);
	public static string Done => ResourceManager.GetString("Done", resourceCulture);
	public static string End_Point => ResourceManager.GetString("End_Point", resourceCulture);
	public static string Enter_Coordinate => ResourceManager.GetString("Enter_Coordinate", resourceCulture);
	public static string Error => ResourceManager.GetString("Error", resourceCulture);
	public static string Expand_all_categories => ResourceManager.GetString("Expand_all_categories", resourceCulture);
	public static string Factor => ResourceManager.GetString("Factor", resourceCulture);
	public static string Feature => ResourceManager.GetString("Feature", resourceCulture);
	public static string FileBrowse => ResourceManager.GetString("FileBrowse", resourceCulture);
	public static string Folder => ResourceManager.GetString("Folder", resourceCulture);
	public static string FromPoint => ResourceManager.GetString("FromPoint", resourceCulture);
	public static string Geometry => ResourceManager.GetString("Geometry", resourceCulture);
	public static string Help => ResourceManager.GetString("Help", resourceCulture);
	public static string Help_file_not_found => ResourceManager.GetString("Help_file_not_found", resourceCulture);
	public static string Hidden => ResourceManager.GetString("Hidden", resourceCulture);
	public static string Histogram => ResourceManager.GetString("Histogram", resourceCulture);
	public static string Image_file => ResourceManager.GetString("Image_file", resourceCulture);
	public static string Intersection => ResourceManager.GetString("Intersection", resourceCulture);
	public static string Invalid_number_entered_ => ResourceManager.GetString("Invalid_number_entered_", resourceCulture);
	public static string LookUp => ResourceManager.GetString("LookUp", resourceCulture);
	public static string LookUpTable => ResourceManager.GetString("LookUpTable", resourceCulture);
	public static string Max => ResourceManager.GetString("Max", resourceCulture);
	public static string Mean => ResourceManager.GetString("Mean", resourceCulture);
	public static string Message_Import_Errors => ResourceManager.GetString("Message_Import_Errors", resourceCulture);
	public static string Min => ResourceManager.GetString("Min", resourceCulture);
	public static string More_Info => ResourceManager.GetString("More_Info", resourceCulture);
	public static string Name => ResourceManager.GetString("Name", resourceCulture);
	public static string No_object_selected_ => ResourceManager.GetString("No_object_selected_", resourceCulture);
	public static string No_related_help_topic_found => ResourceManager.GetString("No_related_help_topic_found", resourceCulture);
	public static string NotNull => ResourceManager.GetString("NotNull", resourceCulture);
	public static string Not_enough_objects_checked__Minimum__0___ => ResourceManager.GetString("Not_enough_objects_checked__Minimum__0___", resourceCulture);
	public static string Not_enough_objects_selected__Minimum__0___ => ResourceManager.GetString("Not_enough_objects_selected__Minimum__0___", resourceCulture);
	public static string Pattern => ResourceManager.GetString("Pattern", resourceCulture);
	public static string Permanently_delete_selected_Symbol => ResourceManager.GetString("Permanently_delete_selected_Symbol", resourceCulture);
	public static string PickList => ResourceManager.GetString("PickList", resourceCulture);
	public static string Points => ResourceManager.GetString("Points", resourceCulture);
	public static string Processing_Raster => ResourceManager.GetString("Processing_Raster", resourceCulture);
	public static string Readonly => ResourceManager.GetString("Readonly", resourceCulture);
	public static string Remove_Reset__0__ => ResourceManager.GetString("Remove_Reset__0__", resourceCulture);
	public static string Resampling_Raster => ResourceManager.GetString("Resampling_Raster", resourceCulture);
	public static string Reset_All_Properties => ResourceManager.GetString("Reset_All_Properties", resourceCulture);
	public static string Reset_Property => ResourceManager.GetString("Reset_Property", resourceCulture);
	public static string Reset_properties_in_category => ResourceManager.GetString("Reset_properties_in_category", resourceCulture);
	public static string Save => ResourceManager.GetString("Save", resourceCulture);
	public static string SaveFile_InvalidExtension => ResourceManager.GetString("SaveFile_InvalidExtension", resourceCulture);
	public static string Select_Directory => ResourceManager.GetString("Select_Directory", resourceCulture);
	public static string Start_Point => ResourceManager.GetString("Start_Point", resourceCulture);
	public static string Statistics => ResourceManager.GetString("Statistics", resourceCulture);
	public static string Statistics_have_to_be_calculated__continue_ => ResourceManager.GetString("Statistics_have_to_be_calculated__continue_", resourceCulture);
	public static string StdDev => ResourceManager.GetString("StdDev", resourceCulture);
	public static string SubType_Domain => ResourceManager.GetString("SubType_Domain", resourceCulture);
	public static string SubType_Hidden => ResourceManager.GetString("SubType_Hidden", resourceCulture);
	public static string Subtype_Readonly => ResourceManager.GetString("Subtype_Readonly", resourceCulture);
	public static string Symbol_already_in_List => ResourceManager.GetString("Symbol_already_in_List", resourceCulture);
	public static string Timestamp => ResourceManager.GetString("Timestamp", resourceCulture);
	public static string ToPoint => ResourceManager.GetString("ToPoint", resourceCulture);
	public static string Too_many_objects_checked__Maximum__0___ => ResourceManager.GetString("Too_many_objects_checked__Maximum__0___", resourceCulture);
	public static string Too_many_objects_selected__Maximum__0___ => ResourceManager.GetString("Too_many_objects_selected__Maximum__0___", resourceCulture);
	public static string Top => ResourceManager.GetString("Top", resourceCulture);
	public static string Type => ResourceManager.GetString("Type", resourceCulture);
	public static string Unique_Values => ResourceManager.GetString("Unique_Values", resourceCulture);
	public static string Unknown => ResourceManager.GetString("Unknown", resourceCulture);
	public static string UnnamedSymbol => ResourceManager.GetString("UnnamedSymbol", resourceCulture);
	public static string Updater_New_Version_Found => ResourceManager.GetString("Updater_New_Version_Found", resourceCulture);
	public static string Value => ResourceManager.GetString("Value", resourceCulture);
	public static string Value_in_field__0__too_long__truncating_ => ResourceManager.GetString("Value_in_field__0__too_long__truncating_", resourceCulture);
	public static string Warning => ResourceManager.GetString("Warning", resourceCulture);
	public static string Wrong_password_entered_ => ResourceManager.GetString("Wrong_password_entered_", resourceCulture);
	public static string _0__already_exits_ => ResourceManager.GetString("_0__already_exits_", resourceCulture);
	public static string _0__entries_exported_ => ResourceManager.GetString("_0__entries_exported_", resourceCulture);
	public static string _0__entries_imported_ => ResourceManager.GetString("_0__entries_imported_", resourceCulture);
	public static string _0__entries_removed_resetted_ => ResourceManager.GetString("_0__entries_removed_resetted_", resourceCulture);
	public static string _0__is_not_exportable_ => ResourceManager.GetString("_0__is_not_exportable_", resourceCulture);
	public static string _Re_Create_Feature => ResourceManager.GetString("_Re_Create_Feature", resourceCulture);
	public static string m => ResourceManager.GetString("m", resourceCulture);
	public static string unnamed => ResourceManager.GetString("unnamed", resourceCulture);

	internal ResLibGoStrings()
	{
	}
}
