// Stand-in for Valve.VR (the OpenVR binding): no SteamVR runtime is installed here, so OpenVR.Init returns null with Init_InstallationNotFound and no system, compositor or render model interface ever exists.
using System.Runtime.InteropServices;
using System.Text;

namespace Valve.VR;

public enum EVREye
{
	Eye_Left = 0,
	Eye_Right = 1,
}

public enum EVRInitError
{
	None = 0,
	Unknown = 1,
	Init_InstallationNotFound = 100,
	Init_HmdNotFound = 108,
	Driver_Unknown = 200,
}

public enum EVRApplicationType
{
	VRApplication_Other = 0,
	VRApplication_Scene = 1,
	VRApplication_Overlay = 2,
	VRApplication_Background = 3,
}

public enum ETrackingUniverseOrigin
{
	TrackingUniverseSeated = 0,
	TrackingUniverseStanding = 1,
	TrackingUniverseRawAndUncalibrated = 2,
}

public enum EVREventType
{
	VREvent_None = 0,
	VREvent_TrackedDeviceActivated = 100,
	VREvent_TrackedDeviceDeactivated = 101,
	VREvent_TrackedDeviceUpdated = 102,
	VREvent_Quit = 700,
}

public enum ETrackedControllerRole
{
	Invalid = 0,
	LeftHand = 1,
	RightHand = 2,
}

public enum EVRControllerAxisType
{
	k_eControllerAxis_None = 0,
	k_eControllerAxis_TrackPad = 1,
	k_eControllerAxis_Joystick = 2,
	k_eControllerAxis_Trigger = 3,
}

public enum ETrackedPropertyError
{
	TrackedProp_Success = 0,
	TrackedProp_WrongDataType = 1,
	TrackedProp_UnknownProperty = 3,
	TrackedProp_InvalidDevice = 4,
}

public enum ETrackedDeviceProperty
{
	Prop_Invalid = 0,
	Prop_TrackingSystemName_String = 1000,
	Prop_ModelNumber_String = 1001,
	Prop_RenderModelName_String = 1003,
	Prop_Axis0Type_Int32 = 3002,
	Prop_Axis1Type_Int32 = 3003,
	Prop_Axis2Type_Int32 = 3004,
	Prop_Axis3Type_Int32 = 3005,
	Prop_Axis4Type_Int32 = 3006,
}

public enum EVRCompositorError
{
	None = 0,
	RequestFailed = 1,
	DoNotHaveFocus = 101,
}

[Flags]
public enum EVRSubmitFlags
{
	Submit_Default = 0,
	Submit_LensDistortionAlreadyApplied = 1,
	Submit_GlRenderBuffer = 2,
}

public enum ETextureType
{
	DirectX = 0,
	OpenGL = 1,
}

public enum EColorSpace
{
	Auto = 0,
	Gamma = 1,
	Linear = 2,
}

public enum EVRRenderModelError
{
	None = 0,
	Loading = 100,
	NotSupported = 200,
	InvalidModel = 301,
	NoShapes = 302,
	InvalidTexture = 400,
}

[StructLayout(LayoutKind.Sequential)]
public struct HmdMatrix34_t
{
	public float m0, m1, m2, m3;
	public float m4, m5, m6, m7;
	public float m8, m9, m10, m11;
}

[StructLayout(LayoutKind.Sequential)]
public struct HmdMatrix44_t
{
	public float m0, m1, m2, m3;
	public float m4, m5, m6, m7;
	public float m8, m9, m10, m11;
	public float m12, m13, m14, m15;
}

[StructLayout(LayoutKind.Sequential)]
public struct HmdVector3_t
{
	public float v0, v1, v2;
}

[StructLayout(LayoutKind.Sequential)]
public struct VRControllerAxis_t
{
	public float x;
	public float y;
}

[StructLayout(LayoutKind.Sequential)]
public struct VRControllerState_t
{
	public uint unPacketNum;
	public ulong ulButtonPressed;
	public ulong ulButtonTouched;
	public VRControllerAxis_t rAxis0;
	public VRControllerAxis_t rAxis1;
	public VRControllerAxis_t rAxis2;
	public VRControllerAxis_t rAxis3;
	public VRControllerAxis_t rAxis4;
}

[StructLayout(LayoutKind.Sequential)]
public struct TrackedDevicePose_t
{
	public HmdMatrix34_t mDeviceToAbsoluteTracking;
	public HmdVector3_t vVelocity;
	public HmdVector3_t vAngularVelocity;
	public int eTrackingResult;
	[MarshalAs(UnmanagedType.I1)] public bool bPoseIsValid;
	[MarshalAs(UnmanagedType.I1)] public bool bDeviceIsConnected;
}

[StructLayout(LayoutKind.Sequential)]
public struct VREvent_t
{
	public uint eventType;
	public uint trackedDeviceIndex;
	public float eventAgeSeconds;
	public ulong data0;
	public ulong data1;
}

[StructLayout(LayoutKind.Sequential)]
public struct Texture_t
{
	public IntPtr handle;
	public ETextureType eType;
	public EColorSpace eColorSpace;
}

[StructLayout(LayoutKind.Sequential)]
public struct VRTextureBounds_t
{
	public float uMin;
	public float vMin;
	public float uMax;
	public float vMax;
}

[StructLayout(LayoutKind.Sequential)]
public struct RenderModel_ControllerMode_State_t
{
	[MarshalAs(UnmanagedType.I1)] public bool bScrollWheelVisible;
}

[StructLayout(LayoutKind.Sequential)]
public struct RenderModel_ComponentState_t
{
	public HmdMatrix34_t mTrackingToComponentRenderModel;
	public HmdMatrix34_t mTrackingToComponentLocal;
	public uint uProperties;
}

[StructLayout(LayoutKind.Sequential)]
public struct RenderModel_t
{
	public IntPtr rVertexData;
	public uint unVertexCount;
	public IntPtr rIndexData;
	public uint unTriangleCount;
	public int diffuseTextureId;
}

[StructLayout(LayoutKind.Sequential)]
public struct RenderModel_TextureMap_t
{
	public ushort unWidth;
	public ushort unHeight;
	public IntPtr rubTextureMapData;
}

/// <summary>The headset and controllers; never created here.</summary>
public sealed class CVRSystem
{
	private CVRSystem()
	{
	}

	/// <summary>
	/// Writes 0 to width and height, whereas the OpenVR runtime reports the headset's recommended
	/// per-eye render target size.
	/// </summary>
	public void GetRecommendedRenderTargetSize(ref uint width, ref uint height)
	{
		width = 0;
		height = 0;
	}

	/// <summary>
	/// Returns an all-zero matrix for any eye, near and far value. The runtime returns that eye's
	/// projection.
	/// </summary>
	public HmdMatrix44_t GetProjectionMatrix(EVREye eye, float nearZ, float farZ) => default;

	public HmdMatrix34_t GetEyeToHeadTransform(EVREye eye) => default;

	public bool PollNextEvent(ref VREvent_t ev, uint size) => false;

	public void AcknowledgeQuit_Exiting()
	{
	}

	public void ResetSeatedZeroPose()
	{
	}

	public uint GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole role) => uint.MaxValue;

	public bool GetControllerState(uint deviceIndex, ref VRControllerState_t state, uint size) => false;

	public int GetInt32TrackedDeviceProperty(uint deviceIndex, ETrackedDeviceProperty prop, ref ETrackedPropertyError error)
	{
		error = ETrackedPropertyError.TrackedProp_InvalidDevice;
		return 0;
	}

	public uint GetStringTrackedDeviceProperty(uint deviceIndex, ETrackedDeviceProperty prop, StringBuilder value, uint bufferSize, ref ETrackedPropertyError error)
	{
		error = ETrackedPropertyError.TrackedProp_InvalidDevice;
		return 0;
	}
}

/// <summary>The compositor; never created here.</summary>
public sealed class CVRCompositor
{
	private CVRCompositor()
	{
	}

	public void SetTrackingSpace(ETrackingUniverseOrigin origin)
	{
	}

	/// <summary>
	/// Fails without writing into either pose array. The runtime fills them with the predicted
	/// poses of the tracked devices.
	/// </summary>
	public EVRCompositorError WaitGetPoses(TrackedDevicePose_t[] renderPoses, TrackedDevicePose_t[] gamePoses) => EVRCompositorError.RequestFailed;

	public EVRCompositorError Submit(EVREye eye, ref Texture_t texture, ref VRTextureBounds_t bounds, EVRSubmitFlags flags) => EVRCompositorError.RequestFailed;
}

/// <summary>The controller render models; never created here.</summary>
public sealed class CVRRenderModels
{
	private CVRRenderModels()
	{
	}

	/// <summary>
	/// Reports NotSupported at once and leaves renderModel unchanged. The runtime answers Loading
	/// until the model is ready, then None.
	/// </summary>
	public EVRRenderModelError LoadRenderModel_Async(string renderModelName, ref IntPtr renderModel) => EVRRenderModelError.NotSupported;

	public void FreeRenderModel(IntPtr renderModel)
	{
	}

	public EVRRenderModelError LoadTexture_Async(int textureId, ref IntPtr texture) => EVRRenderModelError.NotSupported;

	public void FreeTexture(IntPtr texture)
	{
	}

	/// <summary>
	/// Always zero, so callers find no components. The runtime counts the model's components.
	/// </summary>
	public uint GetComponentCount(string renderModelName) => 0;

	public uint GetComponentName(string renderModelName, uint componentIndex, StringBuilder componentName, uint componentNameLen) => 0;

	public uint GetComponentRenderModelName(string renderModelName, string componentName, StringBuilder componentRenderModelName, uint componentRenderModelNameLen) => 0;

	public bool GetComponentState(string renderModelName, string componentName, ref VRControllerState_t controllerState,
		ref RenderModel_ControllerMode_State_t state, ref RenderModel_ComponentState_t componentState) => false;
}

public static class OpenVR
{
	/// <summary>No SteamVR installation: returns null.</summary>
	public static CVRSystem? Init(ref EVRInitError error, EVRApplicationType applicationType, string startupInfo)
	{
		error = EVRInitError.Init_InstallationNotFound;
		return null;
	}

	public static CVRCompositor? Compositor => null;

	public static CVRRenderModels? RenderModels => null;

	public static void Shutdown()
	{
	}
}
