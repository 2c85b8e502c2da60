/*
 * Drives an Oculus head-mounted display through the OVR runtime on a Direct3D 11 device. The
 * constructor initializes the runtime and session, sizes one shared per-eye render target, creates
 * a color and a depth texture swap chain for each eye, builds the single eye-FOV-depth layer, and
 * loads controller models. Initialize creates a mirror texture sized to the desktop back buffer.
 * RenderFrameToHmd runs once per frame: it reads controller input, waits for the frame, queries
 * tracking, sets up both eye views, renders each eye into its current swap-chain buffers, commits
 * them, ends the frame, and then mirrors the image to the desktop according to the session status.
 * The frameIndex counter ties the wait, begin and end calls of one frame together, and Dispose
 * releases everything in the reverse order of creation, with the session destroyed last.
 */
using System;
using System.Drawing;
using System.Numerics;
using Direct2D = Vortice.Direct2D1;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.VRControllerModels;
using QUARONEX.LibViewer.View3D;
using static QUARONEX.LibGo.Helpers.GlobalLog;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	using static OVR;

	/// <summary>
	/// Uses inherited state from VirtualRealitySystem, such as session, viewsVr, the controller
	/// models and their matrices, and relies on the base class for PrepareRender, HandleUserInput
	/// and the drawing helpers.
	/// </summary>
	public class OculusHelper : VirtualRealitySystem
	{
		#region fields
		/// <summary>
		/// Session handle. A zero Pointer means no session exists, and Dispose checks for this
		/// before destroying it.
		/// </summary>
		Session oculus;
		HmdDesc hmdDesc;
		/// <summary>
		/// Chosen once in the constructor from the HDR setting. It is used both for the eye color
		/// swap chains and for the mirror texture created in Initialize.
		/// </summary>
		TextureFormat mirrorTextureFormat;

		#region temporary render targets
		/// <summary>
		/// These three are created only when multisampling is on. Because they are non-null only
		/// then, RenderFrameToHmd uses them as the switch: it renders into this target and then
		/// resolves into the swap texture.
		/// </summary>
		ID3D11Texture2D tempRenderTarget = null;
		ID3D11RenderTargetView tempRenderTargetView = null;
		ShaderResourceView<ID3D11Texture2D> tempRenderTargetResourceView = null;
		#endregion
		
		#region EyeTextures
		/// <summary>
		/// Holds one eye's color and depth swap chains and their Direct3D wrappers. Every array is
		/// indexed by the buffer index that ovr_GetTextureSwapChainCurrentIndex returns for its
		/// chain.
		/// </summary>
		class EyeTextures : IDisposable
		{
			readonly Session oculus;

			public TextureSwapChain textureSwapChain;
			public ID3D11Texture2D[] swapTextures;
			public ID3D11RenderTargetView[] swapTextureViews;
			public ShaderResourceView<ID3D11Texture2D>[] swapTextureResourceViews;

			public TextureSwapChain depthTextureSwapChain;
			/// <summary>
			/// Only views are kept for depth, because the texture wrappers are disposed right after
			/// each view is created.
			/// </summary>
			public ID3D11DepthStencilView[] swapDepthTextureViews;

			public EyeTextures(Session oculus)
			{
				this.oculus = oculus;
			}
			/// <summary>
			/// Each chain pointer is zeroed after it is destroyed and each array is nulled by
			/// DisposeItems, so a second call skips everything it already released.
			/// </summary>
			public void Dispose()
			{
				if (textureSwapChain.Pointer != IntPtr.Zero)
				{
					OVR.ovr_DestroyTextureSwapChain(oculus, textureSwapChain);
					textureSwapChain.Pointer = IntPtr.Zero;
				}
				DisposeItems(ref swapTextures);
				DisposeItems(ref swapTextureViews);
				DisposeItems(ref swapTextureResourceViews);
				if (depthTextureSwapChain.Pointer != IntPtr.Zero)
				{
					OVR.ovr_DestroyTextureSwapChain(oculus, depthTextureSwapChain);
					depthTextureSwapChain.Pointer = IntPtr.Zero;
				}
				DisposeItems(ref swapDepthTextureViews);
			}
			/// <summary>
			/// Disposes every element, then clears the caller's field through the ref parameter, so
			/// the EyeTextures field itself becomes null.
			/// </summary>
			static void DisposeItems<T>(ref T[] array) where T : IDisposable
			{
				if (array != null)
				{
					foreach (var i in array)
					{
						i.Dispose();
					}
					array = null;
				}
			}
		}
		/// <summary>
		/// Indexed by EyeType. The constructor loop fills Left and Right, and the layer setup reads
		/// both.
		/// </summary>
		Eye<EyeTextures> eyeTextures;
		#endregion

		/// <summary>
		/// Density scale from the config. ovr_GetFovTextureSize uses it to scale the recommended
		/// per-eye texture size.
		/// </summary>
		float pixelsPerDisplayPixel;
		int sampleCount;
		int mipLevelsCount;

		CombinedRenderTarget combinedRenderTarget;
		Layers layers;
		LayerEyeFovDepth layerEyeFov;
		MirrorTexture mirrorTexture;
		ID3D11Texture2D mirrorTextureD3D11;

		/// <summary>
		/// The same value is passed to WaitToBeginFrame, GetPredictedDisplayTime, BeginFrame and
		/// EndFrame within one frame. It is incremented in a finally block, so a failed frame still
		/// advances it.
		/// </summary>
		long frameIndex = 0;
		/// <summary>
		/// Updated from the session status at the end of each frame, so input handling and hint
		/// drawing use the previous frame's value. It is false on the first frame.
		/// </summary>
		bool hasInputFocus;
		/// <summary>
		/// Button mask from the previous frame, compared with the current mask to detect presses
		/// and releases.
		/// </summary>
		Button previousButtons;
		/// <summary>
		/// Offset in controller-local space that is rotated by the hand orientation and added to
		/// each tracked hand position.
		/// </summary>
		Vector3 controllerTipOffset;

		#endregion

		/// <summary>
		/// The order matters: the runtime must be initialized before the session is created, and
		/// the session must exist before swap chains. Any failure disposes whatever was created so
		/// far and rethrows, except failures while loading controller models.
		/// </summary>
		public OculusHelper(View3DSession session) : base(session)
		{
			controllerTipOffset = new Vector3(0, -0.005f, -0.03f);

			Result result;

			try
			{
				// Initialize the Oculus runtime.
				InitViewsVr(2);

				var initParams = new InitParams
				{
					Flags = InitFlags.MixedRendering | InitFlags.FocusAware,
					RequestedMinorVersion = 0,
				};

				result = OVR.ovr_Initialize(initParams);
				// OVR results below Success are failures, and every call in this class checks them
				// this way.
				if (result < Result.Success)
					throw new Exception("Failed to initialize the Oculus Runtime. Error = " + result);


				// Use the head mounted display.
				var d3DPtr = session.D3dDevice;
				result = OVR.ovr_Create(out oculus, out GraphicsLuid graphicsLuid);
				if (result < Result.Success)
					throw new Exception("Could not create VR Session. Error = " + result);

				OVR.ovr_GetHmdDesc(out hmdDesc, oculus);
				// HmdType.None means the runtime found no headset.
				if (hmdDesc.Type == HmdType.None)
					throw new Exception("No HMD detected.");

				session.View3DForm.ShowMessage($"Starting Oculus VR with '{hmdDesc.ProductName}'({(int)hmdDesc.Type}) Device", false, 5000);

				// Configure tracking origin type.
				result = OVR.ovr_SetTrackingOriginType(oculus, TrackingOrigin.EyeLevel);
				if (result < Result.Success)
					throw new Exception("ovr_SetTrackingOriginType Failed. Error = " + result);

				// The multisample setting becomes the MSAA sample count. A value above 1 enables
				// the temporary resolve target below.
				this.sampleCount = (int)session.Config.MultiSample;

				if (session.Config.OvrUseMipMaps)
				{
					// Six mip levels when mipmaps are enabled, one otherwise. This count also
					// drives the size rounding, GenerateMips and the HighQuality layer flag.
					mipLevelsCount = 6;
				}
				else
				{
					mipLevelsCount = 1;
				}

				pixelsPerDisplayPixel = session.Config.OvrPixelDensity;

				// Compute recommended render target size
				var leftTextureSize = OVR.ovr_GetFovTextureSize(oculus, EyeType.Left, hmdDesc.DefaultEyeFovPorts.Left, pixelsPerDisplayPixel);
				var rightTextureSize = OVR.ovr_GetFovTextureSize(oculus, EyeType.Right, hmdDesc.DefaultEyeFovPorts.Right, pixelsPerDisplayPixel);

				// Both eyes share one texture size, the larger dimension of the two
				// recommendations, so one set of descriptions and one combined target serve both.
				int width = Math.Max(leftTextureSize.Width, rightTextureSize.Width);
				int height = Math.Max(leftTextureSize.Height, rightTextureSize.Height);

				if (mipLevelsCount > 1)
				{
					// Ensure that we can create a mipmapped-version of our textures without messy calculations;
					// i.e., by restricting valid size to only even-numbered sizes. Because we're rendering to
					// textures which are also mipmapped, the mipmap pyramid size of our textures is dependent
					// on both our eye render buffer size, as well as how many mipmap levels we use.

					int factor = 1 << mipLevelsCount;
					// With 6 mip levels the factor is 1 << 6 = 64. A width of 1345 becomes 64 *
					// ceil(1345 / 64) = 64 * 22 = 1408, so every level down the chain halves
					// exactly.
					width = factor * (int)Math.Ceiling(((double)width / factor));
					height = factor * (int)Math.Ceiling(((double)height / factor));
				}

				// given that our FOV values are always changing we want these set to the
				// render target dimensions, which we force to ensure that lenses are centered
				setResolution(width, height);

				// Fixed field of view of 110 and an extended viewport height of 1.3 times the
				// texture height; for example, a height of 1600 gives 2080.
				FieldOfView = 110.0f;
				ViewportHeightEx = (int)(1.3 * height);

				var depthFormat = TextureFormat.OVR_FORMAT_D32_FLOAT;
				if (session.Config.IsHdrEnabled)
				{
					mirrorTextureFormat = TextureFormat.OVR_FORMAT_R16G16B16A16_FLOAT;
				}
				else
				{
					mirrorTextureFormat = TextureFormat.OVR_FORMAT_B8G8R8A8_UNORM_SRGB;
				}

				// With MSAA the color swap chains are single-sample. Rendering goes into the
				// multisampled temporary target, which is then resolved into them.
				var textureSampleCount = sampleCount;
				if (sampleCount > 1)
				{
					textureSampleCount = 1;

					// resolve MSAA render target
					var resolvedRenderTargetDesc = new Texture2DDescription
					{
						Width = (uint)width,
						Height = (uint)height,
						ArraySize = 1,
						MipLevels = 1,
						Format = session.Config.RenderTargetFormat,
						SampleDescription = new SampleDescription((uint)sampleCount, 0),
						Usage = ResourceUsage.Default,
						CPUAccessFlags = CpuAccessFlags.None,
						BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget,
						MiscFlags = ResourceOptionFlags.None,
					};
					tempRenderTarget = d3DPtr.CreateTexture2D(resolvedRenderTargetDesc);
					tempRenderTargetView = d3DPtr.CreateRenderTargetView(tempRenderTarget);
					tempRenderTargetResourceView = new ShaderResourceView<ID3D11Texture2D>(d3DPtr, tempRenderTarget);
				}

				// AllowGenerateMips is set only when there are several mip levels, which the
				// GenerateMips call in RenderFrameToHmd needs.
				var renderTargetDesc = new TextureSwapChainDesc
				{
					Type = TextureType.Texture2D,
					Format = mirrorTextureFormat,
					ArraySize = 1,
					Width = width,
					Height = height,
					MipLevels = mipLevelsCount,
					SampleCount = textureSampleCount,
					StaticImage = false,
					MiscFlags = mipLevelsCount > 1 ? TextureMiscFlags.AllowGenerateMips : TextureMiscFlags.None,
					BindFlags = TextureBindFlags.RenderTarget,
				};

				// Depth keeps the full sample count, so it matches the multisampled temporary
				// color target that it is bound with. Depth is never resolved.
				var depthTargetDesc = new TextureSwapChainDesc
				{
					Type = TextureType.Texture2D,
					Format = depthFormat,
					ArraySize = 1,
					Width = width,
					Height = height,
					MipLevels = 1,
					SampleCount = sampleCount,
					StaticImage = false,
					MiscFlags = TextureMiscFlags.None,
					BindFlags = TextureBindFlags.DepthStencil,
				};

				// The render target views address mip slice 0 only. Rendering writes the top
				// level, and GenerateMips fills the rest.
				var renderTargetViewDesc = new RenderTargetViewDescription
				{
					ViewDimension = textureSampleCount > 1 ? RenderTargetViewDimension.Texture2DMultisampled : RenderTargetViewDimension.Texture2D,
					Format = session.Config.RenderTargetFormat,
					Texture2D = new Texture2DRenderTargetView()
					{
						MipSlice = 0,
					},
				};

				// The view dimension follows sampleCount, matching the depth chain's sample count.
				var depthStencilViewDesc = new DepthStencilViewDescription
				{
					ViewDimension = sampleCount > 1 ? DepthStencilViewDimension.Texture2DMultisampled : DepthStencilViewDimension.Texture2D,
					Format = Format.D32_Float,
					Texture2D = new Texture2DDepthStencilView()
					{
						MipSlice = 0
					},
				};

				// MipLevels of uint.MaxValue is the Direct3D 11 convention for all levels from
				// MostDetailedMip down, so GenerateMips can reach every level through this view.
				var renderTargetShaderResourceViewDesc = new ShaderResourceViewDescription
				{
					ViewDimension = Vortice.Direct3D.ShaderResourceViewDimension.Texture2D,
					Format = session.Config.RenderTargetFormat,
					Texture2D = new Texture2DShaderResourceView()
					{
						MipLevels = uint.MaxValue,
						MostDetailedMip = 0,
					},
				};

				// k = 0 is the left eye and k = 1 is the right eye, cast directly to EyeType.
				for (int k = 0; k < 2; k++)
				{
					var eye = (EyeType)k;
					var eyeTex = new EyeTextures(oculus);

					// Create color buffer swap chains & views
					Result r = OVR.ovr_CreateTextureSwapChainDX(oculus, d3DPtr.NativePointer, ref renderTargetDesc, out eyeTex.textureSwapChain);
					if (r < Result.Success) throw new Exception("ovr_CreateTextureSwapChainDX Failed. Error = " + r);

					// The runtime decides how many buffers a chain has, and all per-buffer arrays
					// are sized to that count.
					r = OVR.ovr_GetTextureSwapChainLength(oculus, eyeTex.textureSwapChain, out int length);
					if (r < Result.Success) throw new Exception("ovr_GetTextureSwapChainLength Failed. Error = " + r);

					eyeTex.swapTextures = new ID3D11Texture2D[length];
					eyeTex.swapTextureViews = new ID3D11RenderTargetView[length];
					eyeTex.swapTextureResourceViews = new ShaderResourceView<ID3D11Texture2D>[length];

					for (int i = 0; i < eyeTex.swapTextures.Length; i++)
					{
						r = OVR.ovr_GetTextureSwapChainBufferDX(oculus, eyeTex.textureSwapChain, i, IID_ID3D11Texture2D, out var pTexture);
						if (r < Result.Success) throw new Exception("ovr_GetTextureSwapChainBufferDX Failed. Error = " + r);

						eyeTex.swapTextures[i] = new ID3D11Texture2D(pTexture);
						eyeTex.swapTextureViews[i] = d3DPtr.CreateRenderTargetView(eyeTex.swapTextures[i], renderTargetViewDesc);
						eyeTex.swapTextureResourceViews[i] = new ShaderResourceView<ID3D11Texture2D>(d3DPtr, eyeTex.swapTextures[i], renderTargetShaderResourceViewDesc);
					}

					// Create depth buffer swap chains & views
					r = OVR.ovr_CreateTextureSwapChainDX(oculus, d3DPtr.NativePointer, ref depthTargetDesc, out eyeTex.depthTextureSwapChain);
					if (r < Result.Success) throw new Exception("ovr_CreateTextureSwapChainDX Failed. Error = " + r);

					r = OVR.ovr_GetTextureSwapChainLength(oculus, eyeTex.depthTextureSwapChain, out length);
					if (r < Result.Success) throw new Exception("ovr_GetTextureSwapChainLength Failed. Error = " + r);

					eyeTex.swapDepthTextureViews = new ID3D11DepthStencilView[length];

					for (int i = 0; i < eyeTex.swapDepthTextureViews.Length; i++)
					{
						r = OVR.ovr_GetTextureSwapChainBufferDX(oculus, eyeTex.depthTextureSwapChain, i, IID_ID3D11Texture2D, out var pTexture);
						if (r < Result.Success) throw new Exception("ovr_GetTextureSwapChainBufferDX Failed. Error = " + r);

						// The wrapper is only needed to create the depth view and is released when
						// the using block ends.
						using (ID3D11Texture2D tex = new ID3D11Texture2D(pTexture))
						{
							eyeTex.swapDepthTextureViews[i] = d3DPtr.CreateDepthStencilView(tex, depthStencilViewDesc);
						}
					}

					// The eye's textures are stored only after both of its chains and all views
					// were created.
					eyeTextures[eye] = eyeTex;
				}

				// One layer that references both eyes' color and depth chains, with viewports
				// covering the whole shared texture. ProjectionDesc, FovPorts, RenderPoses and
				// SensorSampleTime are filled in each frame before EndFrame.
				layerEyeFov = new LayerEyeFovDepth
				{
					Header = new LayerHeader()
					{
						Type = LayerType.EyeFovDepth,
						Flags = mipLevelsCount > 1 ? LayerFlags.HighQuality : 0,
					},
					ColorTextures = new Eye<TextureSwapChain>()
					{
						Left = eyeTextures.Left.textureSwapChain,
						Right = eyeTextures.Right.textureSwapChain,
					},
					Viewports = new Eye<Recti>()
					{
						Left = new Recti(new Vector2i(0, 0), new Sizei(width, height)),
						Right = new Recti(new Vector2i(0, 0), new Sizei(width, height)),
					},
					DepthTextures = new Eye<TextureSwapChain>()
					{
						Left = eyeTextures.Left.depthTextureSwapChain,
						Right = eyeTextures.Right.depthTextureSwapChain,
					},
				};

				// Wraps the layer for submission in ovr_EndFrame and is disposed in Dispose.
				layers = new Layers(layerEyeFov);

				// Has the same size and sample count as the eye textures. Its color and depth
				// views are replaced for each eye every frame.
				combinedRenderTarget = CombinedRenderTarget.Create(session, width, height, sampleCount);

				try
				{
					// CV1 headsets get Touch controller models, and all other types get Rift S
					// models. The model matrices differ only in the vertical offset, 0.003 versus
					// 0.0055.
					if (hmdDesc.Type == HmdType.CV1)
					{
						this.modelLeft = OculusTouchController.CreateOculusTouchLeftController(session);
						this.modelRight = OculusTouchController.CreateOculusTouchRightController(session);
						controllerTipOffset = new Vector3(0, -0.005f, -0.03f);
						// In System.Numerics row-vector order the model is first translated, then
						// tilted 39.4 degrees about X, then shifted back by the tip offset. The
						// left and right matrices differ only in the sign of the X translation.
						modelLeftMatrix = Matrix4x4.CreateTranslation(-0.00729f, 0.003f, -0.05439f) * Matrix4x4.CreateRotationX(MathHelper.ToRadians(39.4f)) * Matrix4x4.CreateTranslation(-controllerTipOffset);
						modelLeftMatrixIsMirror = EffectMode.None;
						modelRightMatrix = Matrix4x4.CreateTranslation(0.00729f, 0.003f, -0.05439f) * Matrix4x4.CreateRotationX(MathHelper.ToRadians(39.4f)) * Matrix4x4.CreateTranslation(-controllerTipOffset);
						modelRightMatrixIsMirror = EffectMode.None;
					}
					else
					{
						this.modelLeft = OculusRiftSController.CreateOculusRiftSLeftController(session);
						this.modelRight = OculusRiftSController.CreateOculusRiftSRightController(session);
						controllerTipOffset = new Vector3(0, -0.005f, -0.03f);
						modelLeftMatrix = Matrix4x4.CreateTranslation(-0.00729f, 0.0055f, -0.05439f) * Matrix4x4.CreateRotationX(MathHelper.ToRadians(39.4f)) * Matrix4x4.CreateTranslation(-controllerTipOffset);
						modelLeftMatrixIsMirror = EffectMode.None;
						modelRightMatrix = Matrix4x4.CreateTranslation(0.00729f, 0.0055f, -0.05439f) * Matrix4x4.CreateRotationX(MathHelper.ToRadians(39.4f)) * Matrix4x4.CreateTranslation(-controllerTipOffset);
						modelRightMatrixIsMirror = EffectMode.None;
					}
				}
				catch (Exception ex)
				{
					// A failure here is only logged, so the headset still runs without controller
					// models. Code that uses the models casts them with as and null-conditional
					// calls.
					LogError(ex);
				}

			}
			catch
			{
				// Dispose tolerates partly built state because it checks pointers and nulls before
				// releasing.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Recreates the mirror texture on every call, sized to the back buffer, but only for the
		/// WarpedBothEyes and SingleEye modes. SingleEye mirrors only the right eye, and
		/// WarpedBothEyes mirrors the image after lens distortion.
		/// </summary>
		public override void Initialize(ID3D11Device device, int backBufferWidth, int backBufferHeight)
		{
			// Releasing the previous mirror texture first means repeated calls do not keep several
			// mirror textures alive.
			destroyMirrorTexture();

			if (session.Config.OvrMirrorMode == OvrMirrorMode.WarpedBothEyes ||
				session.Config.OvrMirrorMode == OvrMirrorMode.SingleEye)
			{
				MirrorOptions mirrorOptions = MirrorOptions.IncludeGuardian | MirrorOptions.IncludeNotifications | MirrorOptions.IncludeSystemGui;

				if (session.Config.OvrMirrorMode == OvrMirrorMode.SingleEye)
				{
					mirrorOptions |= MirrorOptions.RightEyeOnly;
				}
				else
				{
					mirrorOptions |= MirrorOptions.PostDistortion;
				}

				var mirrorDesc = new MirrorTextureDesc
				{
					Format = mirrorTextureFormat,
					Width = backBufferWidth,
					Height = backBufferHeight,
					MiscFlags = TextureMiscFlags.None,
					MirrorOptions = mirrorOptions,
				};

				var result = OVR.ovr_CreateMirrorTextureWithOptionsDX(oculus, device.NativePointer, ref mirrorDesc, out mirrorTexture);
				if (result < Result.Success)
					throw new Exception("ovr_CreateMirrorTextureDX Failed. Error = " + result);

				result = OVR.ovr_GetMirrorTextureBufferDX(oculus, mirrorTexture, IID_ID3D11Texture2D, out var pTexture);
				if (result < Result.Success)
					throw new Exception("ovr_GetMirrorTextureBufferDX Failed. Error = " + result);

				// The copy source for the desktop mirror. Because it matches the back buffer's
				// size, CopyResource in RenderFrameToHmd can copy it whole.
				mirrorTextureD3D11 = new ID3D11Texture2D(pTexture);
			}
		}

		/// <summary>
		/// Called when the Enter button is pressed and when the session status asks for a recenter.
		/// It throws on failure.
		/// </summary>
		public override void RecenterPose()
		{
			var result = OVR.ovr_RecenterTrackingOrigin(oculus);
			if (result < Result.Success)
				throw new Exception("ovr_RecenterTrackingOrigin Failed. Error = " + result);
		}

		/// <summary>
		/// True only if every needed bit is set. For example, a status with only OrientationValid
		/// fails a check for OrientationValid together with PositionValid.
		/// </summary>
		static bool Contains(StatusBits status, StatusBits needed) => (status & needed) == needed;

		/// <summary>
		/// One frame, in this order: input, wait for the frame, tracking, eye view setup, resource
		/// selection, rendering of both eyes inside the streaming lock, EndFrame, and then session
		/// status and the desktop mirror. The returned PresentInterval depends on the mirror mode
		/// and on whether the headset is visible.
		/// </summary>
		public unsafe override PresentInterval RenderFrameToHmd(ID3D11DeviceContext context, ViewSettings viewOrig, bool streamInSameThread, out bool resourcesRequested)
		{
			// Each eye's pass assigns this in turn, so after the loop it holds the right eye's
			// image, which the single-eye fallback copies.
			ShaderResourceView<ID3D11Texture2D> chosenRenderTargetResourceView = null;

			try
			{
				var viewInfo = PrepareRender(context, viewOrig, streamInSameThread);

				#region Process input
				OVR.ovr_GetInputState(oculus, ControllerType.Touch, out InputState inputState);
				(modelLeft as OculusControllerModel)?.UpdateState(in inputState);
				(modelRight as OculusControllerModel)?.UpdateState(in inputState);

				var newButtons = inputState.Buttons;
				// Edge detection. With previous 0110 and new 0011, the XOR is 0101; masked with
				// new it gives pressed 0001, and masked with previous it gives released 0100.
				var pressedButtons = (newButtons ^ previousButtons) & newButtons;
				var releasedButtons = (newButtons ^ previousButtons) & previousButtons;

				// Grip plus X held requests a teleport on every frame it stays held and suppresses
				// the X press. Otherwise a fresh X press cycles the left tool forward, and Y
				// cycles it backward.
				if (inputState.HandTriggers.Left > 0.5 && (newButtons & Button.X) != 0)
				{
					viewInfo.TeleportToGround = true;
				}
				else if ((pressedButtons & Button.X) != 0)
				{
					CycleLeftToolMode(true);
				}
				if ((pressedButtons & Button.Y) != 0)
				{
					CycleLeftToolMode(false);
				}
				if ((pressedButtons & Button.Enter) != 0)
				{
					RecenterPose();
				}
				if ((pressedButtons & Button.LThumb) != 0)
				{
					session.Config.VrUseSnapTurn = !session.Config.VrUseSnapTurn;
				}
				if ((pressedButtons & Button.RThumb) != 0)
				{
					showControllerDirection = !showControllerDirection;
				}

				// Saved after all edge checks, so the next frame compares against this frame's
				// mask.
				previousButtons = newButtons;
				#endregion

				#region Get pose information

				var result = OVR.ovr_WaitToBeginFrame(oculus, frameIndex);
				if (result < Result.Success)
					throw new Exception("ovr_WaitToBeginFrame Failed. Error = " + result);

				// The predicted display time is used to query the tracking state. The sensor
				// sample time read just after it goes into the layer at submission.
				viewInfo.FrameTiming = OVR.ovr_GetPredictedDisplayTime(oculus, frameIndex);
				double sensorSampleTime = OVR.ovr_GetTimeInSeconds();

				TrackingState trackState = OVR.ovr_GetTrackingState(oculus, viewInfo.FrameTiming, true);

				// The plain Tracked flags need valid orientation and position. ReallyTracked and
				// HeadTracked also need PositionTracked to be set.
				viewInfo.LeftHandTracked = Contains(trackState.HandStatusFlags.Left, StatusBits.ovrStatus_OrientationValid | StatusBits.ovrStatus_PositionValid);
				viewInfo.LeftHandReallyTracked = Contains(trackState.HandStatusFlags.Left, StatusBits.ovrStatus_PositionTracked | StatusBits.ovrStatus_OrientationValid | StatusBits.ovrStatus_PositionValid);
				viewInfo.RightHandTracked = Contains(trackState.HandStatusFlags.Right, StatusBits.ovrStatus_OrientationValid | StatusBits.ovrStatus_PositionValid);
				viewInfo.RightHandReallyTracked = Contains(trackState.HandStatusFlags.Right, StatusBits.ovrStatus_PositionTracked | StatusBits.ovrStatus_OrientationValid | StatusBits.ovrStatus_PositionValid);
				viewInfo.HeadTracked = Contains(trackState.StatusFlags, StatusBits.ovrStatus_PositionTracked | StatusBits.ovrStatus_OrientationValid | StatusBits.ovrStatus_PositionValid);

				viewInfo.RawTracking.LeftHandPosition = ToVector3(trackState.HandPoses[HandType.Left].ThePose.Position);
				viewInfo.RawTracking.RightHandPosition = ToVector3(trackState.HandPoses[HandType.Right].ThePose.Position);
				viewInfo.RawTracking.HeadPosition = ToVector3(trackState.HeadPose.ThePose.Position);

				viewInfo.RawTracking.LeftHandOrientation = Matrix4x4.CreateFromQuaternion(ToQuaternion(trackState.HandPoses[HandType.Left].ThePose.Orientation));
				viewInfo.RawTracking.RightHandOrientation = Matrix4x4.CreateFromQuaternion(ToQuaternion(trackState.HandPoses[HandType.Right].ThePose.Orientation));
				viewInfo.RawTracking.HeadOrientation = Matrix4x4.CreateFromQuaternion(ToQuaternion(trackState.HeadPose.ThePose.Orientation));

				// get view poses
				var eyeRenderDesc0 = OVR.ovr_GetRenderDesc(oculus, EyeType.Left, hmdDesc.DefaultEyeFovPorts.Left);
				var eyeRenderDesc1 = OVR.ovr_GetRenderDesc(oculus, EyeType.Right, hmdDesc.DefaultEyeFovPorts.Right);

				var hmdToEyePoses = new EyePoses
				{
					Poses = new Eye<Posef>
					{
						Left = eyeRenderDesc0.HmdToEyePose,
						Right = eyeRenderDesc1.HmdToEyePose,
					}
				};

				var eyeFovPorts = new Eye<FovPort>
				{
					Left = eyeRenderDesc0.Fov,
					Right = eyeRenderDesc1.Fov,
				};

				// Combines the head pose with each eye's offset from its render description to
				// give the per-eye poses.
				OVR.ovr_CalcEyePoses(trackState.HeadPose.ThePose, ref hmdToEyePoses, out EyePoses eyePoses);

				viewInfo.RawTracking.ViewPositions[0] = ToVector3(eyePoses.Poses.Left.Position);
				viewInfo.RawTracking.ViewPositions[1] = ToVector3(eyePoses.Poses.Right.Position);

				// The tip offset is rotated into the hand's orientation and added to its position.
				// The grip fields then get these same tip-adjusted values.
				viewInfo.RawTracking.LeftHandPosition += Vector3Ex.TransformCoordinate(ref controllerTipOffset, ref viewInfo.RawTracking.LeftHandOrientation);
				viewInfo.RawTracking.RightHandPosition += Vector3Ex.TransformCoordinate(ref controllerTipOffset, ref viewInfo.RawTracking.RightHandOrientation);
				viewInfo.RawTracking.LeftHandGripPosition = viewInfo.RawTracking.LeftHandPosition;
				viewInfo.RawTracking.LeftHandGripOrientation = viewInfo.RawTracking.LeftHandOrientation;
				viewInfo.RawTracking.RightHandGripPosition = viewInfo.RawTracking.RightHandPosition;
				viewInfo.RawTracking.RightHandGripOrientation = viewInfo.RawTracking.RightHandOrientation;

				viewInfo.ModifierControlPressed = inputState.HandTriggers.Right > 0.5f;
				viewInfo.LeftHandDragWorldPressed = inputState.IndexTriggers.Left > 0.5f;
				viewInfo.RightHandDragWorldPressed = inputState.IndexTriggers.Right > 0.5f;

				// Only the horizontal axis of the left stick is used for turning, after the dead
				// zone is applied.
				viewInfo.TurnCockpitHorizontal = applyDeadzone(ToVector2(inputState.Thumbsticks.Left)).X;
				viewInfo.RightHandFlightDirection = applyDeadzone(ToVector2(inputState.Thumbsticks.Right));
				viewInfo.FlightBoost = inputState.IndexTriggers.Right;

				// Pressed takes priority over released, and released over held, so each frame
				// reports exactly one state for A.
				if ((pressedButtons & Button.A) != 0)
					viewInfo.PointerButton = VRPointerButtonMode.Pressed;
				else if ((releasedButtons & Button.A) != 0)
					viewInfo.PointerButton = VRPointerButtonMode.Released;
				else if ((newButtons & Button.A) != 0)
					viewInfo.PointerButton = VRPointerButtonMode.Held;
				else
					viewInfo.PointerButton = VRPointerButtonMode.None;

				// Uses hasInputFocus as it was set at the end of the previous frame.
				HandleUserInput(viewOrig, hasInputFocus);
				#endregion

				InitViewDataForVr(viewOrig);

				// The whole render pass, from FrameRenderStarted to FrameRenderEnded, runs while
				// holding the streaming scheduling lock.
				lock (session.Streaming.SchedulingLock)
				{
					session.Streaming.FrameRenderStarted();

					#region render parts
					result = OVR.ovr_BeginFrame(oculus, frameIndex);
					if (result < Result.Success)
						throw new Exception("ovr_BeginFrame Failed. Error = " + result);

					// First pass: set each eye's position, orientation and projection. Both
					// frustums must be ready before ComputeResourcesToBeRendered reads them.
					for (int eyeIndex = 0; eyeIndex < 2; eyeIndex++)
					{
						var eyeType = (EyeType)eyeIndex;
						var view = viewsVr[eyeIndex];

						var eyePose = eyePoses.Poses[eyeType];
						// The position comes from LocalTracking, while the orientation below comes
						// from the raw eye pose, rotated 90 degrees about X and then by the
						// cockpit rotation.
						view.vEye = viewInfo.LocalTracking.ViewPositions[eyeIndex];
						var rotationMatrix = Matrix4x4.CreateFromQuaternion(ToQuaternion(eyePose.Orientation)) *
							Matrix4x4.CreateRotationX((float)Math.PI / 2) *
							viewInfo.CockpitRotation;
						view.vLook = Vector3.TransformNormal(new Vector3(0.0f, 0.0f, 1.0f), rotationMatrix);
						view.vUp = Vector3.TransformNormal(new Vector3(0.0f, 1.0f, 0.0f), rotationMatrix);

						{
							// FarLessThanNear builds a reversed-depth projection, which is why
							// depth is cleared to 0 later. The timewarp description's Projection23
							// is then divided by VrScale.
							var projection = OVR.ovrMatrix4f_Projection(eyeFovPorts[eyeType], view.zNear, view.zFar, ProjectionModifier.FarLessThanNear);
							layerEyeFov.ProjectionDesc = OVR.ovrTimewarpProjectionDesc_FromProjection(projection, ProjectionModifier.FarLessThanNear);
							layerEyeFov.ProjectionDesc.Projection23 /= viewInfo.VrScale;

							Matrix4x4 proj = ToMatrix(projection);
							// Transposed into the System.Numerics row-vector convention before the
							// view uses it.
							Matrix4x4Extensions.Transpose(ref proj);
							var ovrVp = layerEyeFov.Viewports[eyeType];
							view.initViewportSpecial(0, 0, ovrVp.Size.Width, ovrVp.Size.Height, false, in proj, view.zNear, view.zFar);
						}
					}

					// calculate resources to be rendered
					session.Streaming.ComputeResourcesToBeRendered(viewsVr[0].vOrigin, viewsVr[0].Frustum, viewsVr[1].Frustum);

					// loop for both eyes
					for (int eyeIndex = 0; eyeIndex < 2; eyeIndex++)
					{
						var eyeType = (EyeType)eyeIndex;
						var view = viewsVr[eyeIndex];
						var eyeTex = eyeTextures[eyeType];

						// The color and depth chains are queried separately, since each has its
						// own current buffer index.
						result = OVR.ovr_GetTextureSwapChainCurrentIndex(oculus, eyeTex.textureSwapChain, out var textureSwapChainIndex);
						if (result < Result.Success)
							throw new Exception("ovr_GetTextureSwapChainCurrentIndex Failed. Error = " + result);

						result = OVR.ovr_GetTextureSwapChainCurrentIndex(oculus, eyeTex.depthTextureSwapChain, out var depthTextureSwapChainIndex);
						if (result < Result.Success)
							throw new Exception("ovr_GetTextureSwapChainCurrentIndex Failed. Error = " + result);

						// With MSAA both eyes render into the shared temporary target; otherwise
						// they render straight into the current swap texture.
						combinedRenderTarget.RenderTargetView = tempRenderTargetView ?? eyeTex.swapTextureViews[textureSwapChainIndex];
						combinedRenderTarget.DepthStencilView = eyeTex.swapDepthTextureViews[depthTextureSwapChainIndex];
						chosenRenderTargetResourceView = tempRenderTargetResourceView ?? eyeTex.swapTextureResourceViews[textureSwapChainIndex];

						combinedRenderTarget.SetActive(context);
						view.SetRenderTarget(combinedRenderTarget);
						view.setActive(context, session.ShadowMaps, session.Viewsheds);

						combinedRenderTarget.ClearDepthStencil(context, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 0f, 0);
						combinedRenderTarget.ClearRenderTarget(context, session.Prop.getBgColor4(3));

						session.Viewer.RenderObjects(view, context);

						// Controller hints are drawn only while the app had input focus; status
						// messages are always drawn.
						if (hasInputFocus)
						{
							DrawControllerHints(view, context);
						}
						DrawStatusMessages(view, context);

						if (tempRenderTarget != null)
						{
							// Resolves the multisampled temporary target into the current swap
							// texture. This must happen before the next eye reuses and clears the
							// same temporary target.
							context.ResolveSubresource(eyeTex.swapTextures[textureSwapChainIndex], 0, tempRenderTarget, 0, session.Config.RenderTargetFormat);
						}

						if (mipLevelsCount > 1)
						{
							// Runs after the resolve, so the mip levels are built from the final
							// image.
							context.GenerateMips(eyeTex.swapTextureResourceViews[textureSwapChainIndex]);
						}

						// Committing each chain hands the rendered buffer to the runtime and moves
						// the chain to its next buffer.
						result = OVR.ovr_CommitTextureSwapChain(oculus, eyeTex.textureSwapChain);
						if (result < Result.Success)
							throw new Exception("ovr_CommitTextureSwapChain Failed. Error = " + result);

						result = OVR.ovr_CommitTextureSwapChain(oculus, eyeTex.depthTextureSwapChain);
						if (result < Result.Success)
							throw new Exception("ovr_CommitTextureSwapChain Failed. Error = " + result);
					}
					#endregion render parts

					// resourcesRequested is assigned only here. Any earlier failure leaves the
					// method through an exception instead.
					resourcesRequested = session.Streaming.FrameRenderEnded();
				}

				// The field of view, render poses and sample time must match what was rendered
				// before the layer is submitted.
				layerEyeFov.FovPorts = eyeFovPorts;
				layerEyeFov.RenderPoses = eyePoses.Poses;
				layerEyeFov.SensorSampleTime = sensorSampleTime;

				result = OVR.ovr_EndFrame(oculus, frameIndex, null, layers);
				if (result < Result.Success)
					throw new Exception("ovr_EndFrame Failed. Error = " + result);
			}
			finally
			{
				// Runs even when the frame throws, so the next frame always uses a new index.
				frameIndex++;
			}


			Result sessionStatusResult = OVR.ovr_GetSessionStatus(oculus, out SessionStatus sessionStatus);
			if (sessionStatusResult < Result.Success)
				throw new Exception("ovr_GetSessionStatus Failed. Error = " + sessionStatusResult);

			// A lost display or a quit request turns stereo off and stops the mirror work.
			if (sessionStatus.DisplayLost || sessionStatus.ShouldQuit)
			{
				session.Prop.StereoTechnique = Enums.StereoTechnique.Disabled;
				return PresentInterval.One;
			}
			if (sessionStatus.ShouldRecenter)
			{
				RecenterPose();
			}

			// Visible requires the app to be visible and the headset to be both present and
			// mounted.
			bool isVisible = sessionStatus.IsVisible && sessionStatus.HmdMounted && sessionStatus.HmdPresent;
			hasInputFocus = sessionStatus.HasInputFocus;

			// WarpedBothEyes always copies the runtime mirror texture, while SingleEye does so
			// only while visible. Both need the texture that Initialize created.
			if (session.Config.OvrMirrorMode == OvrMirrorMode.WarpedBothEyes ||
				(isVisible && session.Config.OvrMirrorMode == OvrMirrorMode.SingleEye))
			{
				// Blit mirror texture to back buffer
				context.CopyResource(session.RenderOutput.RenderTargetBuffer, mirrorTextureD3D11);
				context.OMSetRenderTargets(session.RenderOutput.RenderTargetView, null);

				DrawLookDirectionOnMirrorTexture(viewsVr[0].vLook, context);

				return isVisible ? PresentInterval.Immediate : PresentInterval.One;
			}
			else if (chosenRenderTargetResourceView != null && session.Config.OvrMirrorMode == OvrMirrorMode.SingleEye)
			{
				double targetAspectRatio = (double)combinedRenderTarget.Width / combinedRenderTarget.Height;
				double myAspectRatio = (double)session.RenderOutput.RenderTargetWidth / session.RenderOutput.RenderTargetHeight;

				Viewport destinationRect;

				// The image is scaled to fill the output, centered, with the overflow cropped. For
				// example, 1408x1600 (aspect 0.88) on 1920x1080 takes the else branch:
				// targetHeight = 1920 / 0.88 = 2181 and topSide = (1080 - 2181) / 2 = -550.
				if (targetAspectRatio > myAspectRatio)
				{
					var targetWidth = (int)(session.RenderOutput.RenderTargetHeight * targetAspectRatio);
					var leftSide = (session.RenderOutput.RenderTargetWidth - targetWidth) / 2;
					destinationRect = new Viewport(leftSide, 0, targetWidth, session.RenderOutput.RenderTargetHeight);
				}
				else
				{
					var targetHeight = (int)(session.RenderOutput.RenderTargetWidth / targetAspectRatio);
					var topSide = (session.RenderOutput.RenderTargetHeight - targetHeight) / 2;
					destinationRect = new Viewport(0, topSide, session.RenderOutput.RenderTargetWidth, targetHeight);
				}

				session.Content.EffectCopyTexture.CopyTexture(context, chosenRenderTargetResourceView, session.RenderOutput.RenderTargetView, destinationRect);

				DrawLookDirectionOnMirrorTexture(viewsVr[0].vLook, context);

				return isVisible ? PresentInterval.Immediate : PresentInterval.One;
			}
			else
			{
				// With no mirror copy, this returns None while visible and One otherwise.
				return isVisible ? PresentInterval.None : PresentInterval.One;
			}
		}

		/// <summary>
		/// Does nothing unless a mirror texture exists. When it does, both the runtime handle and
		/// its Direct3D wrapper are released.
		/// </summary>
		private void destroyMirrorTexture()
		{
			if (mirrorTexture.Pointer != IntPtr.Zero)
			{
				OVR.ovr_DestroyMirrorTexture(oculus, mirrorTexture);
				mirrorTexture.Pointer = IntPtr.Zero;

				MiscHelpers.Dispose(ref mirrorTextureD3D11);
			}
		}

		/// <summary>
		/// The swap chains and the mirror texture are destroyed with the session handle, so they
		/// are released before ovr_Destroy. ovr_Shutdown comes after the session is gone.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				// Release resources
				destroyMirrorTexture();

				MiscHelpers.Dispose(ref tempRenderTarget);
				MiscHelpers.Dispose(ref tempRenderTargetView);
				MiscHelpers.Dispose(ref tempRenderTargetResourceView);

				eyeTextures.Left?.Dispose();
				eyeTextures.Right?.Dispose();
				MiscHelpers.Dispose(ref layers);

				if (oculus.Pointer != IntPtr.Zero)
				{
					OVR.ovr_Destroy(oculus);
					oculus.Pointer = IntPtr.Zero;
				}

				OVR.ovr_Shutdown();
			}
		}

		#region Conversion

		/// <summary>
		/// These conversions reinterpret memory without copying fields one by one, relying on the
		/// OVR and System.Numerics types having the same float layout. ToMatrix does no
		/// transposing, so callers handle the convention.
		/// </summary>
		public static unsafe Vector2 ToVector2(Vector2f ovrVector2f)
		{
			return *(Vector2*)&ovrVector2f;
		}

		public static unsafe Vector3 ToVector3(Vector3f ovrVector3f)
		{
			return *(Vector3*)&ovrVector3f;
		}

		public static unsafe Matrix4x4 ToMatrix(Matrix4f ovrMatrix4f)
		{
			return *(Matrix4x4*)&ovrMatrix4f;
		}

		public static unsafe Quaternion ToQuaternion(Quaternionf ovrQuatf)
		{
			return *(Quaternion*)&ovrQuatf;
		}

		#endregion
	}
}
