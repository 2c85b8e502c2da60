/*
 * Drives a SteamVR headset through OpenVR with Direct3D 11: the constructor starts the runtime and
 * builds per-eye textures, and RenderFrameToHmd runs once per frame to turn controller state and
 * tracked poses into a frame for the shared VR base class, render both eyes and submit them to the
 * compositor. Per-controller state lives in fields and persists between frames: the loaded model
 * index, the button bits from the previous frame, the axis layout and the tip matrices. Those
 * fields are rebuilt only when a controller's tracked index changes or a device-activated event
 * clears it. Dispose frees the textures, the model loader and the render target, then shuts OpenVR
 * down.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;
using Valve.VR;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.VRControllerModels;
using Matrix4x4 = System.Numerics.Matrix4x4;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public class SteamVRHelper : VirtualRealitySystem
    {
        private readonly CVRSystem system;
        private readonly CVRCompositor compositor;
        private readonly CVRRenderModels renderModels;

        /// <summary>
        /// One entry per tracked device index, filled by WaitGetPoses each frame; its length of 64
        /// is also the bound used to reject invalid controller indices.
        /// </summary>
        private readonly TrackedDevicePose_t[] renderPoses;
        private readonly TrackedDevicePose_t[] gamePoses;
        private readonly int bufferWidth, bufferHeight;
        private readonly int sampleCount;
        private readonly int swapTextureCount;
        /// <summary>
        /// One array per eye of textures handed to the compositor, each with a view; a mutable
        /// struct field, so indexer writes and the ref passes in Dispose change this field
        /// directly.
        /// </summary>
        private Eye<(ID3D11Texture2D Texture, ShaderResourceView<ID3D11Texture2D> ResourceView)[]> swapTextures;
        private int currentTextureIndex;

        /// <summary>
        /// A single colour and depth target shared by both eyes; each eye is rendered into it and
        /// then copied out before the next eye clears it.
        /// </summary>
        private CombinedRenderTarget combinedRenderTarget;

        private SteamVRRenderModelLoader renderModelLoader;

        private Tuple<int, EVRControllerAxisType> leftTrigger;
        private Tuple<int, EVRControllerAxisType> leftStick;

        private Tuple<int, EVRControllerAxisType> rightTrigger;
        private Tuple<int, EVRControllerAxisType> rightStick;

        /// <summary>
        /// Tracked index whose model, axes and tip matrix are loaded; uint.MaxValue means none,
        /// which forces a reload on the next frame.
        /// </summary>
        private uint loadedLeftModelTrackedIndex = uint.MaxValue;
        private uint loadedRightModelTrackedIndex = uint.MaxValue;

        private Vector3 leftHandPos = Vector3.Zero;
        private Vector3 rightHandPos = Vector3.Zero;
        private Vector3 headPos = Vector3.Zero;

        private Matrix4x4 rawLeftHandOrientation = Matrix4x4.Identity;
        private Matrix4x4 rawRightHandOrientation = Matrix4x4.Identity;
        private Matrix4x4 rawHeadOrientation = Matrix4x4.Identity;

        /// <summary>
        /// The last valid head pose and each controller's tip transform; they keep their old values
        /// when a pose is invalid or no tip component is found.
        /// </summary>
        private Matrix4x4 hmdPoseOrig = Matrix4x4.Identity, leftTipMatrix = Matrix4x4.Identity, rightTipMatrix = Matrix4x4.Identity;
        /// <summary>
        /// Taken at construction; FrameTiming is measured from this point.
        /// </summary>
        private long startedTicks = Stopwatch.GetTimestamp();

        /// <summary>
        /// Copies the 3x4 pose row by row and adds 0,0,0,1 as the last row, so the translation sits
        /// in M14, M24 and M34; all position reads in this class take it from that column.
        /// </summary>
        public static Matrix4x4 ConvertSteamVRMatrixToMatrix4(in HmdMatrix34_t matPose)
        {
            return new Matrix4x4(
                matPose.m0, matPose.m1, matPose.m2, matPose.m3,
                matPose.m4, matPose.m5, matPose.m6, matPose.m7,
                matPose.m8, matPose.m9, matPose.m10, matPose.m11,
                0.0f, 0.0f, 0.0f, 1.0f);
        }

        public static Vector2 ToVector2(VRControllerAxis_t axis)
        {
            return new Vector2(axis.x, axis.y);
        }

        /// <summary>
        /// Gets the eye-to-head transform in the same layout as the head pose so the two can be
        /// multiplied.
        /// </summary>
        private Matrix4x4 GetHMDMatrixPoseEye(EVREye nEye)
        {
            var mat = system.GetEyeToHeadTransform(nEye);
            return ConvertSteamVRMatrixToMatrix4(in mat);
        }

        /// <summary>
        /// Builds the projection as the transpose of OpenVR's 4x4 matrix: m0..m3 become the first
        /// column instead of the first row.
        /// </summary>
        private Matrix4x4 GetHMDMatrixProjectionEye(EVREye nEye, float nearZ, float farZ)
        {
            var mat = system.GetProjectionMatrix(nEye, nearZ, farZ);

            return new Matrix4x4(
                mat.m0, mat.m4, mat.m8, mat.m12,
                mat.m1, mat.m5, mat.m9, mat.m13,
                mat.m2, mat.m6, mat.m10, mat.m14,
                mat.m3, mat.m7, mat.m11, mat.m15);
        }

        /// <summary>
        /// Any failure during setup disposes whatever was created and rethrows, so a half-built
        /// helper never escapes the constructor.
        /// </summary>
        public SteamVRHelper(View3DSession session)
            : base(session)
        {
            try
            {
                InitViewsVr(2);
                // Default deadzone; SetupRenderModelForTrackedDevice replaces it once a controller
                // model is known.
                stickDeadzone = 0.2f;

                var device = session.D3dDevice;

                EVRInitError EVRInitError = EVRInitError.Driver_Unknown;
                system = OpenVR.Init(ref EVRInitError, EVRApplicationType.VRApplication_Scene, "");
                // A null system means initialisation failed, and the error code from OpenVR.Init
                // is reported in the message.
                if (system == null)
                    throw new Exception("Failed to initialize the SteamVR. Error = " + EVRInitError.ToString());

                compositor = OpenVR.Compositor;

                // 64 slots so any valid device index can be looked up; gamePoses is empty, so only
                // render poses are requested.
                renderPoses = new TrackedDevicePose_t[64];
                gamePoses = Array.Empty<TrackedDevicePose_t>();

                sampleCount = (int) this.session.Config.MultiSample;
                // One texture per eye, so the index advanced each frame always stays 0.
                swapTextureCount = 1;

                uint w = 0, h = 0;
                system.GetRecommendedRenderTargetSize(ref w, ref h);
                bufferWidth = (int)w;
                bufferHeight = (int)h;

                setResolution(bufferWidth, bufferHeight);

                FieldOfView = 110;
                // Viewport height is set to 1.3 times the recommended eye height; for a 1000-pixel
                // eye that gives 1300.
                ViewportHeightEx = (int)(1.3 * bufferHeight);

                var targetDesc = new Texture2DDescription
                {
                    Format = sampleCount > 1 ? this.session.Config.RenderTargetTypelessFormat : this.session.Config.RenderTargetFormat,
                    ArraySize = 1,
                    Width = (uint)bufferWidth,
                    Height = (uint)bufferHeight,
                    MipLevels = 1,
                    SampleDescription = new SampleDescription(1, 0),
                    CPUAccessFlags = CpuAccessFlags.None,
                    MiscFlags = ResourceOptionFlags.None,
                    BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                    Usage = ResourceUsage.Default
                };

                for (int i = 0; i < 2; i++)
                {
                    var eye = (EVREye)i;
                    (ID3D11Texture2D Texture, ShaderResourceView<ID3D11Texture2D> ResourceView)[] chain = new (ID3D11Texture2D Texture, ShaderResourceView<ID3D11Texture2D> ResourceView)[swapTextureCount];

                    for (int texIndex = 0; texIndex < chain.Length; texIndex++)
                    {
                        ID3D11Texture2D tex = device.CreateTexture2D(ref targetDesc);

                        var textureDesc = new ShaderResourceViewDescription
                        {
                            ViewDimension = ShaderResourceViewDimension.Texture2D,
                            Format = this.session.Config.RenderTargetFormat,
                            Texture2D = new Texture2DShaderResourceView
                            {
                                MipLevels = 1,
                                MostDetailedMip = 0,
                            },
                        };
                        var resourceView = new ShaderResourceView<ID3D11Texture2D>(session.D3dDevice, tex, textureDesc);

                        chain[texIndex] = (tex, resourceView);
                    }
                    // The indexer setter writes into the swapTextures field itself, as Eye is a
                    // mutable struct.
                    swapTextures[eye] = chain;
                }

                combinedRenderTarget = CombinedRenderTarget.Create(session, bufferWidth, bufferHeight, sampleCount);

                // Seated tracking space, which is the space RecenterPose resets.
                compositor.SetTrackingSpace(ETrackingUniverseOrigin.TrackingUniverseSeated);

                renderModels = OpenVR.RenderModels;

                renderModelLoader = new SteamVRRenderModelLoader(this.session, renderModels);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public override void Initialize(ID3D11Device device, int backBufferWidth, int backBufferHeight)
        {
        }

        public override void RecenterPose()
        {
            // Makes the current head position and facing the new seated origin.
            system.ResetSeatedZeroPose();
        }

        [Flags]
        private enum VRButtons : ulong
        {
            /// <summary>
            /// Button bits from ulButtonPressed; BY_Button also stands for AX because AX presses
            /// are folded into it each frame.
            /// </summary>
            Enter_Sys = 1,

            AX = 1U << 7,
            BY_Button = 1U << 1,

            Grip = 1U << 2,

            Thumb = 1UL << 32,
            IndexTrigger = 1UL << 33,
            /// <summary>
            /// Combines bit 34 with bit 2, the Grip bit, so a HandTrigger test succeeds when either
            /// bit is set.
            /// </summary>
            HandTrigger = 1UL << 34 | 1UL << 2
        }

        /// <summary>
        /// Button bits from the previous frame; XOR with the current bits, masked by the current
        /// bits, gives the buttons newly pressed this frame.
        /// </summary>
        private VRButtons previousLeftButtons;
        private VRButtons previousRightButtons;

        // https://github.com/ValveSoftware/virtual_display/blob/master/src/driver_virtualdisplay.cpp#L931
        // https://github.com/ValveSoftware/virtual_display/blob/master/src/driver_virtualdisplay.cpp#L120
        // https://github.com/ValveSoftware/virtual_display/blob/master/src/driver_virtualdisplay.cpp#L157
        // https://github.com/ValveSoftware/openvr/issues/812
        // https://github.com/ValveSoftware/openvr/blob/master/samples/driver_vive/driver_vive.cpp#L1996
        // https://github.com/ValveSoftware/openvr/blob/master/samples/driver_sample/driver_sample.cpp#L499
        public unsafe override PresentInterval RenderFrameToHmd(ID3D11DeviceContext context, ViewSettings viewOrig, bool streamInSameThread, out bool resourcesRequested)
        {
            // Returns a frame in which everything below fills in controller input and raw
            // tracking.
            var frame = PrepareRender(context, viewOrig, streamInSameThread);

            // Process SteamVR events
            var rawEvent = new VREvent_t();
            // Drains the whole event queue before the controllers are read.
            while (system.PollNextEvent(ref rawEvent, (uint) sizeof(VREvent_t)))
            {
                switch ((EVREventType) rawEvent.eventType)
                {
                    case EVREventType.VREvent_TrackedDeviceActivated:
                        // A newly activated device that matches a loaded controller clears its
                        // index, so its model and axes load again further down in this frame.
                        if (rawEvent.trackedDeviceIndex == loadedLeftModelTrackedIndex)
                        {
                            loadedLeftModelTrackedIndex = uint.MaxValue;
                        }
                        if (rawEvent.trackedDeviceIndex == loadedRightModelTrackedIndex)
                        {
                            loadedRightModelTrackedIndex = uint.MaxValue;
                        }
                        break;
                    // On quit, stereo is turned off and the method returns before waiting for
                    // poses or submitting, with no resources requested.
                    case EVREventType.VREvent_Quit:
                        system.AcknowledgeQuit_Exiting();
                        session.Prop.StereoTechnique = StereoTechnique.Disabled;
                        resourcesRequested = false;
                        return PresentInterval.One;
                    case EVREventType.VREvent_TrackedDeviceDeactivated:
                        break;
                    case EVREventType.VREvent_TrackedDeviceUpdated:
                        break;
                }
            }

            // Update controller state
            var leftControllerIndex = system.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.LeftHand);
            // Without a controller in a role OpenVR returns an invalid index, so the
            // renderPoses.LongLength checks skip that hand.
            var rightControllerIndex = system.GetTrackedDeviceIndexForControllerRole(ETrackedControllerRole.RightHand);

            bool modifierControlPressed = false;
            bool leftDragWorldPressed = false;
            bool rightDragWorldPressed = false;
            Vector2 cockpitTurn = Vector2.Zero;
            Vector2 rightFlight = Vector2.Zero;
            float flightBoost = 0.0f;

            if (leftControllerIndex < renderPoses.LongLength)
            {
                VRControllerState_t state = new VRControllerState_t();
                system.GetControllerState(leftControllerIndex, ref state, (uint) sizeof(VRControllerState_t));

                // Reloads axes, model and tip only when the left role moves to another device or
                // is cleared.
                if (loadedLeftModelTrackedIndex != leftControllerIndex)
                {
                    GetControllerAxis(leftControllerIndex, out leftTrigger, out leftStick);

                    modelLeft = SetupRenderModelForTrackedDevice(leftControllerIndex);
                    if (modelLeft is SteamVRMultiRenderModels)
                    {
                        RenderModel_ControllerMode_State_t controllerModeState = new RenderModel_ControllerMode_State_t();
                        RenderModel_ComponentState_t componentState = new RenderModel_ComponentState_t();
                        // The tip component gives the pointing tip's transform; without it,
                        // leftTipMatrix keeps its previous value (identity at first).
                        if (renderModels.GetComponentState(modelLeft.Name, "tip", ref state, ref controllerModeState, ref componentState))
                        {
                            leftTipMatrix = ConvertSteamVRMatrixToMatrix4(in componentState.mTrackingToComponentLocal);

                            modelLeftMatrix = leftTipMatrix;
                            var vectorLeftTip = new Vector3(modelLeftMatrix.M14, modelLeftMatrix.M24, modelLeftMatrix.M34);
                            modelLeftMatrix.M14 = 0;
                            modelLeftMatrix.M24 = 0;
                            modelLeftMatrix.M34 = 0;
                            // The model matrix is the tip rotation with the translation removed,
                            // then moved by minus the tip offset, so the model is drawn relative
                            // to its tip; e.g. a tip at (0,0,-0.05) shifts the model by (0,0,0.05)
                            // before rotation.
                            modelLeftMatrix = Matrix4x4.CreateTranslation(-vectorLeftTip) * modelLeftMatrix;
                            modelLeftMatrixIsMirror = DXHelpers.MatrixIsMirror(in modelLeftMatrix);
                        }
                    }

                    loadedLeftModelTrackedIndex = leftControllerIndex;
                }
                (modelLeft as SteamVRMultiRenderModels)?.UpdateComponentState(ref state);

                var leftButtons = (VRButtons) state.ulButtonPressed;
                if ((leftButtons & VRButtons.AX) != 0)
                    leftButtons |= VRButtons.BY_Button;
                // Example: previous 0b0010, current 0b0110 gives XOR 0b0100, and masking by
                // current leaves 0b0100, the newly pressed bit.
                var pressedLeft = ((leftButtons) ^ previousLeftButtons) & leftButtons;

                // Hand trigger held together with BY teleports on every frame both are held; only
                // when that combination is absent does a fresh BY press cycle the tool mode.
                if ((leftButtons & VRButtons.HandTrigger) != 0 && (leftButtons & VRButtons.BY_Button) != 0)
                {
                    frame.TeleportToGround = true;
                }
                else if ((pressedLeft & VRButtons.BY_Button) != 0)
                {
                    CycleLeftToolMode(true);
                }
                if ((pressedLeft & VRButtons.Enter_Sys) != 0)
                {
                    RecenterPose();
                }
                // A fresh thumb press recenters while the hand trigger is held, otherwise it
                // toggles snap turn.
                if ((pressedLeft & VRButtons.Thumb) != 0)
                {
                    if ((leftButtons & VRButtons.HandTrigger) != 0)
                    {
                        RecenterPose();
                    }
                    else
                    {
                        session.Config.VrUseSnapTurn = !session.Config.VrUseSnapTurn;
                    }
                }

                leftDragWorldPressed = (leftButtons & VRButtons.IndexTrigger) != 0;

                unsafe
                {
                    // rAxis0 to rAxis4 lie next to each other in the controller state, so the axis
                    // index from GetControllerAxis selects one via pointer arithmetic.
                    var rawStates = &state.rAxis0;

                    if (leftStick != null)
                        cockpitTurn = applyDeadzone(ToVector2(rawStates[leftStick.Item1]));

                    if (leftTrigger != null)
                        _ = rawStates[leftTrigger.Item1].x;
                }

                // Saved only while the controller is present, so edge detection resumes from the
                // last seen state.
                previousLeftButtons = leftButtons;
            }

            if (rightControllerIndex < renderPoses.LongLength)
            {
                VRControllerState_t state = new VRControllerState_t();
                system.GetControllerState(rightControllerIndex, ref state, (uint) sizeof(VRControllerState_t));

                // Same reload rule as the left hand, for the right role.
                if (loadedRightModelTrackedIndex != rightControllerIndex)
                {
                    GetControllerAxis(rightControllerIndex, out rightTrigger, out rightStick);

                    modelRight = SetupRenderModelForTrackedDevice(rightControllerIndex);
                    if (modelRight is SteamVRMultiRenderModels)
                    {
                        RenderModel_ControllerMode_State_t controllerModeState = new RenderModel_ControllerMode_State_t();
                        RenderModel_ComponentState_t componentState = new RenderModel_ComponentState_t();
                        if (renderModels.GetComponentState(modelRight.Name, "tip", ref state, ref controllerModeState, ref componentState))
                        {
                            rightTipMatrix = ConvertSteamVRMatrixToMatrix4(in componentState.mTrackingToComponentLocal);
                            modelRightMatrix = rightTipMatrix;
                            var vectorRightTip = new Vector3(modelRightMatrix.M14, modelRightMatrix.M24, modelRightMatrix.M34);
                            modelRightMatrix.M14 = 0;
                            modelRightMatrix.M24 = 0;
                            modelRightMatrix.M34 = 0;
                            // Same tip-relative placement as for the left model.
                            modelRightMatrix = Matrix4x4.CreateTranslation(-vectorRightTip) * modelRightMatrix;
                            modelRightMatrixIsMirror = DXHelpers.MatrixIsMirror(in modelRightMatrix);
                        }
                    }

                    loadedRightModelTrackedIndex = rightControllerIndex;
                }
                (modelRight as SteamVRMultiRenderModels)?.UpdateComponentState(ref state);

                var rightButtons = (VRButtons) state.ulButtonPressed;
                if ((rightButtons & VRButtons.AX) != 0)
                    rightButtons |= VRButtons.BY_Button;
                // Same newly pressed test as the left hand, here in ulong, and released bits are
                // current XOR previous masked by previous.
                var pressedRight = ((ulong) rightButtons ^ (ulong) previousRightButtons) & (ulong) rightButtons;
                var releasedRight = ((rightButtons) ^ previousRightButtons) & previousRightButtons;

                // A fresh thumb press toggles the drawn controller direction.
                if ((pressedRight & (ulong) VRButtons.Thumb) == (ulong) VRButtons.Thumb)
                {
                    showControllerDirection = !showControllerDirection;
                }

                // Pointer state is chosen by priority: a fresh press, then a release, then a held
                // button, else none, so only one state is reported per frame.
                if ((pressedRight & (ulong) VRButtons.BY_Button) != 0)
                {
                    frame.PointerButton = VRPointerButtonMode.Pressed;
                }
                else if ((releasedRight & VRButtons.BY_Button) != 0)
                {
                    frame.PointerButton = VRPointerButtonMode.Released;
                }
                else if ((rightButtons & VRButtons.BY_Button) != 0)
                {
                    frame.PointerButton = VRPointerButtonMode.Held;
                }
                else
                {
                    frame.PointerButton = VRPointerButtonMode.None;
                }

                rightDragWorldPressed = (rightButtons & VRButtons.IndexTrigger) != 0;
                // The right hand trigger (or grip bit) acts as the modifier.
                modifierControlPressed = (rightButtons & VRButtons.HandTrigger) != 0;

                unsafe
                {
                    var rawStates = &state.rAxis0;

                    if (rightStick != null)
                        rightFlight = applyDeadzone(ToVector2(rawStates[rightStick.Item1]));

                    if (rightTrigger != null)
                        flightBoost = rawStates[rightTrigger.Item1].x;
                }

                previousRightButtons = rightButtons;
            }

            // Wait for poses
            var err = compositor.WaitGetPoses(renderPoses, gamePoses);

            // Seconds since construction, e.g. 3 × Frequency elapsed ticks gives 3.0.
            frame.FrameTiming = (Stopwatch.GetTimestamp() - startedTicks) / (double) Stopwatch.Frequency;

            bool hmdTracked = false;
            bool leftControllerTracked = false;
            bool rightControllerTracked = false;

            // Index 0 is the headset in OpenVR; its pose is also kept unchanged for the eye
            // offsets below.
            if (renderPoses[0].bPoseIsValid)
            {
                hmdTracked = true;
                hmdPoseOrig = ConvertSteamVRMatrixToMatrix4(renderPoses[0].mDeviceToAbsoluteTracking);
                rawHeadOrientation = hmdPoseOrig;
                // Position comes from the translation column, which is then zeroed so Invert works
                // on orientation alone.
                headPos = new Vector3(rawHeadOrientation.M14, rawHeadOrientation.M24, rawHeadOrientation.M34);
                rawHeadOrientation.M14 = rawHeadOrientation.M24 = rawHeadOrientation.M34 = 0;
                rawHeadOrientation.Invert();
            }
            if (leftControllerIndex < renderPoses.LongLength && renderPoses[leftControllerIndex].bPoseIsValid)
            {
                leftControllerTracked = true;
                // The controller pose is combined with the tip matrix so position and orientation
                // describe the tip rather than the device origin.
                rawLeftHandOrientation = ConvertSteamVRMatrixToMatrix4(renderPoses[leftControllerIndex].mDeviceToAbsoluteTracking) * leftTipMatrix;
                leftHandPos = new Vector3(rawLeftHandOrientation.M14, rawLeftHandOrientation.M24, rawLeftHandOrientation.M34);
                rawLeftHandOrientation.M14 = rawLeftHandOrientation.M24 = rawLeftHandOrientation.M34 = 0;
                rawLeftHandOrientation.Invert();
            }
            if (rightControllerIndex < renderPoses.LongLength && renderPoses[rightControllerIndex].bPoseIsValid)
            {
                rightControllerTracked = true;
                rawRightHandOrientation = ConvertSteamVRMatrixToMatrix4(renderPoses[rightControllerIndex].mDeviceToAbsoluteTracking) * rightTipMatrix;
                rightHandPos = new Vector3(rawRightHandOrientation.M14, rawRightHandOrientation.M24, rawRightHandOrientation.M34);
                rawRightHandOrientation.M14 = rawRightHandOrientation.M24 = rawRightHandOrientation.M34 = 0;
                rawRightHandOrientation.Invert();
            }

            // When a pose was invalid, its flag is false but the previous position and orientation
            // are still passed on.
            frame.HeadTracked = hmdTracked;
            frame.RawTracking.HeadPosition = headPos;
            frame.RawTracking.HeadOrientation = rawHeadOrientation;

            frame.LeftHandTracked = leftControllerTracked;
            frame.LeftHandReallyTracked = leftControllerTracked;
            // Grip and pointer values are the same tip-based pose here.
            frame.RawTracking.LeftHandGripPosition = leftHandPos;
            frame.RawTracking.LeftHandGripOrientation = rawLeftHandOrientation;
            frame.RawTracking.LeftHandPosition = leftHandPos;
            frame.RawTracking.LeftHandOrientation = rawLeftHandOrientation;

            frame.RightHandTracked = rightControllerTracked;
            frame.RightHandReallyTracked = rightControllerTracked;
            frame.RawTracking.RightHandGripPosition = rightHandPos;
            frame.RawTracking.RightHandGripOrientation = rawRightHandOrientation;
            frame.RawTracking.RightHandPosition = rightHandPos;
            frame.RawTracking.RightHandOrientation = rawRightHandOrientation;

            frame.ModifierControlPressed = modifierControlPressed;
            frame.LeftHandDragWorldPressed = leftDragWorldPressed;
            frame.RightHandDragWorldPressed = rightDragWorldPressed;
            frame.TurnCockpitHorizontal = cockpitTurn.X;
            frame.RightHandFlightDirection = rightFlight;
            frame.FlightBoost = flightBoost;

            // Eye positions from the head pose
            Eye<Matrix4x4> hmdOffsets;
            // Head pose times each eye-to-head transform; the translation column then gives each
            // eye's position in tracking space.
            hmdOffsets.Left = hmdPoseOrig * GetHMDMatrixPoseEye(EVREye.Eye_Left);
            hmdOffsets.Right = hmdPoseOrig * GetHMDMatrixPoseEye(EVREye.Eye_Right);

            frame.RawTracking.ViewPositions[0] = new Vector3(hmdOffsets.Left.M14, hmdOffsets.Left.M24, hmdOffsets.Left.M34);
            frame.RawTracking.ViewPositions[1] = new Vector3(hmdOffsets.Right.M14, hmdOffsets.Right.M24, hmdOffsets.Right.M34);

            HandleUserInput(viewOrig, true);
            // Input must be handled and VR view data set up before the per-eye views below are
            // configured.
            InitViewDataForVr(viewOrig);

            combinedRenderTarget.SetActive(context);

            // With swapTextureCount 1, (0 + 1) % 1 keeps the index at 0.
            currentTextureIndex = (currentTextureIndex + 1) % swapTextureCount;
            // Scheduling for streaming is held for the whole render: FrameRenderStarted and
            // FrameRenderEnded bracket both eyes.
            lock (session.Streaming.SchedulingLock)
            {
                session.Streaming.FrameRenderStarted();

                // First pass sets both eye views so the streaming step below can use both
                // frustums.
                for (int i = 0; i < 2; ++i)
                {
                    var eye = (EVREye)i;

                    var view = viewsVr[i];

                    view.vEye = frame.LocalTracking.ViewPositions[i];

                    {
                        // zFar goes in the near slot and zNear in the far slot; with the depth
                        // buffer cleared to 0.0 below, depth runs reversed.
                        var proj = GetHMDMatrixProjectionEye(eye, view.zFar, view.zNear);
                        view.initViewportSpecial(0, 0, bufferWidth, bufferHeight, false, in proj, view.zNear, view.zFar);
                    }
                }

                // Picks the resources to render from the left eye origin and both eye frustums,
                // after both viewports are set.
                session.Streaming.ComputeResourcesToBeRendered(in viewsVr[0].vOrigin, in viewsVr[0].Frustum, in viewsVr[1].Frustum);

                for (int i = 0; i < 2; ++i)
                {
                    var eye = (EVREye)i;

                    var view = viewsVr[i];

                    view.SetRenderTarget(combinedRenderTarget);
                    view.setActive(context, session.ShadowMaps, session.Viewsheds);
                    // Both eyes share one target, so depth, stencil and colour are cleared again
                    // for each eye.
                    combinedRenderTarget.ClearDepthStencil(context, DepthStencilClearFlags.Depth | DepthStencilClearFlags.Stencil, 0.0f, 0);

                    combinedRenderTarget.ClearRenderTarget(context, session.Prop.getBgColor4(3));

                    session.Viewer.RenderObjects(view, context);

                    DrawControllerHints(view, context);
                    DrawStatusMessages(view, context);

                    var internalSwapTexture = swapTextures[eye][currentTextureIndex];

                    ShaderResourceView<ID3D11Texture2D> shaderResourceView;
                    // A multisampled target must be resolved into the single-sampled swap texture;
                    // otherwise a plain copy is enough and the target's own view can be read.
                    if (sampleCount > 1)
                    {
                        context.ResolveSubresource(internalSwapTexture.Texture, 0, combinedRenderTarget.RenderTargetTexture, 0, session.Config.RenderTargetFormat);
                        shaderResourceView = internalSwapTexture.ResourceView;
                    }
                    else
                    {
                        context.CopyResource(internalSwapTexture.Texture, combinedRenderTarget.RenderTargetTexture);
                        shaderResourceView = combinedRenderTarget.RenderTargetResourceView;
                    }

                    // Only the right eye's image is drawn to the mirror texture.
                    if (i == 1)
                    {
                        VRSystemHelpers.DrawToMirrorTexture(session, context, shaderResourceView, combinedRenderTarget.Width, combinedRenderTarget.Height);
                    }

                    var texture = new Texture_t
                    {
                        eColorSpace = EColorSpace.Auto,
                        eType = ETextureType.DirectX,
                        handle = internalSwapTexture.Texture.NativePointer
                    };

                    // The whole texture, 0 to 1 in both directions, is submitted.
                    var boundsLeft = new VRTextureBounds_t
                    {
                        uMin = 0.0f,
                        uMax = 1.0f,
                        vMin = 0.0f,
                        vMax = 1.0f
                    };

                    // Each eye is submitted right after it is rendered, before the shared target
                    // is cleared for the next one; any compositor error throws.
                    err = compositor.Submit(eye, ref texture, ref boundsLeft, EVRSubmitFlags.Submit_Default);
                    if (err != EVRCompositorError.None)
                        throw new Exception("EVRCompositorError = " + err.ToString());
                }

                resourcesRequested = session.Streaming.FrameRenderEnded();
            }

            // With the constant at 1 the method returns Immediate, and with 0 it would return One.
            const int UnlimitFPS = 1;
            DrawLookDirectionOnMirrorTexture(viewsVr[0].vLook, context);
            return UnlimitFPS == 0 ? PresentInterval.One : PresentInterval.Immediate;
        }

        /// <summary>
        /// Reads the type of each of the five axes and returns index-type pairs; either result is
        /// null when no matching axis exists, and callers check for that.
        /// </summary>
        private void GetControllerAxis(uint deviceIndex, out Tuple<int, EVRControllerAxisType> trigger, out Tuple<int, EVRControllerAxisType> stick)
        {
            var err = ETrackedPropertyError.TrackedProp_Success;
            var allAxes = new Tuple<int, EVRControllerAxisType>[5];
            for (int i = 0; i < 5L; i++)
                allAxes[i] = Tuple.Create(i, (EVRControllerAxisType) system.GetInt32TrackedDeviceProperty(deviceIndex, ETrackedDeviceProperty.Prop_Axis0Type_Int32 + i, ref err));

            // A joystick is preferred and a trackpad is the fallback; e.g. types [TrackPad,
            // Trigger, None, None, None] give stick (0, TrackPad) and trigger (1, Trigger).
            stick = allAxes.FirstOrDefault(t => t.Item2 == EVRControllerAxisType.k_eControllerAxis_Joystick);
            if (stick == null)
                stick = allAxes.FirstOrDefault(t => t.Item2 == EVRControllerAxisType.k_eControllerAxis_TrackPad);

            trigger = allAxes.FirstOrDefault(t => t.Item2 == EVRControllerAxisType.k_eControllerAxis_Trigger);
        }

        private IVRControllerModel SetupRenderModelForTrackedDevice(uint trackedDeviceIndex)
        {
            var err = ETrackedPropertyError.TrackedProp_Success;
            var trackingSystem = new StringBuilder(2048);
            // Reads the device's render model name into a 2048-character buffer.
            system.GetStringTrackedDeviceProperty(trackedDeviceIndex, ETrackedDeviceProperty.Prop_RenderModelName_String, trackingSystem, (uint) trackingSystem.Capacity, ref err);
            var systemName = trackingSystem.ToString();
            // The deadzone is one shared field, so the controller loaded last sets it for both
            // hands: 0.4 when the name contains "vive" in any case, else 0.2.
            if (systemName.IndexOf("vive", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                stickDeadzone = 0.4f;
            }
            else
            {
                stickDeadzone = 0.2f;
            }

            return renderModelLoader.GetRenderModel(string.Empty, systemName);
        }

        /// <summary>
        /// Disposes every texture and view, then nulls the array through ref so a second call does
        /// nothing; a null array is skipped.
        /// </summary>
        private void destroySwapChain(ref (ID3D11Texture2D Texture, ShaderResourceView<ID3D11Texture2D> ResourceView)[] swapTextures)
        {
            if (swapTextures != null)
            {
                foreach (var entry in swapTextures)
                {
                    entry.Texture.Dispose();
                    entry.ResourceView.Dispose();
                }
                swapTextures = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed first, then this class's resources, and OpenVR is shut
            // down last.
            base.Dispose(disposing);
            if (disposing)
            {
                MiscHelpers.Dispose(ref renderModelLoader);

                // Also reached from the constructor's catch, where one or both arrays may still be
                // null.
                destroySwapChain(ref swapTextures.Left);
                destroySwapChain(ref swapTextures.Right);

                MiscHelpers.Dispose(ref combinedRenderTarget);

                OpenVR.Shutdown();
            }
        }

        /// <summary>
        /// Holds one value per eye; the indexer maps EVREye to Left or Right and throws for any
        /// other value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Eye<T>
        {
            public T Left;
            public T Right;

            public T this[EVREye eyeType]
            {
                readonly get
                {
                    switch (eyeType)
                    {
                        case EVREye.Eye_Left:
                            return Left;
                        case EVREye.Eye_Right:
                            return Right;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(eyeType));
                    }
                }
                set
                {
                    switch (eyeType)
                    {
                        case EVREye.Eye_Left:
                            Left = value;
                            break;
                        case EVREye.Eye_Right:
                            Right = value;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(eyeType));
                    }
                }
            }
        }
    }
}
