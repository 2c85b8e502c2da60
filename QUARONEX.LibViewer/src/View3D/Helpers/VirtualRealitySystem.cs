/*
 * Abstract base for a VR runtime that shows the 3D view on a head-mounted display, leaving
 * start-up, recentring and the per-frame render to each derived runtime. Two VRFrameInfo objects
 * hold this frame's and the last frame's tracking and button state, and most input handling
 * compares the two to detect presses, releases and hand motion. PrepareRender sizes the per-eye
 * views, requests streamed resources and then swaps the two objects, returning the one to be
 * filled for the next frame. HandleUserInput turns controller state into world drags, turns,
 * flight, teleports, pointer clicks and multi-user poses. InitViewDataForVr copies head tracking
 * into every eye view, and the Draw methods add controller hints, status text and the mirror-view
 * heading arrow. InitViewsVr must run before any of these, since it creates the views and both
 * frame infos.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;

using Vortice.Direct3D11;
using Vortice.Mathematics;

using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Helpers.UserInput;
using QUARONEX.LibViewer.View3D.Helpers.VRControllerModels;
using QUARONEX.LibViewer.View3D.Helpers.VRTools;
using QUARONEX.LibViewer.View3D.MultiUser;
using Microsoft.Extensions.Logging;
using Vortice;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    public abstract class VirtualRealitySystem : IDisposable
    {
        public abstract void Initialize(ID3D11Device device, int backBufferWidth, int backBufferHeight);
        public abstract void RecenterPose();
        public abstract PresentInterval RenderFrameToHmd(ID3D11DeviceContext context, ViewSettings viewOrig, bool streamInSameThread, out bool resourcesRequested);

        #region Resolution
        /// <summary>
        /// ViewportWidth and ViewportHeight are scaled by the DPI factor and truncated in
        /// PrepareRender; at a factor of 1.5 they become 3000 and 2200 (1467 * 1.5 = 2200.5).
        /// </summary>
        public const float DefaultLineWidth = 0.002f;
        public const int ViewportWidth = 2000;
        public const int ViewportHeight = 1467;

        /// <summary>
        /// Shared with every tool, renderer and helper this class creates; all scene state,
        /// transforms and config are reached through it.
        /// </summary>
        protected readonly View3DSession session;

        /// <summary>
        /// Sets up what all runtimes share: the tools of the left hand (none, 2D map, compass, the
        /// layer pages), the arrow and scale label renderers and their places in the mirror view.
        /// </summary>
        protected VirtualRealitySystem(View3DSession session)
        {
            this.session = session;
            // One material is shared by all controller hints; each draw sets AlbedoFactor just
            // before use, so the colour is whatever was set last.
            controllerHintMaterial = new QUARONEX.LibViewer.View3D.Effects.MaterialShaderData(Color3Ex.White3);
            // The same arrow renderer is handed to the 2D map tool and is also used for the
            // mirror-view heading arrow.
            vrArrowRenderer = new VRArrowRenderer(session, new Color4(1, 1, 0, 1), new Color4(0, 0, 0, 1));
            vrScaleLabel = new VRScaleLabel(session);

            // The mirror's top view spans 120 units around its centre: the heading arrow in the
            // upper half, the scale label below it.
            mirrorArrowMatrix = Matrix4x4.CreateScale(25) * Matrix4x4.CreateTranslation(0, 15, 0);
            // Built once here because the scale label's place in the mirror view never changes.
            InstanceMatrix.Create(Matrix4x4.CreateTranslation(0, -40, 0), out mirrorScaleLabelMatrix);

            // The order of this list is the order in which CycleLeftToolMode steps through the
            // tools; index 0 becomes active at once, and because activeVrTool is still null, it
            // gets OnActivated.
            vrTools.Add(new VRNoTool());
            vrTools.Add(new VRMap2D(session, vrArrowRenderer));
            vrTools.Add(new VRCompassTool(session));
            vrTools.Add(new VRPageManager(session, new VRPages.VRTocPage(session)));
            SetActiveTool(vrTools[0]);
        }

        /// <summary>
        /// Reads previousFrameInfo, so it can only be used after InitViewsVr has created the frame
        /// infos.
        /// </summary>
        public Vector3 PreviousRawHeadPosition => previousFrameInfo.RawTracking.HeadPosition;

        /// <summary>
        /// Set by the derived runtime; PrepareRender and InitViewDataForVr copy it into every eye
        /// view.
        /// </summary>
        public float FieldOfView
        {
            get;
            protected set;
        }
        /// <summary>
        /// Passed as the last argument of SetAutoSizeInfo for view 0 in PrepareRender.
        /// </summary>
        public int ViewportHeightEx
        {
            get; protected set;
        }
        /// <summary>
        /// Stores the resolution as a text value with a fixed "2x" prefix, e.g. 1440 and 1600 give
        /// "2x1440x1600", then raises the scene-props change so listeners pick it up.
        /// </summary>
        protected void setResolution(int width, int height)
        {
            this.session.Prop.SetOculusResolution($"2x{width}x{height}");
            this.session.Extension.OnScenePropsChanged();
        }
        /// <summary>
        /// Creates one ViewSettings per view plus both frame infos; viewCount must be at least 1
        /// because later code always uses viewsVr[0] as the master view.
        /// </summary>
        protected void InitViewsVr(int viewCount)
        {
            viewsVr = new ViewSettings[viewCount];
            for(int a = 0; a < viewsVr.Length; a++)
                viewsVr[a] = new ViewSettings(session.Content, session.Transform, VPType.vp3D, true, session.Prop.RenderOptions, session.Streaming);

            previousFrameInfo = new VRFrameInfo(session, viewCount);
            currentFrameInfo = new VRFrameInfo(session, viewCount);
        }
        #endregion
        #region User Input
        protected Matrix4x4 modelLeftMatrix, modelRightMatrix;
        protected EffectMode modelLeftMatrixIsMirror, modelRightMatrixIsMirror;
        protected VRControllerModels.IVRControllerModel modelLeft, modelRight;

        /// <summary>
        /// Runs before a frame is drawn: it reacts to state changes between the last two handled
        /// frames, updates view sizes and streaming, then swaps the frame infos and returns the
        /// object the caller fills next.
        /// </summary>
        protected VRFrameInfo PrepareRender(ID3D11DeviceContext context, ViewSettings viewOrig, bool streamInSameThread)
        {
            // Only on the frame where cockpit movement stops (true last frame, false now) is the
            // current view saved, so it is saved once per movement.
            if (!currentFrameInfo.IsMovingCockpit && previousFrameInfo.IsMovingCockpit)
                session.Views.saveCurrentView();

            // temporarilyDisableSkyBox enables the feature, while temporarilyDisabledSkyBox
            // records that this code switched the sky box off; the sky box is restored only in
            // that case, so a background the user set to a constant colour is left alone.
            if (temporarilyDisableSkyBox)
            {
                if (currentFrameInfo.IsTwoPointHolding && !previousFrameInfo.IsTwoPointHolding && session.Prop.BackgroundMode == BackgroundMode.SkyBoxTextures)
                {
                    session.Prop.BackgroundMode = BackgroundMode.ConstantColor;
                    temporarilyDisabledSkyBox = true;
                }
                else if (!currentFrameInfo.IsTwoPointHolding && previousFrameInfo.IsTwoPointHolding && temporarilyDisabledSkyBox)
                {
                    session.Prop.BackgroundMode = BackgroundMode.SkyBoxTextures;
                    temporarilyDisabledSkyBox = false;
                }
            }

            Vector3 headPositionGlobal;
            // Without positional tracking streaming, the head offset used for view sizing is zero,
            // so sizing is based on the view origin alone.
            if (session.Prop.OculusPositionalTrackingStreaming)
                headPositionGlobal = currentFrameInfo.LocalTracking.HeadPosition;
            else
                headPositionGlobal = Vector3.Zero;

            // View 0 drives sizing and streaming; the loop below copies its origin, field of view
            // and size info to the other eye views.
            ViewSettings viewCmd = viewsVr[0];
            viewCmd.vOrigin = viewOrig.vOrigin;
            viewCmd.FieldOfView = FieldOfView;
            viewCmd.SetAutoSizeInfo(headPositionGlobal, (int)(ViewportWidth * GuiHelpers.DpiScaling), (int)(ViewportHeight * GuiHelpers.DpiScaling), ViewportHeightEx);
            
            for (int a = 1; a < viewsVr.Length; a++)
            {
                viewsVr[a].FieldOfView = viewCmd.FieldOfView;
                viewsVr[a].vOrigin = viewCmd.vOrigin;
                viewsVr[a].SetAutoSizeInfo(viewCmd);
            }

            session.PrepareRender();
            // Streaming is checked against view 0's frustum only.
            session.Streaming.CheckStreamedResources(viewCmd, in viewCmd.Frustum, streamInSameThread);

            // Shadow maps and viewsheds are only rebuilt when enabled, and under the streaming
            // scheduling lock so they are not rebuilt while streaming scheduling holds that lock.
            if (session.Prop.Shadows || session.Prop.Viewshed)
                lock (session.Streaming.SchedulingLock)
                    session.CheckShadowMapsAndViewsheds(context, viewCmd);
            vrScaleLabel.CheckScaleTexture();

            // After the swap, the frame just handled is the previous frame, and the older object
            // is reused as the current one; its one-frame event flags are cleared here so they are
            // only true if set again during the next frame's input handling.
            MiscHelpers.Swap(ref currentFrameInfo, ref previousFrameInfo);
            currentFrameInfo.IsMovingCockpit = false;
            currentFrameInfo.IsTwoPointHolding = false;
            currentFrameInfo.TeleportToGround = false;
            return currentFrameInfo;
        }

        /// <summary>
        /// Forwarded to every tool, not just the active one, so inactive tools also see the new
        /// extent.
        /// </summary>
        public void LoadedWorldExtentChanged()
        {
            foreach (VRTool vrTool in vrTools)
                vrTool.LoadedWorldExtentChanged();
        }

        private VRFrameInfo previousFrameInfo, currentFrameInfo;
        /// <summary>
        /// Remembers which hand started a one-hand drag; it lasts across frames and is cleared only
        /// when that same hand releases its grip.
        /// </summary>
        private VRDragWorldMode dragWorldMode = VRDragWorldMode.None;
        /// <summary>
        /// Set by the derived runtime and used by applyDeadzone; it must stay below 1, or the
        /// rescale there divides by zero or flips sign.
        /// </summary>
        protected float stickDeadzone;
        /// <summary>
        /// Turn amount collected across frames while snap turn waits for its threshold.
        /// </summary>
        private float snapTurnAngle;
        /// <summary>
        /// isFlying and flightDirection are set in HandleUserInput and read in DrawControllerHints
        /// to draw the red flight line.
        /// </summary>
        private bool isFlying;
        private Vector3 flightDirection;
        /// <summary>
        /// True only after this class sent MainButtonDown, so Held and Up events are only sent for
        /// a press that went through here.
        /// </summary>
        private bool hasShotRay;

        /// <summary>
        /// Set by the derived runtime; it turns on terrain picking with the right-hand ray, the
        /// white direction line and the ShowDirection flag sent to other users.
        /// </summary>
        protected bool showControllerDirection;
        protected readonly List<VRTool> vrTools = new List<VRTool>();
        protected VRTool activeVrTool;

        /// <summary>
        /// Setting the tool that is already active does nothing, so OnDeactivated and OnActivated
        /// are never called for a tool that stays active.
        /// </summary>
        protected void SetActiveTool(VRTool newActiveTool)
        {
            if (!ReferenceEquals(newActiveTool, activeVrTool))
            {
                activeVrTool?.OnDeactivated();
                activeVrTool = newActiveTool;
                activeVrTool.OnActivated();
            }
        }

        /// <summary>
        /// Steps one place forward or back with wrap-around and skips tools whose IsAvailable is
        /// false; e.g. with four tools and the last one active, going forward wraps from index 4 to
        /// 0. If no other tool is available, the loop comes back to the active tool and
        /// SetActiveTool then does nothing.
        /// </summary>
        protected void CycleLeftToolMode(bool forward)
        {
            int idx = vrTools.IndexOf(activeVrTool);
            int inc = forward ? +1 : -1;
            do
            {
                idx += inc;
                if (idx == -1)
                    idx = vrTools.Count - 1;
                else if (idx == vrTools.Count)
                    idx = 0;
            }
            while (!vrTools[idx].IsAvailable);

            SetActiveTool(vrTools[idx]);
        }

        /// <summary>
        /// Zeroes stick values inside the deadzone and rescales the rest so output starts at 0 at
        /// the deadzone edge and still reaches ±1 at full deflection; with a deadzone of 0.2, 0.6
        /// gives 0.5, 1 gives 1 and -0.1 gives 0.
        /// </summary>
        protected float applyDeadzone(float val)
        {
            if (val > stickDeadzone)
                return (val - stickDeadzone) / (1f - stickDeadzone);
            if (val < -stickDeadzone)
                return (val + stickDeadzone) / (1f - stickDeadzone);

            return 0.0f;
        }
        /// <summary>
        /// Applies the one-axis deadzone to X and Y independently, so each axis can be zero while
        /// the other is not.
        /// </summary>
        protected Vector2 applyDeadzone(Vector2 val)
        {
            return new Vector2(applyDeadzone(val.X), applyDeadzone(val.Y));
        }

        /// <summary>
        /// Scale, cockpit rotation and local tracking are updated even without input focus so
        /// rendering stays in step; without focus, no world movement, tool input, picking or
        /// multi-user update takes place.
        /// </summary>
        protected void HandleUserInput(ViewSettings viewOrig, bool hasInputFocus)
        {
            currentFrameInfo.UpdateVrScale();
            currentFrameInfo.UpdateCockpitRotation(viewOrig);
            currentFrameInfo.UpdateLocalTracking();

            if(!hasInputFocus)
                return;
            
            // handle "drag world"
            if (!previousFrameInfo.LeftHandDragWorldPressed && currentFrameInfo.LeftHandDragWorldPressed)
                dragWorldMode = VRDragWorldMode.Left;
            else if (dragWorldMode == VRDragWorldMode.Left && !currentFrameInfo.LeftHandDragWorldPressed)
                dragWorldMode = VRDragWorldMode.None;

            if (!previousFrameInfo.RightHandDragWorldPressed && currentFrameInfo.RightHandDragWorldPressed)
                dragWorldMode = VRDragWorldMode.Right;
            else if (dragWorldMode == VRDragWorldMode.Right && !currentFrameInfo.RightHandDragWorldPressed)
                dragWorldMode = VRDragWorldMode.None;

            // flying
            isFlying = currentFrameInfo.RightHandTracked && (currentFrameInfo.RightHandFlightDirection.Y != 0f || currentFrameInfo.RightHandFlightDirection.X != 0f);

            if (!isFlying)
            {
                // Both grips held and both hands tracked in both frames is required, because the
                // transform is derived from how the hand pair moved between the two frames.
                bool isTilting = currentFrameInfo.LeftHandDragWorldPressed && currentFrameInfo.RightHandDragWorldPressed && previousFrameInfo.LeftHandTracked && currentFrameInfo.LeftHandTracked && previousFrameInfo.RightHandTracked && currentFrameInfo.RightHandTracked;

                if (isTilting)
                {
                    // two hand translation/rotation/scaling
                    var previousHandDir = (previousFrameInfo.LocalTracking.LeftHandPosition - previousFrameInfo.LocalTracking.RightHandPosition).ReplacedZ(0);
                    float previousHandDist = previousHandDir.Length();
                    previousHandDir /= previousHandDist;
                    var currentHandDir = (currentFrameInfo.LocalTracking.LeftHandPosition - currentFrameInfo.LocalTracking.RightHandPosition).ReplacedZ(0);
                    float currentHandDist = currentHandDir.Length();
                    currentHandDir /= currentHandDist;

                    // Angles under 0.0001 radians count as no rotation; otherwise the sign comes
                    // from the Z of the cross product, i.e. which way the hand pair turned.
                    float handDirAngle = (float)MiscHelpers.AcosSafe(Vector3.Dot(previousHandDir, currentHandDir));
                    if (handDirAngle < 0.0001f)
                        handDirAngle = 0f;
                    else if (Vector3.Cross(previousHandDir, currentHandDir).Z > 0f)
                        handDirAngle *= -1f;


                    // Ratio of old to new hand distance: hands moving apart from 0.5 to 1.0 give
                    // 0.5. The negated current midpoint and the previous midpoint are passed with
                    // the scale and angle, so the grab centre is what ApplyTransform works around.
                    float scaling = previousHandDist / currentHandDist;
                    Vector3 fromVec = -0.5f * (currentFrameInfo.LocalTracking.LeftHandPosition + currentFrameInfo.LocalTracking.RightHandPosition);
                    Vector3 toVec = 0.5f * (previousFrameInfo.LocalTracking.LeftHandPosition + previousFrameInfo.LocalTracking.RightHandPosition);
                    currentFrameInfo.ApplyTransform(viewOrig, fromVec, scaling, handDirAngle, toVec);
                    currentFrameInfo.IsTwoPointHolding = true;
                }
                else if ((dragWorldMode == VRDragWorldMode.Left && previousFrameInfo.LeftHandTracked && currentFrameInfo.LeftHandTracked) || dragWorldMode == VRDragWorldMode.Right && previousFrameInfo.RightHandTracked && currentFrameInfo.RightHandTracked)
                    { // one hand translation (having dragWorldMode prevents starting a translation after releasing one of two grab buttons)
                    // Offset is previous minus current hand position, so moving the hand 0.1 along
                    // +X gives -0.1 along X, which is then turned into a world vector before the
                    // origin is shifted.
                    var vOfs = dragWorldMode == VRDragWorldMode.Left ? previousFrameInfo.LocalTracking.LeftHandPosition - currentFrameInfo.LocalTracking.LeftHandPosition : previousFrameInfo.LocalTracking.RightHandPosition - currentFrameInfo.LocalTracking.RightHandPosition;
                    currentFrameInfo.ApplyOffset(viewOrig, session.Transform.getWorldFromLocalVector(vOfs));
                }
            }

            // cockpit rotation
            if(currentFrameInfo.TurnCockpitHorizontal != 0f)
            {
                // The configured speed is a percentage; the angle collected this frame is speed
                // times stick value times the frame-timing difference, e.g. 100% speed, full stick
                // and a difference of 0.011 give -0.011.
                float turnSpeed = session.Config.VrTurnSpeed / 100f;
                snapTurnAngle -= turnSpeed * currentFrameInfo.TurnCockpitHorizontal * (float)(currentFrameInfo.FrameTiming - previousFrameInfo.FrameTiming);

                // With snap turn off, the turn is applied every frame; with it on, it waits until
                // the collected angle exceeds 0.15 times the speed (about 14 frames in the example
                // above), then turns in one step about the head position and resets.
                if (!session.Config.VrUseSnapTurn || Math.Abs(snapTurnAngle) > turnSpeed * 0.15)
                {
                    currentFrameInfo.ApplyTransform(viewOrig, -currentFrameInfo.LocalTracking.HeadPosition, 1f, snapTurnAngle, currentFrameInfo.LocalTracking.HeadPosition);
                    snapTurnAngle = 0f;
                }
                else
                    currentFrameInfo.IsMovingCockpit = true;
            }
            else
                snapTurnAngle = 0f;
            
            // in-scene "flying/translating"
            if(isFlying)
            {
                // Stick Y flies along the right hand's pointing direction and stick X sideways
                // along the controller's local X axis.
                var flyVec = Vector3.Zero;
                if (currentFrameInfo.RightHandFlightDirection.Y != 0f)
                    flyVec += currentFrameInfo.RightHandFlightDirection.Y * currentFrameInfo.GetRightHandDirection();
                if (currentFrameInfo.RightHandFlightDirection.X != 0f)
                    flyVec += currentFrameInfo.RightHandFlightDirection.X * Vector3Ex.TransformCoordinate(new Vector3(1, 0, 0), currentFrameInfo.LocalTracking.RightHandOrientation);
                // Speed scales with the frame-timing difference, the configured move speed and the
                // loaded extent's largest side divided by 5000; the boost factor 5 * FlightBoost +
                // 1 gives 1 with no boost and 6 at full boost.
                flyVec *= (float)((currentFrameInfo.FrameTiming - previousFrameInfo.FrameTiming) * (session.Config.VrMoveSpeed * session.Transform.LoadedLocalExtentMaxLen / 5000f) * (5 * currentFrameInfo.FlightBoost + 1));

                // Kept normalized so DrawControllerHints can draw the red flight line along it.
                flightDirection = flyVec.NormalizedSafe();
                currentFrameInfo.ApplyOffset(viewOrig, session.Transform.getWorldFromLocalVector(flyVec));
            }

            if (currentFrameInfo.TeleportToGround)
            {
                // Samples the ground under the head's world position; if no height is found, the
                // teleport is silently skipped.
                DVector3 vInObjCoords = session.Transform.getWorldFromLocal(viewOrig.vOrigin, currentFrameInfo.LocalTracking.HeadPosition);
                double groundHeight;
                if (session.TryGetApproxHeightGround(viewOrig, vInObjCoords.getVec2(), out groundHeight))
                {
                    // Vertical offset that moves the origin to ground height plus eye height, with
                    // eye height multiplied by VrScale and converted from metres to world Z units.
                    double groundHeightLocal = groundHeight + session.Transform.getWorldFromMetricZLen(session.Main.ViewingSettings.EyeHeight * currentFrameInfo.VrScale) - viewOrig.vOrigin.Z;
                    currentFrameInfo.ApplyOffset(viewOrig, new DVector3(0, 0, groundHeightLocal));
                }
            }

            // The active tool gets the input first; when it reports the input handled, picking is
            // skipped and hasShotRay is cleared, so a later Held or Released does not reach the
            // main button handlers.
            if(activeVrTool.HandleUserInput(viewOrig, currentFrameInfo))
            { // done
                hasShotRay = false;
            }
            else if(showControllerDirection)
            { // terrain "picking"
                if(currentFrameInfo.PointerButton != VRPointerButtonMode.None && currentFrameInfo.RightHandTracked)
                {
                    // The picking ray starts at the right hand and reaches zFar along the hand's
                    // direction, converted to world coordinates.
                    var vInObjCoords = session.Transform.getWorldFromLocal(viewOrig.vOrigin, new Ray(currentFrameInfo.LocalTracking.RightHandPosition, viewOrig.zFar * currentFrameInfo.GetRightHandDirection()));

                    if (currentFrameInfo.PointerButton == VRPointerButtonMode.Pressed)
                    {
                        session.UserInput.MainButtonDown(vInObjCoords);
                        hasShotRay = true;
                    }
                    else if (hasShotRay && currentFrameInfo.PointerButton == VRPointerButtonMode.Held)
                        session.UserInput.MainButtonHeld(vInObjCoords);
                    else if (hasShotRay && currentFrameInfo.PointerButton == VRPointerButtonMode.Released)
                        session.UserInput.MainButtonUp(vInObjCoords);
                }
            }

            // MultiUser
            if(session.Client != null)
            {
                // Written by reference straight into the client's own user state, so nothing needs
                // to be copied back.
                ref var mu = ref session.Client.User.State;
                // Hands use the ReallyTracked flags rather than the Tracked flags, and the head
                // position sent is the mid-eye position, not HeadPosition.
                mu.Head.Flags = currentFrameInfo.HeadTracked ? UserObjectFlags.Pose | UserObjectFlags._Reserved1 : 0;
                mu.Head.Position = session.Transform.getWorldFromLocal(viewOrig.vOrigin, currentFrameInfo.LocalTracking.MidEyePosition);
                mu.Head.Orientation = Quaternion.CreateFromRotationMatrix(currentFrameInfo.LocalTracking.HeadOrientation);

                mu.LeftHand.Flags = currentFrameInfo.LeftHandReallyTracked ? UserObjectFlags.Pose | UserObjectFlags._Reserved1 : 0;
                mu.LeftHand.Position = session.Transform.getWorldFromLocal(viewOrig.vOrigin, currentFrameInfo.LocalTracking.LeftHandPosition);
                mu.LeftHand.Orientation = Quaternion.CreateFromRotationMatrix(currentFrameInfo.LocalTracking.LeftHandOrientation);
                
                mu.RightHand.Flags = currentFrameInfo.RightHandReallyTracked ? UserObjectFlags.Pose | UserObjectFlags._Reserved1 : 0;
                if(showControllerDirection)
                    mu.RightHand.Flags |= UserObjectFlags.ShowDirection;
                mu.RightHand.Position = session.Transform.getWorldFromLocal(viewOrig.vOrigin, currentFrameInfo.LocalTracking.RightHandPosition);
                mu.RightHand.Orientation = Quaternion.CreateFromRotationMatrix(currentFrameInfo.LocalTracking.RightHandOrientation);

                mu.VrScale = session.Prop.OculusWorldScale;
                mu.Exaggeration = session.Transform.Exaggeration;
            }
        }

        /// <summary>
        /// Must run before drawing: it computes the original view's frustum, then fills view 0 from
        /// head tracking and copies it to every other eye view.
        /// </summary>
        protected void InitViewDataForVr(ViewSettings viewOrig)
        {
            viewOrig.updateViewmatrix(0, 0, 0, 0); // frustum required

            var viewVr = viewsVr[0];
            viewVr.FieldOfView = FieldOfView;
            viewVr.vOrigin = viewOrig.vOrigin; // attention vOrigin is a reference -> needs to be set before auto size update!
            
            // Look and up are the +Z and +Y axes rotated by the head orientation.
            viewVr.vLook = Vector3.TransformNormal(new Vector3(0, 0, 1), currentFrameInfo.LocalTracking.HeadOrientation);
            viewVr.vUp = Vector3.TransformNormal(new Vector3(0, 1, 0), currentFrameInfo.LocalTracking.HeadOrientation);
            
            viewVr.vHead = currentFrameInfo.LocalTracking.HeadPosition;
            viewVr.vEye = viewVr.vHead;
            // Near and far planes are widened to cover VR scale: with VrScale 2, zNear is at most
            // 0.2 and zFar at least 20.
            viewVr.zNear = Math.Min(viewOrig.zNear, currentFrameInfo.VrScale * 0.1f);
            viewVr.zFar = Math.Max(viewOrig.zFar, currentFrameInfo.VrScale * 10f);

            float maxEyeLen = 0;
            for (int a = 0; a < currentFrameInfo.LocalTracking.ViewPositions.Length; a++)
                maxEyeLen = Math.Max(maxEyeLen, currentFrameInfo.LocalTracking.ViewPositions[a].Length());
            // Adds the largest eye offset from the head so the far plane of the central head view
            // still covers each eye's view.
            viewVr.zFar += maxEyeLen; // frustum required -> set this now as the above vHead already describes the central eye position

            // The label plan is read once here and applied to view 0; the copy loop below passes
            // it on to the other views.
            session.GetUpdateLabelPlan(out bool updateBillboardLabelMinTexelSize, out bool updateBillboardedLabelsLayout);
            viewVr.UpdateRenderingOptions(session.Prop, session.ShadowMaps, updateBillboardLabelMinTexelSize, updateBillboardedLabelsLayout);
            if(session.Prop.Viewshed)
                session.Viewsheds.UpdateShaderData(viewVr.vOrigin);

            // if we want to optimize this, we could call it "per eye" (by adding another index to viewsVr) instead of for all eyes...
            // But first check if Oculus really needs 2048x1024 per eye or if only performs DrawPrep once instead of twice and 2048x2048 would be fine too.
            for (int a = 1; a < viewsVr.Length; a++)
                viewsVr[a].SetValuesFrom(viewVr, true);
        }


        private Helpers.Rendering.ViewSettings tmpView;
        private Matrix4x4 mirrorArrowMatrix;
        private InstanceMatrix mirrorScaleLabelMatrix;

        /// <summary>
        /// Draws each tracked hand as its controller model when one is loaded, or else as a small
        /// sphere (yellow left, blue right, radius VrScale / 200). It then adds the active tool,
        /// direction lines and the scale label.
        /// </summary>
        protected void DrawControllerHints(ViewSettings viewVr, ID3D11DeviceContext context)
        {
            InstanceMatrix controllerMatrix;
            Matrix4x4 modelMatrix;
            if(currentFrameInfo.LeftHandTracked)
            { /// left hand / controller
                if (modelLeft != null && modelLeft.IsReady)
                {
                    // Order: the model's own correction matrix, then grip orientation, VR scale
                    // and finally the grip position, so the model follows the hand at the current
                    // world scale.
                    modelMatrix = modelLeftMatrix * currentFrameInfo.LocalTracking.LeftHandGripOrientation * Matrix4x4.CreateScale(currentFrameInfo.VrScale) * Matrix4x4.CreateTranslation(currentFrameInfo.LocalTracking.LeftHandGripPosition);
                    InstanceMatrix.Create(modelMatrix, out controllerMatrix);
                    // Controller models ignore clip planes, shadows and viewsheds, and the effect
                    // mode is passed through Inverse with the model's mirror setting.
                    modelLeft.Draw(viewVr, context, EffectModeHelpers.Inverse(EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoClipPlanes(viewVr.EffectMode)), modelLeftMatrixIsMirror), controllerMatrix);
                }
                else
                {
                    controllerHintMaterial.AlbedoFactor = Color3Ex.Yellow3;
                    session.Content.DrawPoint(viewVr, context, PointType.Sphere, EffectModeHelpers.NoShadowOrViewshed(viewVr.EffectMode), currentFrameInfo.LocalTracking.LeftHandGripPosition, currentFrameInfo.VrScale / 200, controllerHintMaterial);
                }

                // The active tool is drawn only while the left hand is tracked.
                activeVrTool.Render(viewVr, context, currentFrameInfo);
            }
            if(currentFrameInfo.RightHandTracked)
            { /// right hand / controller
                if(modelRight != null && modelRight.IsReady)
                {
                    modelMatrix = modelRightMatrix * currentFrameInfo.LocalTracking.RightHandGripOrientation * Matrix4x4.CreateScale(currentFrameInfo.VrScale) * Matrix4x4.CreateTranslation(currentFrameInfo.LocalTracking.RightHandGripPosition);
                    InstanceMatrix.Create(modelMatrix, out controllerMatrix);
                    modelRight.Draw(viewVr, context, EffectModeHelpers.Inverse(EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoClipPlanes(viewVr.EffectMode)), modelRightMatrixIsMirror), controllerMatrix);
                }
                else
                {
                    controllerHintMaterial.AlbedoFactor = Color3Ex.Blue3;
                    session.Content.DrawPoint(viewVr, context, PointType.Sphere, EffectModeHelpers.NoShadowOrViewshed(viewVr.EffectMode), currentFrameInfo.LocalTracking.RightHandGripPosition, currentFrameInfo.VrScale / 200, controllerHintMaterial);
                }
            }

            if(currentFrameInfo.RightHandTracked)
            {
                if (isFlying)
                { // red direction line
                    // Builds a rotation about the cross product of flightDirection and -Z by the
                    // negated angle between them, which turns the -Z axis onto flightDirection;
                    // the line is then scaled to zFar and placed at the right hand.
                    var alpha = (float)MiscHelpers.AcosSafe(Vector3.Dot(flightDirection, new Vector3(0, 0, -1)));
                    InstanceMatrix controllerMatrix1;

                    modelMatrix = Matrix4x4.CreateFromAxisAngle(Vector3.Cross(flightDirection, new Vector3(0, 0, -1)).NormalizedSafe(), -alpha) * Matrix4x4.CreateScale(viewVr.zFar) * Matrix4x4.CreateTranslation(currentFrameInfo.LocalTracking.RightHandPosition);
                    InstanceMatrix.Create(modelMatrix, out controllerMatrix1);

                    controllerHintMaterial.AlbedoFactor = Color3Ex.Red3;
                    session.Content.DrawLineSimple(viewVr, context, controllerMatrix1, controllerHintMaterial);
                }
                if (showControllerDirection || activeVrTool.ShowRightHandDirection)
                {
                    // Skipped only when the flight line would lie exactly on the pointing line;
                    // white when showControllerDirection is set, magenta when only the tool asks
                    // for it.
                    if (!isFlying || flightDirection != currentFrameInfo.GetRightHandDirection())
                    { // white or magenta direction line
                        modelMatrix = currentFrameInfo.LocalTracking.RightHandOrientation * Matrix4x4.CreateScale(viewVr.zFar) * Matrix4x4.CreateTranslation(currentFrameInfo.LocalTracking.RightHandPosition);
                        InstanceMatrix.Create(modelMatrix, out controllerMatrix);
                        controllerHintMaterial.AlbedoFactor = showControllerDirection ? Color3Ex.White3 : Color3Ex.Magenta3;
                        session.Content.DrawLineSimple(viewVr, context, controllerMatrix, controllerHintMaterial);
                    }
                }
            }

            // The scale label is drawn only when the left hand is tracked and the active tool
            // wants it.
            if (currentFrameInfo.LeftHandTracked && activeVrTool.ShowScaleLabel)
                vrScaleLabel.Render(viewVr, context, currentFrameInfo);
        }

        private QUARONEX.LibViewer.View3D.Effects.MaterialShaderData controllerHintMaterial;
        protected bool temporarilyDisableSkyBox = false;
        private bool temporarilyDisabledSkyBox = false;

        /// <summary>
        /// The status label texture and its key are cached and rebuilt only when the message text
        /// changes, so an unchanged message reuses the same texture each frame.
        /// </summary>
        TextLabelTextureKey statusMessageTextureKey;
        LibGo.Helpers.SharedUsage<LabelTexture> statusMessageTexture;
        private string lastMessage;
        private QUARONEX.LibViewer.View3D.Effects.MaterialShaderData statusMessageMaterial;
        
        protected void DrawStatusMessages(ViewSettings viewVr, ID3D11DeviceContext context)
        {
            string currentMessage = session.View3DForm.GetCurrentMessage();
            if (currentMessage != null)
            {
                SymbolCacheInstance scInstance = SymbolCacheInstance.DefaultSymbolCacheInstance;

                if (statusMessageTexture == null || currentMessage != lastMessage)
                {
                    // Releases the old shared texture before asking the pool for a new one for the
                    // new text.
                    MiscHelpers.Dispose(ref statusMessageTexture);
                    statusMessageTextureKey = new TextLabelTextureKey(currentMessage, Labeling.Default, System.Drawing.Color.Black, System.Drawing.Color.White, 4 * GuiHelpers.DisplayDpi);
                    statusMessageTexture = session.Content.LabelTexturesPool.GetTextureLabel(statusMessageTextureKey, scInstance);
                    lastMessage = currentMessage;

                }

                Vector3 vLook = currentFrameInfo.GetHeadLookDirection();
                Vector3 vPos = currentFrameInfo.LocalTracking.HeadPosition;
                // Depth testing is turned off so the message is never hidden by scene geometry;
                // the finally block turns it back on even if drawing throws.
                context.OMSetDepthStencilState(session.Content.DisabledDepthState);
                try
                {
                    var shd = session.Content.SharedShaderParameters;
                    shd.SetWorldMatrixToIdentity(context);
                    shd.Material.SetValue(context, statusMessageMaterial);
                    // Placed 0.4 * VrScale in front of the head along the look direction and sized
                    // by VrScale, so it keeps the same apparent size at any world scale.
                    session.Content.DrawLabel(scInstance, viewVr, EffectModeHelpers.WithAlphaBlending(viewVr.EffectMode), context, statusMessageTextureKey, statusMessageTexture.Resource, vPos - 0.4f * vLook * currentFrameInfo.VrScale, currentFrameInfo.VrScale * 0.00085f, 0, Vector3.Zero);
                }
                finally
                {
                    context.OMSetDepthStencilState(session.Content.EnabledDepthState);
                }
            }
        }

        private VRArrowRenderer vrArrowRenderer;
        private VRScaleLabel vrScaleLabel;

        protected Helpers.Rendering.ViewSettings[] viewsVr;

        /// <summary>
        /// Draws the heading arrow and scale label into the mirror view through a fixed top-down
        /// view that is built on first use and then reused.
        /// </summary>
        protected void DrawLookDirectionOnMirrorTexture(Vector3 vLook, ID3D11DeviceContext context)
        {
            if(tmpView == null)
            {
                tmpView = new ViewSettings(session.Content, session.Transform, VPType.vpZ, false, session.Prop.RenderOptions, session.Streaming)
                {
                    vOrigin = DVector3.Zero, // vLook, vRight, vUp are global vectors!
                    vHead = Vector3.Zero, //vHead, vEye are local vectors
                    vEye = Vector3.Zero, // vHead, vEye are local vectors
                    vLook = Vector3.UnitZ,
                    vRight = Vector3.UnitX,
                    vUp = Vector3.UnitY,
                    viewportScale = 1,
                };
                tmpView.SetEffectMode(EffectMode.Light);
                // A square Z-only viewport of 150 pixels times the DPI factor, covering -60 to 60
                // in both directions.
                tmpView.initViewport(ViewportMode.onlyZViewport, (int)(GuiHelpers.DpiScaling*150), (int)(GuiHelpers.DpiScaling*150), 0, 0, -60, 60, -1);
            }
            tmpView.setActiveLight(context);

            var vAngleXZ = -vLook;
            var vAngleXZ1 = vAngleXZ.ReplacedZ(0).NormalizedSafe();
            // The angle between the flattened, negated look vector and +Y, with the sign set by X;
            // e.g. vLook (-1, 0, 0) gives (1, 0, 0), an acos of π/2 and, after the sign flip, a Z
            // rotation of +π/2.
            var angle1 = -(float)MiscHelpers.AcosSafe(Vector3.Dot(vAngleXZ1, new Vector3(0, 1, 0)));
            if (vAngleXZ1.X > 0)
                angle1 *= -1;

            var orientMatrix = Matrix4x4.CreateRotationZ(angle1) * mirrorArrowMatrix;

            InstanceMatrix.Create(orientMatrix, out var controllerMatrix);
            vrArrowRenderer.RenderArrow(tmpView, context, controllerMatrix);
            vrScaleLabel.Render(tmpView, context, mirrorScaleLabelMatrix);
        }

        #endregion

        public void CheckResources()
        {
            // Only the active tool is asked to check its resources.
            activeVrTool.CheckResources();
        }
        public void Dispose()
        { // As long as we are using Dispose(bool disposing) i.e. we're expecting our deriving classes to access it, we must *not* set our Dispose function to sealed
            Dispose(true);// we could say this is still needed even if this method would be overwritten (as long as it is still called by the deriving classes)
            GC.SuppressFinalize(this);// We don't need to finalize our disposable subtasks as we are already implementing IDisposable, so mark it as not needed.
        }
        /// <summary>
        /// Disposes every tool, empties the list, then releases the renderers, both controller
        /// models and the status texture.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            { // Dispose any disposable member variables here, NOT those that shouldn't be disposed like externally provided things etc...
                foreach (VRTool vrTool in vrTools)
                    vrTool.Dispose();
                vrTools.Clear();

                MiscHelpers.Dispose(ref vrScaleLabel);
                MiscHelpers.Dispose(ref vrArrowRenderer);
                MiscHelpers.Dispose(ref modelLeft);
                MiscHelpers.Dispose(ref modelRight);
                MiscHelpers.Dispose(ref statusMessageTexture);
            }
        }
    }
}
