// Stand-in for the Oculus runtime binding: no Oculus runtime (LibOVRRT) is available, so ovr_Initialize and ovr_Create report failure and no session or headset ever exists; the projection helpers compute as LibOVR does.
using System.Runtime.InteropServices;

public static class OVR
{
	/// <summary>IID of ID3D11Texture2D, asked for when a swap chain buffer is fetched.</summary>
	public static readonly Guid IID_ID3D11Texture2D = new Guid("6f15aaf2-d208-4e89-9ab4-489535d34f9c");

	public enum Result
	{
		Success = 0,
		Error_Initialize = -3000,
		Error_NoHmd = -6000,
	}

	[Flags]
	public enum InitFlags
	{
		None = 0,
		Debug = 0x1,
		RequestVersion = 0x4,
		Invisible = 0x10,
		MixedRendering = 0x20,
		FocusAware = 0x40,
	}

	public struct InitParams
	{
		public InitFlags Flags;
		public uint RequestedMinorVersion;
		public uint ConnectionTimeoutMS;
	}

	public struct Session
	{
		public IntPtr Pointer;
	}

	public struct GraphicsLuid
	{
		public long Reserved;
	}

	public enum HmdType
	{
		None = 0,
		DK1 = 3,
		DKHD = 4,
		DK2 = 6,
		CB = 8,
		Other = 9,
		E3_2015 = 10,
		ES06 = 11,
		ES09 = 12,
		ES11 = 13,
		CV1 = 14,
		Quest = 19,
		RiftS = 16,
	}

	public struct FovPort
	{
		public float UpTan;
		public float DownTan;
		public float LeftTan;
		public float RightTan;
	}

	public struct HmdDesc
	{
		public HmdType Type;
		public string ProductName;
		public Eye<FovPort> DefaultEyeFovPorts;
		public Eye<FovPort> MaxEyeFovPorts;
		public Sizei Resolution;
		public float DisplayRefreshRate;
	}

	public enum EyeType
	{
		Left = 0,
		Right = 1,
	}

	public enum HandType
	{
		Left = 0,
		Right = 1,
	}

	/// <summary>A value per eye.</summary>
	public struct Eye<T>
	{
		public T Left;
		public T Right;

		public T this[EyeType eye]
		{
			get => eye == EyeType.Left ? Left : Right;
			set
			{
				if (eye == EyeType.Left)
					Left = value;
				else
					Right = value;
			}
		}
	}

	/// <summary>A value per hand.</summary>
	public struct Hand<T>
	{
		public T Left;
		public T Right;

		public T this[HandType hand] => hand == HandType.Left ? Left : Right;
	}

	public struct Vector2i
	{
		public int X;
		public int Y;

		public Vector2i(int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Sizei
	{
		public int Width;
		public int Height;

		public Sizei(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct Recti
	{
		public Vector2i Pos;
		public Sizei Size;

		public Recti(Vector2i pos, Sizei size)
		{
			Pos = pos;
			Size = size;
		}
	}

	public struct Vector2f
	{
		public float X;
		public float Y;
	}

	public struct Vector3f
	{
		public float X;
		public float Y;
		public float Z;
	}

	public struct Quaternionf
	{
		public float X;
		public float Y;
		public float Z;
		public float W;
	}

	/// <summary>Row-major 4x4 matrix (LibOVR's M[row][col]).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix4f
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;
	}

	public struct Posef
	{
		public Quaternionf Orientation;
		public Vector3f Position;
	}

	public struct PoseStatef
	{
		public Posef ThePose;
		public Vector3f AngularVelocity;
		public Vector3f LinearVelocity;
		public double TimeInSeconds;
	}

	[Flags]
	public enum StatusBits
	{
		None = 0,
		ovrStatus_OrientationTracked = 0x1,
		ovrStatus_PositionTracked = 0x2,
		ovrStatus_OrientationValid = 0x4,
		ovrStatus_PositionValid = 0x8,
	}

	public struct TrackingState
	{
		public PoseStatef HeadPose;
		public StatusBits StatusFlags;
		public Hand<PoseStatef> HandPoses;
		public Hand<StatusBits> HandStatusFlags;
	}

	public struct EyeRenderDesc
	{
		public EyeType Eye;
		public FovPort Fov;
		public Recti DistortedViewport;
		public Vector2f PixelsPerTanAngleAtCenter;
		public Posef HmdToEyePose;
	}

	public struct EyePoses
	{
		public Eye<Posef> Poses;
	}

	public enum TrackingOrigin
	{
		EyeLevel = 0,
		FloorLevel = 1,
	}

	public enum ControllerType
	{
		None = 0,
		LTouch = 0x1,
		RTouch = 0x2,
		Touch = 0x3,
		Remote = 0x4,
		XBox = 0x10,
		Active = -1,
	}

	[Flags]
	public enum Button
	{
		None = 0,
		A = 0x1,
		B = 0x2,
		RThumb = 0x4,
		RShoulder = 0x8,
		X = 0x100,
		Y = 0x200,
		LThumb = 0x400,
		LShoulder = 0x800,
		Up = 0x10000,
		Down = 0x20000,
		Left = 0x40000,
		Right = 0x80000,
		Enter = 0x100000,
		Back = 0x200000,
		VolUp = 0x400000,
		VolDown = 0x800000,
		Home = 0x1000000,
	}

	public struct InputState
	{
		public double TimeInSeconds;
		public Button Buttons;
		public Hand<float> IndexTriggers;
		public Hand<float> HandTriggers;
		public Hand<Vector2f> Thumbsticks;
		public ControllerType ControllerType;
	}

	public enum TextureType
	{
		Texture2D = 0,
		Texture2DExternal = 1,
		TextureCube = 2,
	}

	public enum TextureFormat
	{
		OVR_FORMAT_UNKNOWN = 0,
		OVR_FORMAT_B5G6R5_UNORM = 1,
		OVR_FORMAT_B5G5R5A1_UNORM = 2,
		OVR_FORMAT_B4G4R4A4_UNORM = 3,
		OVR_FORMAT_R8G8B8A8_UNORM = 4,
		OVR_FORMAT_R8G8B8A8_UNORM_SRGB = 5,
		OVR_FORMAT_B8G8R8A8_UNORM = 6,
		OVR_FORMAT_B8G8R8A8_UNORM_SRGB = 7,
		OVR_FORMAT_B8G8R8X8_UNORM = 8,
		OVR_FORMAT_B8G8R8X8_UNORM_SRGB = 9,
		OVR_FORMAT_R16G16B16A16_FLOAT = 10,
		OVR_FORMAT_R11G11B10_FLOAT = 25,
		OVR_FORMAT_D16_UNORM = 11,
		OVR_FORMAT_D24_UNORM_S8_UINT = 12,
		OVR_FORMAT_D32_FLOAT = 13,
		OVR_FORMAT_D32_FLOAT_S8X24_UINT = 14,
	}

	[Flags]
	public enum TextureMiscFlags
	{
		None = 0,
		DX_Typeless = 0x1,
		AllowGenerateMips = 0x2,
		ProtectedContent = 0x4,
	}

	[Flags]
	public enum TextureBindFlags
	{
		None = 0,
		RenderTarget = 0x1,
		UnorderedAccess = 0x2,
		DepthStencil = 0x4,
	}

	public struct TextureSwapChainDesc
	{
		public TextureType Type;
		public TextureFormat Format;
		public int ArraySize;
		public int Width;
		public int Height;
		public int MipLevels;
		public int SampleCount;
		public bool StaticImage;
		public TextureMiscFlags MiscFlags;
		public TextureBindFlags BindFlags;
	}

	public struct TextureSwapChain
	{
		public IntPtr Pointer;
	}

	[Flags]
	public enum MirrorOptions
	{
		Default = 0,
		PostDistortion = 0x1,
		LeftEyeOnly = 0x2,
		RightEyeOnly = 0x4,
		IncludeGuardian = 0x8,
		IncludeNotifications = 0x10,
		IncludeSystemGui = 0x20,
	}

	public struct MirrorTextureDesc
	{
		public TextureFormat Format;
		public int Width;
		public int Height;
		public TextureMiscFlags MiscFlags;
		public MirrorOptions MirrorOptions;
	}

	public struct MirrorTexture
	{
		public IntPtr Pointer;
	}

	public enum LayerType
	{
		Disabled = 0,
		EyeFov = 1,
		EyeFovDepth = 2,
		Quad = 3,
	}

	[Flags]
	public enum LayerFlags
	{
		None = 0,
		HighQuality = 0x1,
		TextureOriginAtBottomLeft = 0x2,
		HeadLocked = 0x4,
	}

	public struct LayerHeader
	{
		public LayerType Type;
		public LayerFlags Flags;
	}

	public struct TimewarpProjectionDesc
	{
		public float Projection22;
		public float Projection23;
		public float Projection32;
	}

	public struct LayerEyeFovDepth
	{
		public LayerHeader Header;
		public Eye<TextureSwapChain> ColorTextures;
		public Eye<Recti> Viewports;
		public Eye<FovPort> FovPorts;
		public Eye<Posef> RenderPoses;
		public double SensorSampleTime;
		public Eye<TextureSwapChain> DepthTextures;
		public TimewarpProjectionDesc ProjectionDesc;
	}

	/// <summary>The layers handed to ovr_EndFrame.</summary>
	public sealed class Layers : IDisposable
	{
		public readonly LayerEyeFovDepth[] Items;

		public Layers(params LayerEyeFovDepth[] layers)
		{
			Items = layers;
		}

		public void Dispose()
		{
		}
	}

	public struct ViewScaleDesc
	{
		public Eye<Posef> HmdToEyePose;
		public float HmdSpaceToWorldScaleInMeters;
	}

	public struct SessionStatus
	{
		public bool IsVisible;
		public bool HmdPresent;
		public bool HmdMounted;
		public bool DisplayLost;
		public bool ShouldQuit;
		public bool ShouldRecenter;
		public bool HasInputFocus;
		public bool OverlayPresent;
		public bool DepthRequested;
	}

	[Flags]
	public enum ProjectionModifier
	{
		None = 0,
		LeftHanded = 0x1,
		FarLessThanNear = 0x2,
		FarClipAtInfinity = 0x4,
		ClipRangeOpenGL = 0x8,
	}

	// No runtime: initialisation and session creation fail, everything else is never reached.

	public static Result ovr_Initialize(InitParams initParams) => Result.Error_Initialize;

	public static void ovr_Shutdown()
	{
	}

	public static Result ovr_Create(out Session session, out GraphicsLuid luid)
	{
		session = default;
		luid = default;
		return Result.Error_NoHmd;
	}

	public static void ovr_Destroy(Session session)
	{
	}

	/// <summary>
	/// Leaves every field at its default: Type None, ProductName null, and zero field-of-view
	/// ports, resolution and refresh rate. LibOVR fills these in from the connected headset.
	/// </summary>
	public static void ovr_GetHmdDesc(out HmdDesc hmdDesc, Session session)
	{
		hmdDesc = default;
	}

	public static Result ovr_SetTrackingOriginType(Session session, TrackingOrigin origin) => Result.Error_NoHmd;

	public static Result ovr_RecenterTrackingOrigin(Session session) => Result.Error_NoHmd;

	/// <summary>
	/// Always returns a 0 by 0 size for any eye, field of view and pixel density. LibOVR returns
	/// the recommended eye texture size.
	/// </summary>
	public static Sizei ovr_GetFovTextureSize(Session session, EyeType eye, FovPort fov, float pixelsPerDisplayPixel) => default;

	/// <summary>
	/// Only Eye and Fov are set. DistortedViewport, PixelsPerTanAngleAtCenter and HmdToEyePose stay
	/// zero, so there is no eye offset and the orientation quaternion is all zeros. LibOVR fills
	/// these from the headset.
	/// </summary>
	public static EyeRenderDesc ovr_GetRenderDesc(Session session, EyeType eye, FovPort fov) => new EyeRenderDesc { Eye = eye, Fov = fov };

	public static Result ovr_CreateTextureSwapChainDX(Session session, IntPtr d3dDevice, ref TextureSwapChainDesc desc, out TextureSwapChain chain)
	{
		chain = default;
		return Result.Error_NoHmd;
	}

	public static Result ovr_GetTextureSwapChainLength(Session session, TextureSwapChain chain, out int length)
	{
		length = 0;
		return Result.Error_NoHmd;
	}

	public static Result ovr_GetTextureSwapChainCurrentIndex(Session session, TextureSwapChain chain, out int index)
	{
		index = 0;
		return Result.Error_NoHmd;
	}

	public static Result ovr_GetTextureSwapChainBufferDX(Session session, TextureSwapChain chain, int index, Guid iid, out IntPtr buffer)
	{
		buffer = IntPtr.Zero;
		return Result.Error_NoHmd;
	}

	public static Result ovr_CommitTextureSwapChain(Session session, TextureSwapChain chain) => Result.Error_NoHmd;

	public static void ovr_DestroyTextureSwapChain(Session session, TextureSwapChain chain)
	{
	}

	public static Result ovr_CreateMirrorTextureWithOptionsDX(Session session, IntPtr d3dDevice, ref MirrorTextureDesc desc, out MirrorTexture mirrorTexture)
	{
		mirrorTexture = default;
		return Result.Error_NoHmd;
	}

	public static Result ovr_GetMirrorTextureBufferDX(Session session, MirrorTexture mirrorTexture, Guid iid, out IntPtr buffer)
	{
		buffer = IntPtr.Zero;
		return Result.Error_NoHmd;
	}

	public static void ovr_DestroyMirrorTexture(Session session, MirrorTexture mirrorTexture)
	{
	}

	public static Result ovr_GetInputState(Session session, ControllerType controllerType, out InputState inputState)
	{
		inputState = default;
		return Result.Error_NoHmd;
	}

	public static Result ovr_GetSessionStatus(Session session, out SessionStatus status)
	{
		status = default;
		return Result.Error_NoHmd;
	}

	public static Result ovr_WaitToBeginFrame(Session session, long frameIndex) => Result.Error_NoHmd;

	public static Result ovr_BeginFrame(Session session, long frameIndex) => Result.Error_NoHmd;

	public static Result ovr_EndFrame(Session session, long frameIndex, ViewScaleDesc? viewScaleDesc, Layers layers) => Result.Error_NoHmd;

	/// <summary>
	/// Ignores frameIndex and returns the current time. LibOVR returns the predicted time at which
	/// that frame will be shown.
	/// </summary>
	public static double ovr_GetPredictedDisplayTime(Session session, long frameIndex) => ovr_GetTimeInSeconds();

	public static double ovr_GetTimeInSeconds() => System.Diagnostics.Stopwatch.GetTimestamp() / (double) System.Diagnostics.Stopwatch.Frequency;

	/// <summary>
	/// Ignores absTime and latencyMarker and returns a default state. No status bits are set, and
	/// the head and hand poses are zero with all-zero orientation quaternions. LibOVR reports the
	/// predicted tracking at absTime.
	/// </summary>
	public static TrackingState ovr_GetTrackingState(Session session, double absTime, bool latencyMarker) => default;

	/// <summary>Eye poses: the head pose followed by each eye's offset from the head.</summary>
	public static void ovr_CalcEyePoses(Posef headPose, ref EyePoses hmdToEyePoses, out EyePoses outEyePoses)
	{
		outEyePoses = new EyePoses
		{
			Poses = new Eye<Posef>
			{
				Left = combine(headPose, hmdToEyePoses.Poses.Left),
				Right = combine(headPose, hmdToEyePoses.Poses.Right),
			}
		};
	}

	private static Posef combine(Posef head, Posef offset)
	{
		var q = new System.Numerics.Quaternion(head.Orientation.X, head.Orientation.Y, head.Orientation.Z, head.Orientation.W);
		var o = new System.Numerics.Quaternion(offset.Orientation.X, offset.Orientation.Y, offset.Orientation.Z, offset.Orientation.W);
		var p = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(offset.Position.X, offset.Position.Y, offset.Position.Z), q)
			+ new System.Numerics.Vector3(head.Position.X, head.Position.Y, head.Position.Z);
		var r = q * o;
		return new Posef
		{
			Orientation = new Quaternionf { X = r.X, Y = r.Y, Z = r.Z, W = r.W },
			Position = new Vector3f { X = p.X, Y = p.Y, Z = p.Z },
		};
	}

	/// <summary>Projection for the field of view as LibOVR builds it (row-major, right-handed unless LeftHanded).</summary>
	public static Matrix4f ovrMatrix4f_Projection(FovPort fov, float znear, float zfar, ProjectionModifier modifiers)
	{
		bool leftHanded = (modifiers & ProjectionModifier.LeftHanded) != 0;
		bool flipZ = (modifiers & ProjectionModifier.FarLessThanNear) != 0;
		bool farAtInfinity = (modifiers & ProjectionModifier.FarClipAtInfinity) != 0;
		bool openGL = (modifiers & ProjectionModifier.ClipRangeOpenGL) != 0;
		if (flipZ)
			(znear, zfar) = (zfar, znear);

		float scaleX = 2f / (fov.LeftTan + fov.RightTan);
		float offsetX = (fov.LeftTan - fov.RightTan) * scaleX * 0.5f;
		float scaleY = 2f / (fov.UpTan + fov.DownTan);
		float offsetY = (fov.UpTan - fov.DownTan) * scaleY * 0.5f;
		float handedness = leftHanded ? 1f : -1f;

		var m = new Matrix4f
		{
			M11 = scaleX,
			M13 = offsetX * handedness,
			M22 = scaleY,
			M23 = -offsetY * handedness,
			M43 = handedness,
		};
		if (farAtInfinity && !openGL)
		{
			m.M33 = flipZ ? 0f : -handedness;
			m.M34 = flipZ ? znear : -znear;
		}
		else if (openGL)
		{
			m.M33 = -handedness * (zfar + znear) / (znear - zfar);
			m.M34 = 2f * zfar * znear / (znear - zfar);
		}
		else
		{
			m.M33 = -handedness * zfar / (znear - zfar);
			m.M34 = zfar * znear / (znear - zfar);
		}
		return m;
	}

	public static TimewarpProjectionDesc ovrTimewarpProjectionDesc_FromProjection(Matrix4f projection, ProjectionModifier modifiers)
	{
		return new TimewarpProjectionDesc
		{
			Projection22 = projection.M33,
			Projection23 = projection.M34,
			Projection32 = projection.M43,
		};
	}
}
