using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibViewer.View3D;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResInputControls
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
				resourceMan = new ResourceManager("QUARONEX.LibViewer.View3D.ResInputControls", typeof(ResInputControls).Assembly);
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

	public static string Action => ResourceManager.GetString("Action", resourceCulture);
	public static string Align_Camera_North => ResourceManager.GetString("Align_Camera_North", resourceCulture);
	public static string Cancel_Streaming => ResourceManager.GetString("Cancel_Streaming", resourceCulture);
	public static string Category_Flight_Animation => ResourceManager.GetString("Category_Flight_Animation", resourceCulture);
	public static string Category_Mouse_Controls => ResourceManager.GetString("Category_Mouse_Controls", resourceCulture);
	public static string Category_Move_Turn_Camera => ResourceManager.GetString("Category_Move_Turn_Camera", resourceCulture);
	public static string Change_FillMode => ResourceManager.GetString("Change_FillMode", resourceCulture);
	public static string Change_MoveSpeed => ResourceManager.GetString("Change_MoveSpeed", resourceCulture);
	public static string Change_TurnSpeed => ResourceManager.GetString("Change_TurnSpeed", resourceCulture);
	public static string First_Person_Mode => ResourceManager.GetString("First_Person_Mode", resourceCulture);
	public static string Fly_to_View_Point__1__9_ => ResourceManager.GetString("Fly_to_View_Point__1__9_", resourceCulture);
	public static string Key1 => ResourceManager.GetString("Key1", resourceCulture);
	public static string Key2 => ResourceManager.GetString("Key2", resourceCulture);
	public static string KeyControls_KeyControls_Change_Field_of_View => ResourceManager.GetString("KeyControls_KeyControls_Change_Field_of_View", resourceCulture);
	public static string KeyControls_KeyControls_Check_Selected_Layer_s__for_Texture => ResourceManager.GetString("KeyControls_KeyControls_Check_Selected_Layer_s__for_Texture", resourceCulture);
	public static string KeyControls_KeyControls_Toggle_Selected_Layer_s__for_Texture => ResourceManager.GetString("KeyControls_KeyControls_Toggle_Selected_Layer_s__for_Texture", resourceCulture);
	public static string KeyControls_KeyControls_Uncheck_Selected_Layer_s__for_Texture => ResourceManager.GetString("KeyControls_KeyControls_Uncheck_Selected_Layer_s__for_Texture", resourceCulture);
	public static string Key_Alt_MouseWheel => ResourceManager.GetString("Key_Alt_MouseWheel", resourceCulture);
	public static string Key_Ctrl_MouseWheel => ResourceManager.GetString("Key_Ctrl_MouseWheel", resourceCulture);
	public static string Key_Ctrl____1__9_ => ResourceManager.GetString("Key_Ctrl____1__9_", resourceCulture);
	public static string Key_MiddleMouse_MouseMove => ResourceManager.GetString("Key_MiddleMouse_MouseMove", resourceCulture);
	public static string Key_Mouse1 => ResourceManager.GetString("Key_Mouse1", resourceCulture);
	public static string Key_Mouse2_MouseMove => ResourceManager.GetString("Key_Mouse2_MouseMove", resourceCulture);
	public static string Key_MouseWheel => ResourceManager.GetString("Key_MouseWheel", resourceCulture);
	public static string Key_Shift_MouseWheel => ResourceManager.GetString("Key_Shift_MouseWheel", resourceCulture);
	public static string Key__1__9_ => ResourceManager.GetString("Key__1__9_", resourceCulture);
	public static string Look_Horizontally => ResourceManager.GetString("Look_Horizontally", resourceCulture);
	public static string Move_Backward => ResourceManager.GetString("Move_Backward", resourceCulture);
	public static string Move_Backward_Horizontally => ResourceManager.GetString("Move_Backward_Horizontally", resourceCulture);
	public static string Move_Down => ResourceManager.GetString("Move_Down", resourceCulture);
	public static string Move_Down_Vertically => ResourceManager.GetString("Move_Down_Vertically", resourceCulture);
	public static string Move_Forward => ResourceManager.GetString("Move_Forward", resourceCulture);
	public static string Move_Forward_Horizontally => ResourceManager.GetString("Move_Forward_Horizontally", resourceCulture);
	public static string Move_Left => ResourceManager.GetString("Move_Left", resourceCulture);
	public static string Move_Right => ResourceManager.GetString("Move_Right", resourceCulture);
	public static string Move_Up => ResourceManager.GetString("Move_Up", resourceCulture);
	public static string Move_Up_Vertically => ResourceManager.GetString("Move_Up_Vertically", resourceCulture);
	public static string Pan => ResourceManager.GetString("Pan", resourceCulture);
	public static string Pan_Mode => ResourceManager.GetString("Pan_Mode", resourceCulture);
	public static string Pitch_Down => ResourceManager.GetString("Pitch_Down", resourceCulture);
	public static string Pitch_Up => ResourceManager.GetString("Pitch_Up", resourceCulture);
	public static string Rendering_Loop => ResourceManager.GetString("Rendering_Loop", resourceCulture);
	public static string Request_Streaming => ResourceManager.GetString("Request_Streaming", resourceCulture);
	public static string Rotate_View => ResourceManager.GetString("Rotate_View", resourceCulture);
	public static string Rotate_View_Circular => ResourceManager.GetString("Rotate_View_Circular", resourceCulture);
	public static string Select_Object => ResourceManager.GetString("Select_Object", resourceCulture);
	public static string Send_Mouse_Cursor_Ray => ResourceManager.GetString("Send_Mouse_Cursor_Ray", resourceCulture);
	public static string Start_Flightline_Animation__1__9_ => ResourceManager.GetString("Start_Flightline_Animation__1__9_", resourceCulture);
	public static string Start_Pause_Animation => ResourceManager.GetString("Start_Pause_Animation", resourceCulture);
	public static string Stop_Animation => ResourceManager.GetString("Stop_Animation", resourceCulture);
	public static string Toggle_First_Person_Mode => ResourceManager.GetString("Toggle_First_Person_Mode", resourceCulture);
	public static string Turn_Left => ResourceManager.GetString("Turn_Left", resourceCulture);
	public static string Turn_Right => ResourceManager.GetString("Turn_Right", resourceCulture);
	public static string Zoom_In_Out => ResourceManager.GetString("Zoom_In_Out", resourceCulture);
}
