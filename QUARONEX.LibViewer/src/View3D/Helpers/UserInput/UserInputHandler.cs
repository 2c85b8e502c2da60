/*
 * Turns WinForms mouse, keyboard and touch gesture input in the 3D viewport into button-state
 * flags, active-tool callbacks and session setting changes. On mouse-down it records the viewport
 * under the pointer and which button is held. A middle or right drag starts only when a pick ray
 * hits something, except right in first-person mode; left button events become world rays passed
 * to the active tool through MainButtonDown, MainButtonHeld and MainButtonUp. Key presses run
 * through a chain: movement keys set the render loop flag, other bindings toggle session settings,
 * and keys still unhandled go to the tool, then digit animation shortcuts, then map commands.
 * Picking compares the hit distances of the DEM mosaic and the rendered layer nodes, and raster
 * lookups keep the raster items whose projected extent contains the hit point.
 */
using System.Linq;

using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

using Keys = System.Windows.Forms.Keys;

using SysMouse = System.Windows.Forms.Cursor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.View3D.Helpers.UserInput
{
	/// <summary>
	/// Handles the keyboard and mouse controls in the viewport
	/// </summary>
	public sealed partial class UserInputHandler : IDisposable
	{
		#region ViewProperties

		/// <summary>
		/// Default movement speed
		/// </summary>
		public const float DefaultMoveSpeed = 100f;

		/// <summary>
		/// Default turning speed
		/// </summary>
		public const float DefaultTurnSpeed = 100f;

		#endregion ViewProperties

		private enum ObjMoveMode
		{
			None,
			OnObjects,
			OnPlane,
			Rotate,
			Scale
		}

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="UserInputHandler"/> class.
		/// </summary>
		/// <param name="session">The 3D view session.</param>
		public UserInputHandler(View3DSession session)
		{
			this.session = session;
			KeyControls = session.Main.View3dExtension.KeyControls;
			// createController must run before anything touches navi3D; it leaves navi3D null when
			// neither controller can be built.
			createController();
			// The gesture helper is bound to the viewer's window handle, so session.Viewer must
			// already exist when this handler is constructed.
			gestures = new Gestures(viewer.Handle);
			// Assigned straight to the field, so the configured value skips the TurnSpeed setter's
			// clamp to 1.
			turnSpeed = session.Config.TurnSpeed;
		}

		/// <summary>
		/// Tries an XInputController first and falls back to a Mouse3DController. Constructor
		/// exceptions are swallowed, so a missing device leaves navi3D null and the handler works
		/// without one. disposeController runs first, so a repeated call from SetSettings releases
		/// the previous controller before replacing it.
		/// </summary>
		private void createController()
		{
			disposeController();

			try
			{
				navi3D = new XInputController(session);
			}
			catch { }

			// The 3D mouse is tried only when the XInput controller could not be created.
			if (navi3D == null)
			{
				try
				{
					navi3D = new Mouse3DController(session);
				}
				catch { }
			}

			if (navi3D != null)
				navi3D.StateChangedEvent += navi3D_MoveEvent;
		}

		/// <summary>
		/// Unsubscribes before disposing and then nulls the field, so calling it again, or with no
		/// controller, does nothing.
		/// </summary>
		private void disposeController()
		{
			if (navi3D != null)
			{
				navi3D.StateChangedEvent -= navi3D_MoveEvent;
				navi3D.Dispose();
				navi3D = null;
			}
		}

		/// <summary>
		/// Any controller state change turns on the render loop flag and requests a frame; when the
		/// flag is already set, no extra request is made.
		/// </summary>
		private void navi3D_MoveEvent(IInputController navi)
		{
			if (!renderLoop)
			{
				renderLoop = true;
				viewer.RequestRender();
			}
		}
		#endregion Constructor

		#region Properties

		// Owning 3D view session
		private readonly View3DSession session;

		/// <summary>
		/// Both accessors read through the session each time, so they follow whatever viewer and
		/// viewport set the session currently holds.
		/// </summary>
		private ViewerControl viewer => session.Viewer;

		private ViewportManager view => session.Views;

		// Keyboard control keys
		private readonly KeyboardState keyStates = new KeyboardState();

		public KeyControls KeyControls { get; }

		// If left mouse button is down
		public bool LeftMousing { get; private set; }

		// If right mouse button is down
		public bool RightMousing { get; private set; }

		// If middle mouse button is down
		public bool MiddleMousing { get; private set; }

		// If camera moved between mouse down/up events
		public bool CamWasMoved { get; private set; }

		// If camera movement is in progress
		public bool CamMoveInProgress { get; private set; }

		private readonly Gestures gestures;
		private IInputController navi3D;

		/// <summary>
		/// True between StartRectangleSelection and StopRectangleSelection; while it is set,
		/// left-button moves in OnMouseMove redraw the rubber-band frame instead of reaching the
		/// tool.
		/// </summary>
		private bool selectionInProgress;

		// Point, where selection rectangle begins
		private Point ptOriginal;

		// Current selection rectangle
		private Rectangle rcta;

		private Point lastGestureRotationCenter;

		/// <summary>
		/// Filled by the approximate pick made on middle or right button down, so it holds the hit
		/// under the cursor when that drag began.
		/// </summary>
		private IntersectInformation pickInfo;

		private IntersectInformation? gesturePickInfo;

		// If mouse button up event should be called after mouse button down event.
		// If mouse button down event is called from another class, mouse button up event is not called in this class
		private bool handleMainButtonUp;

		// Stores last mouse position
		private Point ptLastMousePosit;

		// Elapsed time
		private float elapsedTime;

		/// <summary>
		/// Is Render loop is active
		/// </summary>
		private bool renderLoop;

		/// <summary>
		/// Is Render rendering in a loop
		/// </summary>
		public bool RenderLoop =>
			renderLoop ||
			session.Viewer.IsAnimating ||
			session.Viewer.IsRecording ||
			VRSystemHelpers.IsVR(session.RenderOutput.StereoTechnique) ||
			session.Client != null;

		/// <summary>
		/// If there is pending movement with some control, uses mouse or keyboard, etc
		/// </summary>
		public bool Moving => renderLoop || CamWasMoved || session.Streaming.IsStreaming || session.Viewer.IsAnimating ||
			session.Viewer.IsRecording || VRSystemHelpers.IsVR(session.RenderOutput.StereoTechnique) || session.Client != null ||
			(session.Main.ActiveTool?.IsMovingObject(viewer) ?? false);

		/// <summary>
		/// Index of the viewport under the last press or hover. 3 is what whichViewport returns
		/// when none of viewports 0–2 contains the point, and it is the only viewport where picking
		/// and the non-first-person right drag are allowed.
		/// </summary>
		private int activeVp = 3;

		public int ActiveVp => activeVp;

		private float viewportScaleStep = 0.05f;

		// Zoom state
		private Point oldMouseZoomPos;
		private DVector3 oldZoomPos;
		private Vector3 oldZoomDir;
		private DVector3 zoomPos;
		private Vector3 zoomDir;
		private float zoomDist;

		#endregion Properties

		#region Control Properties

		/// <summary>
		/// Move speed. Defines the speed of movement on surface and altitude.
		/// </summary>
		private float moveSpeed = DefaultMoveSpeed;
		/// <summary>
		/// The setter clamps low values: 0, a negative value or exactly 0.001 all end up stored as
		/// MinMoveSpeed.
		/// </summary>
		public float MoveSpeed
		{
			get { return moveSpeed; }
			set
			{
				if (value <= MinMoveSpeed)
					value = MinMoveSpeed;
				moveSpeed = value;
			}
		}

		/// <summary>
		/// Turning speed. Defines speed of turn left, right, down, up
		/// </summary>
		private float turnSpeed = DefaultTurnSpeed;
		/// <summary>
		/// The setter clamps to at least 1, so 0.5 is stored as 1.
		/// </summary>
		public float TurnSpeed
		{
			get { return turnSpeed; }
			set
			{
				if (value <= 1f)
					value = 1f;
				turnSpeed = value;
			}
		}

		private const float MinMoveSpeed = 0.001f;

		/// <summary>
		/// Gates hiding the cursor when a middle drag, or a first-person right drag, starts.
		/// </summary>
		private bool useHiddenCursor = true;

		/// <summary>
		/// Applies both speeds through their clamping setters, then rebuilds the navigation
		/// controller.
		/// </summary>
		public void SetSettings(float moveSpeed, float turnSpeed)
		{
			MoveSpeed = moveSpeed;
			TurnSpeed = turnSpeed;
			createController();
		}

		#endregion Control Properties

		#region Mouse Events

		#region Mouse

		/// <summary>
		/// Focus is taken so that the following keyboard events reach the viewer. ptLastMousePosit
		/// is stored in screen coordinates from Cursor.Position, not in the client coordinates of
		/// e.Location.
		/// </summary>
		public void OnMouseDown(MouseEventArgs e)
		{
			viewer.Focus();
			ptLastMousePosit = SysMouse.Position;
			// activeVp is updated on every press before any branch, so the left-button ray below
			// is built in the viewport that was clicked.
			activeVp = whichViewport(e.Location);

			if (e.Button == System.Windows.Forms.MouseButtons.Middle)
			{
				// A middle drag starts only when no other button is held, the click is in viewport
				// 3 and the approximate pick hits something; clicking on empty space leaves
				// MiddleMousing false and stores the miss in pickInfo.
				if (!RightMousing && !LeftMousing && activeVp == 3 && (getObjectAt(e.Location, IntersectMode.Approx, out _, out pickInfo) != null))
				{
					MiddleMousing = true;
					CamWasMoved = false;

					if (useHiddenCursor && viewer.showCursor)
					{
						viewer.HideCursor();
					}
				}
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				if (!LeftMousing && !MiddleMousing)
				{
					// In first-person mode the right drag starts wherever the click lands;
					// otherwise it needs a pick hit in viewport 3, just like the middle button.
					if (session.Config.FirstPersonMode)
					{
						RightMousing = true;
						CamWasMoved = false;

						if (useHiddenCursor && viewer.showCursor)
						{
							viewer.HideCursor();
						}
					}
					else
					{
						if (activeVp == 3 && (getObjectAt(e.Location, IntersectMode.Approx, out _, out pickInfo) != null))
						{
							RightMousing = true;
							CamWasMoved = false;
						}
					}
				}
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// The left button is always tracked. The click becomes a world ray built from the
				// viewport's local ray and its origin.
				LeftMousing = true;
				var ray = session.Transform.getWorldFromLocal(view[activeVp].vOrigin, view[activeVp].GetRay(e.Location.X, e.Location.Y));
				MainButtonDown(ray, e.Location);
			}
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Middle)
			{
				// Only a middle drag this handler started is ended here. CamWasMoved is kept while
				// the right button is still down, so the later right release can still tell
				// whether the camera moved.
				if (MiddleMousing)
				{
					MiddleMousing = false;
					if (!RightMousing)
						CamWasMoved = false;
					viewer.RequestRender();
					return;
				}
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				// RightMousing is cleared on every right release. With no middle drag and no
				// camera movement, the release counts as a click and goes to the tool: a right
				// click without dragging leaves CamWasMoved false and calls OnSecondaryButtonUp.
				RightMousing = false;

				if (!MiddleMousing)
				{
					if (!CamWasMoved)
					{
						session.Main.ActiveTool?.OnSecondaryButtonUp(viewer);
					}

					CamWasMoved = false;
				}

				viewer.RequestRender();
				return;
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// activeVp still holds the viewport chosen at mouse down, because hover updates
				// happen only with no button pressed, so the release ray uses the same viewport
				// even if the pointer has left it.
				LeftMousing = false;

				var ray = session.Transform.getWorldFromLocal(view[activeVp].vOrigin, view[activeVp].GetRay(e.Location.X, e.Location.Y));
				MainButtonUp(ray, e.Location);
			}
		}

		/// <summary>
		/// Public so other classes can route a press here. handleMainButtonUp stays false while the
		/// tool runs and becomes true only afterwards, so MainButtonUp forwards only after a
		/// completed MainButtonDown. selectionInProgress is reset first, so the tool may start a
		/// rectangle selection from inside OnMainButtonDown. If the tool throws, the flag stays
		/// false and the matching release is dropped.
		/// </summary>
		public void MainButtonDown(in DRay ray, in Point? mousePos = null)
		{
			handleMainButtonUp = false;
			selectionInProgress = false;

			session.Main.ActiveTool?.OnMainButtonDown(viewer, ray, mousePos);

			handleMainButtonUp = true;
		}

		/// <summary>
		/// The zero-size rectangle makes the first erase in OnMouseMove draw nothing, since
		/// DrawReversibleRectangle skips empty frames.
		/// </summary>
		public void StartRectangleSelection(in Point mousePos)
		{
			selectionInProgress = true;
			ptOriginal = mousePos;
			rcta.Width = 0;
			rcta.Height = 0;
		}

		/// <summary>
		/// Drawing the same reversible frame a second time restores the pixels, so this call erases
		/// the last rubber band before the state is cleared; it does nothing when no selection is
		/// running.
		/// </summary>
		public void StopRectangleSelection()
		{
			if (selectionInProgress)
			{
				selectionInProgress = false;
				DrawReversibleRectangle(rcta);
				ptOriginal = default;
				rcta = default;
			}
		}

		public void MainButtonHeld(in DRay ray, in Point? mousePos = null)
		{
			session.Main.ActiveTool?.OnMainButtonHeld(viewer, ray, mousePos);
		}

		/// <summary>
		/// Forwards at most once per press: the flag is cleared, so a second release without a new
		/// press is ignored.
		/// </summary>
		public void MainButtonUp(in DRay ray, in Point? mousePos = null)
		{
			if (handleMainButtonUp)
			{
				session.Main.ActiveTool?.OnMainButtonUp(viewer, ray, mousePos);
				handleMainButtonUp = false;
			}
		}

		/// <summary>
		/// Gathers the rasters of the given layer. When the picked part is a SurfaceDrawable it
		/// adds the rasters behind each texture: a raster texture counts when it has no RPC
		/// parameters or its layer uses RPC, and a rendered texture counts through its wrapped
		/// layer states. The candidates whose projected extent contains the hit are collected in a
		/// UniqueList and copied into a plain List.
		/// </summary>
		public static List<IManagedRasterLevelsItem> GetPickedRasterItems(RasterLayer rl, in IntersectInformation pickInfo, out DPoint pnt)
		{
			MapViewerManager map = rl.Main;
			DVector3 vec3 = pickInfo.isec;
			pnt = new DPoint(vec3, map.SpatialReference);
			// Only the X and Y of the hit are tested against the extents; the height is dropped.
			DVector2 vec = vec3.getVec2();

			List<IManagedRasterLevelsItem> allRasters = new List<IManagedRasterLevelsItem>();

			allRasters.AddRange(map.GetRasters(rl, null));

			if (pickInfo.pickedPart is SurfaceDrawable surfDrw)
			{
				foreach (TextureDrawable txDrw in surfDrw.GetTextures())
				{
					if (txDrw is RasterTextureDrawable rd)
					{
						if (rd.RpcParameters == null || rd.RasterLayer.UseRpc)
							allRasters.AddRange(map.GetRasters(rd.RasterLayer, null));
					}
					else if (txDrw is RenderedTextureDrawable rtd)
					{
						allRasters.AddRange(map.GetRasters(rtd.WrappedLayerTextureStates));
					}
				}
			}

			UniqueList<IManagedRasterLevelsItem> pickedRis = new UniqueList<IManagedRasterLevelsItem>();

			foreach (IManagedRasterLevelsItem ri in allRasters)
			{
				if (ri.ProjectedExtent.isPointInside(ref vec))
					pickedRis.Add(ri);
			}

			List<IManagedRasterLevelsItem> pickedRasters = new List<IManagedRasterLevelsItem>();
			pickedRasters.AddRange(pickedRis);

			return pickedRasters;
		}

		public void OnMouseDoubleClick(MouseEventArgs e)
		{
            // Only left double clicks are forwarded to the tool.
            if (e.Button == MouseButtons.Left)
            {
				session.Main.ActiveTool?.OnMainButtonDoubleClick(viewer);
			}
        }

        #endregion Mouse

        /// <summary>
        /// Keeps the heading but levels the camera: forward is flattened to the horizontal plane,
        /// up becomes +Z, the view matrix is rebuilt with zero offsets and the result is saved as
        /// the current view.
        /// </summary>
        private void setViewHorizontal()
		{
			getForwardUpVector(true, out var vForward, out var vUp);

			view[3].vLook = -vForward;
			view[3].vUp = vUp;
			view[3].updateViewmatrix(0, 0, 0.0f, 0.0f);
			view.saveCurrentView();
		}

		/// <summary>
		/// Builds a two-point flight from the current cockpit to the same position and pitch with
		/// yaw 0. Duration is the shorter turn angle over 180: yaw 270 gives 90/180 = 0.5, yaw 90
		/// also gives 0.5 and yaw 180 gives 1. A yaw of exactly 0 returns without animating.
		/// </summary>
		private void runAlignViewNorthAnimation()
		{
			FlightPoint[] flightPoints = new FlightPoint[2];

			flightPoints[0] = session.Viewer.GetCurrentCockpit(0);

			var ayaw = (float)flightPoints[0].Yaw;

			if (ayaw == 0)
				return;

			var time = (ayaw > 180 ? 360 - ayaw : ayaw) / 180;

			flightPoints[1] = new FlightPoint()
			{
				PositionX = flightPoints[0].PositionX,
				PositionY = flightPoints[0].PositionY,
				Height = flightPoints[0].Height,
				AboveGround = false,
				Pitch = flightPoints[0].Pitch,
				Yaw = 0,
				Time = time,
				UsePixelFieldOfView = false,
				FieldOfView = flightPoints[0].FieldOfView,
				PixelFieldOfView = 45
			};

			FlightLineInterpolation inter = new FlightLineInterpolation(flightPoints, true);

			var animator = new QUARONEX.LibViewer.View3D.Animation.FlightAnimator(
				session,
				new FlightAnimationSettings(),
				null,
				inter,
				true,
				true,
				false,
				false,
				false
			);

			animator.StartAnimation();

			// In VR the animator is advanced with UpdateWorld using the computed duration before
			// the frame is requested.
			if (VRSystemHelpers.IsVR(session.Prop.StereoTechnique))
			{
				animator.UpdateWorld(time);
			}
			session.Viewer.RequestRender();
		}

		#region Keyboard
		/// <summary>
		/// Handles a key press in the viewport.
		/// </summary>
		/// <param name="e">Key event data.</param>
		public void OnKeyDown(KeyEventArgs e)
		{
			// An event already handled upstream is ignored entirely, including the tool and
			// fallback steps below.
			if (e.Handled)
				return;

			var key = e.KeyCode;
			var key2 = e.GetPressedKeyCode();

			// Movement bindings are matched against KeyCode, the other bindings against
			// GetPressedKeyCode's value. These keys move nothing here: they set the render loop
			// flag and request a frame, and the event counts as handled even when the loop was
			// already running.
			if (KeyControls.MoveForward.WasPressed(key) ||
				KeyControls.MoveBackward.WasPressed(key) ||
				KeyControls.MoveUp.WasPressed(key) ||
				KeyControls.MoveDown.WasPressed(key) ||
				KeyControls.MoveLeft.WasPressed(key) ||
				KeyControls.MoveRight.WasPressed(key) ||
				KeyControls.MoveForwardHorizontal.WasPressed(key) ||
				KeyControls.MoveBackwardHorizontal.WasPressed(key) ||
				KeyControls.MoveUpVertical.WasPressed(key) ||
				KeyControls.MoveDownVertical.WasPressed(key) ||
				KeyControls.TurnLeft.WasPressed(key) ||
				KeyControls.TurnRight.WasPressed(key) ||
				KeyControls.PitchUp.WasPressed(key) ||
				KeyControls.PitchDown.WasPressed(key) ||
				KeyControls.RenderingLoop.WasPressed(key))
			{
				if (!renderLoop)
				{
					renderLoop = true;
					viewer.RequestRender();
				}
				e.Handled = true;
			}
			else if (KeyControls.ToggleControlMode.WasPressed(key2))
			{
				session.Config.FirstPersonMode = !session.Config.FirstPersonMode;
				session.View3DForm.SetFirstPersonButton();
				e.Handled = true;
			}
			else if (KeyControls.ToggleSelectedObjects.WasPressed(key2))
			{
				session.Selection.ToggleSelected(session.Viewer);
				e.Handled = true;
			}
			else if (KeyControls.ActivateSelectedObjects.WasPressed(key2))
			{
				session.Selection.CheckSelected(session.Viewer, true);
				e.Handled = true;
			}
			else if (KeyControls.DeactivateSelectedObjects.WasPressed(key2))
			{
				session.Selection.CheckSelected(session.Viewer, false);
				e.Handled = true;
			}
			else if (KeyControls.ToggleSelectedTexture.WasPressed(key2))
			{
				session.Selection.ToggleSelectedTexture(session.Viewer);
				e.Handled = true;
			}
			else if (KeyControls.ActivateSelectedTexture.WasPressed(key2))
			{
				session.Selection.CheckSelectedTexture(session.Viewer, true);
				e.Handled = true;
			}
			else if (KeyControls.DeactivateSelectedTexture.WasPressed(key2))
			{
				session.Selection.CheckSelectedTexture(session.Viewer, false);
				e.Handled = true;
			}
			else if (KeyControls.ToggleLighting.WasPressed(key2))
			{
				session.Extension.DemProps.Shading = !session.Extension.DemProps.Shading;
				session.Extension.OnDemPropsChanged();
				session.View3DForm.OnMainStatesChanged();
				session.Main.RefreshSelectedLayersPropertiesForm();
				session.Main.ProjectWasChanged();
				viewer.RequestRender();
				e.Handled = true;
			}
			else if (KeyControls.ToggleShadows.WasPressed(key2))
			{
				session.SetShadows(!session.Prop.Shadows);
				e.Handled = true;
			}
			else if (KeyControls.ToggleStereo.WasPressed(key2))
			{
				// Switches between Disabled and either DirectXStereo or Anaglyph, depending on
				// device support. The fullscreen state is read before the change and written back
				// after it, then the swap chain is recreated.
				StereoTechnique ofst;

				bool saveFullscreen = session.Prop.Fullscreen;

				if (session.Prop.StereoTechnique != StereoTechnique.Disabled)
				{
					ofst = StereoTechnique.Disabled;
				}
				else
				{
					if (session.Config.SupportsDirectXStereo)
						ofst = StereoTechnique.DirectXStereo;
					else
						ofst = StereoTechnique.Anaglyph;
				}

				session.Prop.SetStereoTechnique(ofst);
				session.Prop.SetFullscreen(saveFullscreen);

				session.RecreateSwapChain();

				session.Main.ProjectWasChanged();
				viewer.RequestRender();
				e.Handled = true;
			}
			else if (KeyControls.DecreaseFocusDistance.WasPressed(key2))
			{
				// Works only for non-VR stereo. With world scale the screen offset steps by 0.05
				// and is rounded to 2 places, otherwise the focus distance steps by 0.1 and is
				// rounded to 1 place, so 0.30 − 0.05 gives 0.25. When the condition fails,
				// e.Handled stays false and the key falls through to the later handlers.
				if (session.Prop.StereoTechnique != StereoTechnique.Disabled &&
					!VRSystemHelpers.IsVR(session.Prop.StereoTechnique))
				{
					if (session.Prop.UseWorldScaleForStereo)
					{
						session.Prop.ScreenOffsetFactor = (float)Math.Round(session.Prop.ScreenOffsetFactor - 0.05f, 2);
					}
					else
					{
						session.Prop.FocusDistance = (float)Math.Round(session.Prop.FocusDistance - 0.1f, 1);
					}
					session.Extension.OnScenePropsChanged();
					session.Main.ProjectWasChanged();
					viewer.RequestRender();
					e.Handled = true;
				}
			}
			else if (KeyControls.IncreaseFocusDistance.WasPressed(key2))
			{
				if (session.Prop.StereoTechnique != StereoTechnique.Disabled &&
					!VRSystemHelpers.IsVR(session.Prop.StereoTechnique))
				{
					if (session.Prop.UseWorldScaleForStereo)
					{
						// The increase caps the screen offset factor at 1: 0.98 + 0.05 rounds to
						// 1.03 and is then limited to 1.
						session.Prop.ScreenOffsetFactor = (float)Math.Min(1f, Math.Round(session.Prop.ScreenOffsetFactor + 0.05f, 2));
					}
					else
					{
						session.Prop.FocusDistance = (float)Math.Round(session.Prop.FocusDistance + 0.1f, 1);
					}

					session.Extension.OnScenePropsChanged();
					session.Main.ProjectWasChanged();
					viewer.RequestRender();
					e.Handled = true;
				}
			}
			else if (KeyControls.DecreaseDepthExaggeration.WasPressed(key2))
			{
				// Virtual world scale takes priority and steps the world scale by one; otherwise
				// any enabled stereo mode steps the depth by 0.05, rounded to 2 places.
				if (session.Prop.IsUsingVirtualWorldScale())
				{
					session.Prop.OculusWorldScale--;
					session.Extension.OnScenePropsChanged();
					session.Main.ProjectWasChanged();
					viewer.RequestRender();
					e.Handled = true;
				}
				else if (session.Prop.StereoTechnique != StereoTechnique.Disabled)
				{
					session.Prop.StereoDepth = (float)Math.Round(session.Prop.StereoDepth - 0.05f, 2);
					session.Extension.OnScenePropsChanged();
					session.Main.ProjectWasChanged();
					viewer.RequestRender();
					e.Handled = true;
				}
			}
			else if (KeyControls.IncreaseDepthExaggeration.WasPressed(key2))
			{
				if (session.Prop.IsUsingVirtualWorldScale())
				{
					session.Prop.OculusWorldScale++;
					session.Extension.OnScenePropsChanged();
					session.Main.ProjectWasChanged();
					viewer.RequestRender();
					e.Handled = true;
				}
				else if (session.Prop.StereoTechnique != StereoTechnique.Disabled)
				{
					session.Prop.StereoDepth = (float)Math.Round(session.Prop.StereoDepth + 0.05f, 2);
					session.Extension.OnScenePropsChanged();
					session.Main.ProjectWasChanged();
					viewer.RequestRender();
					e.Handled = true;
				}
			}
			else if (KeyControls.RecenterHmdPose.WasPressed(key2))
			{
				// Needs VR output and a VR system; the view is levelled before the headset pose is
				// recentred.
				if (VRSystemHelpers.IsVR(session.Prop.StereoTechnique) &&
					session.VRSystem != null)
				{
					setViewHorizontal();
					session.VRSystem.RecenterPose();
					viewer.RequestRender();
					e.Handled = true;
				}

			}
			else if (KeyControls.CancelStreaming.WasPressed(key2))
			{
				session.Streaming.CancelLoading();
				e.Handled = true;
			}
			else if (KeyControls.RequestStreaming.WasPressed(key2))
			{
				session.Streaming.RequestResources();
				viewer.RequestRender();
				e.Handled = true;
			}
			else if (KeyControls.ChangeFillMode.WasPressed(key2))
			{
				viewer.changeFillMode();
				e.Handled = true;
			}
			else if (KeyControls.HorizontalView.WasPressed(key2))
			{
				setViewHorizontal();
				viewer.RequestRender();
				e.Handled = true;
			}
			else if (KeyControls.AlignViewNorth.WasPressed(key2))
			{
				runAlignViewNorthAnimation();
				e.Handled = true;
			}
			else if (KeyControls.StartPauseAnimation.WasPressed(key2))
			{
				session.StartPauseAnimation();
				e.Handled = true;
			}
			else if (KeyControls.StopAnimation.WasPressed(key2))
			{
				session.StopAnimation();
				e.Handled = true;
			}
			else if (KeyControls.ToggleFullscreen.WasPressed(key2))
			{
				session.Prop.Fullscreen = !session.Prop.Fullscreen;
				e.Handled = true;
			}
			else if (session.Main.SpecialKeyControls.ToggleUseAsDem.IsAvailable &&
				session.Main.SpecialKeyControls.ToggleUseAsDem.WasPressed(key2))
			{
				// Flips UseAsDem only for single-band raster layers in the selection. Map drawing
				// stays suspended during the loop and is resumed in finally even if a layer
				// throws.
				session.Main.SuspendDrawing();

				try
				{
					foreach (RasterLayer rl in session.Main.LayerSelection.SelectedLayers.OfType<RasterLayer>().Where(r => r.BandCount == 1))
					{
						rl.UseAsDem = !rl.UseAsDem;
						rl.PropValueEdited(null);
					}
				}
				finally
				{
					session.Main.ResumeDrawing();
				}

				e.Handled = true;
			}

			if (!e.Handled)
			{
				// Keys not bound above go to the active tool first, then to the digit shortcuts,
				// then to the map commands.
				session.Main.ActiveTool?.OnKeyDown(null, e);
			}

			if (!e.Handled)
			{
				// D1 gives index 0 and D9 gives index 8, while D0 gives −1 and is skipped. With
				// Ctrl the indexed flight line layer is animated, otherwise the indexed view point
				// layer.
				int digit = e.KeyCode - Keys.D1;

				if (digit >= 0 && digit <= 9)
				{
					if ((e.Modifiers & Keys.Control) == Keys.Control)
					{
						session.StartAnimation(session.GetLayer<FlightLineLayer>(digit));
					}
					else
					{
						session.StartAnimation(session.GetLayer<ViewPointLayer>(digit));
					}

					e.Handled = true;
				}
			}

			if (!e.Handled)
			{
				session.Main.CheckKeyDownMapCommands(e);
			}

			// When the render loop is off, any key still unhandled turns it on and is marked
			// handled, so no key is left unhandled in that state.
			if (!e.Handled && !renderLoop)
			{
				renderLoop = true;
				viewer.RequestRender();
				e.Handled = true;
			}
		}

		public void OnKeyUp(KeyEventArgs e)
		{
			// Key releases are forwarded only to the active tool; no key binding reacts to them
			// here.
			if (!e.Handled)
			{
				session.Main.ActiveTool?.OnKeyUp(null, e);
			}
		}
		#endregion Keyboard

		/// <summary>
		/// With no button held, the move is first reported to the tool as a hover. The button
		/// branch runs only while the render loop is off. When no button is held, or when the loop
		/// is on, the else branch updates the shared map cursor.
		/// </summary>
		public void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.None)
			{
				session.Main.ActiveTool?.OnMouseHover(viewer, e);
			}

			if (e.Button != System.Windows.Forms.MouseButtons.None && !renderLoop)
			{
				if (MiddleMousing && ((e.Button & System.Windows.Forms.MouseButtons.Middle) != 0))
				{
					viewer.RequestRender();

					return;
				}
				else if ((e.Button & System.Windows.Forms.MouseButtons.Right) != 0)
				{
					viewer.RequestRender();

					return;
				}
				else if ((e.Button & System.Windows.Forms.MouseButtons.Left) != 0)
				{
					if (selectionInProgress)
					{
						// The old frame is drawn again to erase it before the new rectangle is
						// computed and drawn.
						DrawReversibleRectangle(rcta);
						rcta = getRectangle(ptOriginal, e.Location);
						DrawReversibleRectangle(rcta);
						return;
					}
					else if ((session.Main.ActiveTool?.IsMovingObject(viewer) ?? false))
					{
						viewer.RequestRender();
						return;
					}
				}
			}
			else if (session.Main.ShowMultiCursor)
			{
				if (!CamMoveInProgress)
					SetPointPosition(e.Location);
				else
					DisablePointPosition();
			}
		}

		public void OnMouseLeave(EventArgs e)
		{
			DisablePointPosition();
		}

		/// <summary>
		/// Also updates activeVp, so hovering changes the viewport later rays use. On a hit in
		/// viewport 3 the shared map cursor is placed at the hit with this viewer as its owner;
		/// otherwise it is cleared.
		/// </summary>
		private void SetPointPosition(Point mousePos)
		{
			activeVp = whichViewport(mousePos);

			if (activeVp == 3 && getObjectAt(mousePos, IntersectMode.Approx, out _, out var info) != null)
			{
				MouseCursorElement cursor = session.Main.MultiCursor;
				cursor.RelatedControl = viewer;
				cursor.geometry = new DPoint(info.isec, session.Main.SpatialReference);
				session.Main.RefreshMaps(MapRefresh.Graphics);
			}
			else
			{
				DisablePointPosition();
			}
		}

		private void DisablePointPosition()
		{
			MouseCursorElement cursor = session.Main.MultiCursor;

			// Clears the cursor only when this viewer owns it and it has a position, so a cursor
			// placed by another view is left alone and no needless refresh happens.
			if (cursor.RelatedControl == viewer && cursor.geometry != null)
			{
				cursor.geometry = null;
				session.Main.RefreshMaps(MapRefresh.Graphics);
			}
		}

        /// <summary>
        /// Each step multiplies the speed by 1.2, and negative steps divide: 100 with 2 steps gives
        /// 144. The message uses more decimals as the speed shrinks: 0 places from 10 up, 1 from 1,
        /// 2 from 0.1 and 3 below that, so 0.05 is shown with 3.
        /// </summary>
        public void AdjustMoveSpeed(double steps)
        {
            MoveSpeed *= (float)Math.Pow(1.2f, steps);
			int mul;

			if (MoveSpeed >= 10)
				mul = 0;
			else if (MoveSpeed >= 1f)
				mul = 1;
			else if (MoveSpeed >= 0.1f)
				mul = 2;
			else
				mul = 3;

			session.View3DForm.ShowMessage(string.Format(ResView3DStrings.Changed_Move_Speed_to___0_, Decimal.Round((decimal)moveSpeed, mul)), false, 2000);
        }

        /// <summary>
        /// Each step multiplies the speed by 1.1, so 100 with one step gives 110. The shown value
        /// is rounded to a whole number.
        /// </summary>
        public void AdjustTurnSpeed(double steps)
        {
            TurnSpeed *= (float)Math.Pow(1.1f, steps);

            if (turnSpeed <= 1f)
                turnSpeed = 1f;

			session.View3DForm.ShowMessage(string.Format(ResView3DStrings.Changed_Turn_Speed_to___0_, decimal.Round((decimal)turnSpeed)), false, 2000);
        }

        public bool OnGesture(IntPtr Handle, ref System.Windows.Forms.Message m)
		{
			bool movingCamera;
			// Sampled before the message is processed, so comparing it with IsGesturing afterwards
			// detects the moment a gesture ends.
			bool isGesturePerformed = gestures.IsGesturing;

			bool hanled = gestures.OnGesture(Handle, ref m, out movingCamera);

			// A gesture that moves the camera only requests a frame while the render loop is off;
			// the end-of-gesture check below is skipped in that case.
			if (movingCamera && !renderLoop)
			{
				viewer.RequestRender();
				return hanled;
			}

			// When a gesture has just ended and CamWasMoved is set, the flag is cleared and one
			// more frame is requested.
			if (isGesturePerformed && !gestures.IsGesturing && CamWasMoved)
			{
				CamWasMoved = false;
				viewer.RequestRender();
			}

			return hanled;
		}

		/// <summary>
		/// Invert the specified reversible rectangle
		/// </summary>
		/// <param name="rc">Rectangle to be inverted</param>
		void DrawReversibleRectangle(Rectangle rc)
		{
			// ControlPaint.DrawReversibleFrame inverts the screen pixels along the frame, so
			// drawing the same rectangle twice restores them. Empty rectangles are skipped.
			if (rc.Width > 0 && rc.Height > 0)
				ControlPaint.DrawReversibleFrame(rc, Color.Black, FrameStyle.Dashed);
		}

		/// <summary>
		/// Calculates rectangle from two given points P1, P2
		/// </summary>
		/// <param name="p1">Point P1</param>
		/// <param name="p2">Point P2</param>
		/// <returns></returns>
		public Rectangle getRectangle(Point p1, Point p2)
		{
			Rectangle r = new Rectangle();

			p1 = viewer.PointToScreen(p1);
			p2 = viewer.PointToScreen(p2);

			if (p1.X < p2.X)
			{
				r.X = p1.X;
				r.Width = p2.X - p1.X;
			}
			else
			{
				r.X = p2.X;
				r.Width = p1.X - p2.X;
			}

			if (p1.Y < p2.Y)
			{
				r.Y = p1.Y;
				r.Height = p2.Y - p1.Y;
			}
			else
			{
				r.Y = p2.Y;
				r.Height = p1.Y - p2.Y;
			}

			if (r.Width < 2 || r.Height < 2)
			{
				r.Width = 0;
				r.Height = 0;
			}

			return r;
		}

		/// <summary>
		/// Calculates in which viewport the user clicked
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		int whichViewport(Point pt)
		{
			// Viewports 2, 1 and 0 are checked in that order, and the first one that is rendered
			// and contains the point wins.
			for (int i = 2; i >= 0; i--)
			{
				if (view[i].isRendered(view.ViewportMode) && view[i].isPointInside(pt.X, pt.Y))
				{
					return i;
				}
			}

			return 3;
		}

		/// <summary>
		/// Forward is the opposite of vLook. In horizontal mode the height part is removed and the
		/// rest normalized; when the camera looks straight up or down nothing is left, so the
		/// current up vector is used instead, as is when looking down and negated when looking up.
		/// Up then becomes +Z.
		/// </summary>
		void getForwardUpVector(bool horizontal, out Vector3 vForward, out Vector3 vUp)
		{
			vForward = -view[3].vLook;
			vUp = view[3].vUp;

			if (horizontal)
			{
				var oldZ = vForward.Z;
				vForward = vForward.ReplacedZ(0);
				if (vForward.LengthSquared() == 0)
				{
					vForward = view[3].vUp * (oldZ < 0 ? 1 : -1);
				}
				else
				{
					vForward = vForward.NormalizedSafe();
				}
				vUp = new Vector3(0, 0, 1);
			}
		}

		private void checkUpVector()
		{
			// When the up vector points downward, it is flattened to the horizontal plane and look
			// is rebuilt as right × up.
			if (view[3].vUp.Z < 0)
			{
				var vUp = view[3].vUp.ReplacedZ(0);
				view[3].vUp = vUp.NormalizedSafe();
				view[3].vLook = Vector3.Cross(view[3].vRight, view[3].vUp);
			}
		}

		/// <summary>
		/// The local ray of the active viewport is moved into world coordinates using that
		/// viewport's origin.
		/// </summary>
		DRay getRay(Point pt)
		{
			var ray = view[activeVp].GetRay(pt.X, pt.Y);
			return session.Transform.getWorldFromLocal(view[activeVp].vOrigin, ray);
		}

		/// <summary>
		/// Check if an object exists at the given point and returns it.
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="iSecMode"></param>
		/// <returns></returns>
		public BaseLayer getObjectAt(Point pt, IntersectMode iSecMode, out DRay ray, out IntersectInformation closestii)
		{
			// The ray comes from activeVp, so callers must set the viewport under the point first.
			ray = getRay(pt);
			return getObjectAt(iSecMode, ray, out closestii);
		}

		/// <summary>
		/// The nearest object the world ray hits: the surfaces of the DEM mosaic and every rendered
		/// layer are tested, the hit with the smallest distance wins.
		/// </summary>
		public BaseLayer getObjectAt(IntersectMode iSecMode, in DRay ray, out IntersectInformation closestii)
		{
			var v = view[activeVp];
			BaseLayer closest = null;
			closestii = IntersectInformation.NoIntersection;
			// A DEM hit seeds the result. A rendered node replaces it only when strictly nearer,
			// so on equal distance the earlier hit stays. With no hit the method returns null and
			// NoIntersection.
			if (session.DemMosaic.Intersect(v, ray, iSecMode, out var demInfo) is BaseLayer dem)
			{
				closest = dem;
				closestii = demInfo;
			}
			foreach (var node in session.HiddenRoot.SubNodes)
			{
				if (!node.IsRendered(session.LayerNodeStates))
					continue;
				var hit = node.Intersect(v, ray, iSecMode, out var info);
				if (hit != null && (closest == null || info.Dist < closestii.Dist))
				{
					closest = hit;
					closestii = info;
				}
			}
			return closest;
		}

		public UniqueList<IManagedRasterLevelsItem> getRasterItemsAt(IntersectMode iSecMode, in DRay origRay, out DPoint pnt)
		{
			// On a hit, each raster layer used as DEM or surface contributes the rasters under
			// LayerNodeStates, and every raster layer contributes those under TextureNodeStates,
			// all tested against the hit's X and Y. A miss returns null together with a null
			// point, not an empty list.
			if (getObjectAt(iSecMode, origRay, out var info) != null)
			{
				DVector3 vec3 = info.isec;
				pnt = new DPoint(vec3, session.Main.SpatialReference);
				DVector2 vec = vec3.getVec2();

				UniqueList<IManagedRasterLevelsItem> pickedRis = new UniqueList<IManagedRasterLevelsItem>();

				foreach (var layer in session.Main.RasterLayers)
				{
					if (layer.UseAsDem || layer.UseAsSurface)
					{
						foreach (IManagedRasterLevelsItem ri in session.Main.GetRasters(layer, session.LayerNodeStates))
						{
							if (ri.ProjectedExtent.isPointInside(ref vec))
								pickedRis.Add(ri);
						}
					}

					foreach (IManagedRasterLevelsItem ri in session.Main.GetRasters(layer, session.TextureNodeStates))
					{
						if (ri.ProjectedExtent.isPointInside(ref vec))
							pickedRis.Add(ri);
					}
				}

				return pickedRis;
			}
			else
			{
				pnt = null;
				return null;
			}
		}
		#endregion Mouse Events

		#region Helper Methods

		public void Dispose()
		{
			// Only the navigation controller is released here, through disposeController.
			disposeController();
		}
		#endregion Helper Methods
	}
}
