using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibViewer.View3D;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResView3DStrings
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
				resourceMan = new ResourceManager("QUARONEX.LibViewer.View3D.ResView3DStrings", typeof(ResView3DStrings).Assembly);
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

	public static string Changed_Adapter_Message => ResourceManager.GetString("Changed_Adapter_Message", resourceCulture);
	public static string Changed_Move_Speed_to___0_ => ResourceManager.GetString("Changed_Move_Speed_to___0_", resourceCulture);
	public static string Changed_Turn_Speed_to___0_ => ResourceManager.GetString("Changed_Turn_Speed_to___0_", resourceCulture);
	public static string Could_not_create_Direct3D_device_with_specified_settings_ => ResourceManager.GetString("Could_not_create_Direct3D_device_with_specified_settings_", resourceCulture);
	public static string DEM_Shading => ResourceManager.GetString("DEM_Shading", resourceCulture);
	public static string Decrease_Depth_Exaggeration => ResourceManager.GetString("Decrease_Depth_Exaggeration", resourceCulture);
	public static string Decrease_Focus_Distance => ResourceManager.GetString("Decrease_Focus_Distance", resourceCulture);
	public static string Dynamic_LOD => ResourceManager.GetString("Dynamic_LOD", resourceCulture);
	public static string Estimating_Performance_Rating___ => ResourceManager.GetString("Estimating_Performance_Rating___", resourceCulture);
	public static string Increase_Depth_Exaggeration => ResourceManager.GetString("Increase_Depth_Exaggeration", resourceCulture);
	public static string Increase_Focus_Distance => ResourceManager.GetString("Increase_Focus_Distance", resourceCulture);
	public static string Multi_User => ResourceManager.GetString("Multi_User", resourceCulture);
	public static string Pyramid_Level => ResourceManager.GetString("Pyramid_Level", resourceCulture);
	public static string Question_Close_Server => ResourceManager.GetString("Question_Close_Server", resourceCulture);
	public static string Recenter_Oculus_Rift_Pose => ResourceManager.GetString("Recenter_Oculus_Rift_Pose", resourceCulture);
	public static string Send_to_other_users => ResourceManager.GetString("Send_to_other_users", resourceCulture);
	public static string Sent_the__0__selected_layer_s__to_the_other_users_ => ResourceManager.GetString("Sent_the__0__selected_layer_s__to_the_other_users_", resourceCulture);
	public static string Sent_the_newly_created_layer_to_the_other_users_ => ResourceManager.GetString("Sent_the_newly_created_layer_to_the_other_users_", resourceCulture);
	public static string Set_View_to_Start_Point => ResourceManager.GetString("Set_View_to_Start_Point", resourceCulture);
	public static string Stereoscopic_Rendering => ResourceManager.GetString("Stereoscopic_Rendering", resourceCulture);
	public static string Toggle_Fullscreen => ResourceManager.GetString("Toggle_Fullscreen", resourceCulture);
	public static string Viewsheds_checkResources_Only__0__viewshed_points_can_be_used_at_the_same_time_ => ResourceManager.GetString("Viewsheds_checkResources_Only__0__viewshed_points_can_be_used_at_the_same_time_", resourceCulture);
	public static string You_need_to_specify_a_valid_file_path => ResourceManager.GetString("You_need_to_specify_a_valid_file_path", resourceCulture);
	public static string _3D_Viewer => ResourceManager.GetString("_3D_Viewer", resourceCulture);
}
