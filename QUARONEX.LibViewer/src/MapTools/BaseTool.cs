/*
 * Base for interactive map tools: it keeps one active tool in main.ActiveTool, lets its button
 * toggle activation, and tracks which mouse buttons are held. MapControl calls the Wrapped mouse
 * handlers, which update PressedButtons and then pass events to virtual handlers that subclasses
 * override; the ViewerControl hooks serve the 3D view and do nothing here. ActivateInternal and
 * DeactivateInternal change the button check state, the active tool and the map cursor together,
 * so overrides must call them. Static helpers turn pixel rectangles into envelopes, compute zoom
 * extents and evaluate snapping options, and SnapPosition snaps a map position for editing
 * subclasses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Helpers;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
namespace QUARONEX.LibViewer.MapTools
{
	public abstract class BaseTool : ButtonBaseCommand
	{
        protected BaseTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, bool alsoWorksIn3D, params string[] requiredExtensions)
			: base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, requiredExtensions)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Deactivating on dispose resets the button, the cursor and the active tool when this
            // tool is still active; this needs main, so it is skipped when main is null.
            if (disposing && main != null)
            {
                Deactivate();
            }

            base.Dispose(disposing);
        }

		/// <summary>
		/// Bit mask of the mouse buttons currently held, as recorded by the Wrapped handlers; only
		/// this class sets it.
		/// </summary>
		public MouseButtons PressedButtons
		{
			get;
			private set;
		}

		public bool AnyButtonPressed
		{
			get { return PressedButtons != MouseButtons.None; }
		}

		public bool IsButtonPressed(MouseButtons mouseButton)
		{
			// True only when every bit of mouseButton is held, so a combined mask such as Left |
			// Right needs both buttons.
			return (PressedButtons & mouseButton) == mouseButton;
		}

		public override void OnClick(object sender, EventArgs e)
        {
			// Clicking the button of the active tool switches it off, so the button acts as a
			// toggle.
			if (main.ActiveTool == this)
            {
                Deactivate();
                return;
            }


			Activate();
		}

		/// <summary>
		/// Cursor set on the map when the tool is activated; DeactivateInternal restores the
		/// default.
		/// </summary>
		public virtual Cursor MapCursor
		{
			get { return Cursors.Default; }
		}

		public bool Activate()
		{
			// UpdateStatus runs before IsEnabled is read; a disabled tool is not activated and
			// false is returned.
			UpdateStatus();
			if (IsEnabled)
			{
                // Activating the tool that is already active runs ReactivateInternal instead of a
                // second ActivateInternal.
                if (main.ActiveTool == this)
                {
                    ReactivateInternal();
                }
                else
                {
                    if (main.ActiveTool != null)
                    {
                        // The previous tool is switched off first, so its DeactivateInternal
                        // clears the active tool before this tool sets itself.
                        main.ActiveTool.Deactivate();
                    }

                    ActivateInternal();
                }
				
				return true;
			}

			return false;
        }

        /// <summary>
        /// By default reactivation is a full deactivate-then-activate cycle; subclasses can
        /// override it to keep their state.
        /// </summary>
        protected virtual void ReactivateInternal()
        {
            DeactivateInternal();
            ActivateInternal();
        }

        protected virtual void ActivateInternal()
		{
            setButtonChecked(true);
            main.SetActiveToolInternal(this);
			main.SetMapCursor(MapCursor);
		}

		/// <summary>
		/// Does nothing unless this tool is the active one, so calling it on an inactive tool
		/// cannot clear another tool.
		/// </summary>
		public void Deactivate()
		{
			if (main.ActiveTool == this)
			{
				DeactivateInternal();
			}
		}

        /// <summary>
        /// Reverses ActivateInternal; subclass overrides call it and then remove their own
        /// graphics.
        /// </summary>
        protected virtual void DeactivateInternal()
		{
            setButtonChecked(false);
			main.SetMapCursor(Cursors.Default);
            main.SetActiveToolInternal(null);
		}

        /// <summary>
        /// Calls are compiled only when the MOUSEDEBUG symbol is defined; otherwise they are
        /// removed entirely.
        /// </summary>
        [Conditional("MOUSEDEBUG")]
        protected void debugMouseDowns()
        {
            main.ShowMessage(String.Format("L:{0} R:{1} M:{2}", IsButtonPressed(MouseButtons.Left), IsButtonPressed(MouseButtons.Right), IsButtonPressed(MouseButtons.Middle)), 2000);
        }

		public void OnMouseDownWrapped(MapControl mapControl, MouseEventArgs e)
		{
			// The button is added before the handler runs, so OnMouseDown already sees it in
			// PressedButtons.
			PressedButtons |= e.Button;
			OnMouseDown(mapControl, e);
        }

		public void OnMouseUpWrapped(MapControl mapControl, MouseEventArgs e)
		{
			// XOR removes the bit that the matching mouse-down set, so the handler sees the button
			// as released.
			PressedButtons ^= e.Button;
			OnMouseUp(mapControl, e);
		}

		public void OnMouseLeaveWrapped(MapControl mapControl, EventArgs e)
		{
			// A release outside the control would not reach the tool, so each held button gets a
			// synthetic mouse-up at the cursor's client position before OnMouseLeave; afterwards
			// PressedButtons is None.
			if (AnyButtonPressed)
			{
				var pos = mapControl.PointToClient(Control.MousePosition);
				if (IsButtonPressed(MouseButtons.Left)) { OnMouseUpWrapped(mapControl, new MouseEventArgs(MouseButtons.Left, 1, pos.X, pos.Y, 0)); }
				if (IsButtonPressed(MouseButtons.Right)) { OnMouseUpWrapped(mapControl, new MouseEventArgs(MouseButtons.Right, 1, pos.X, pos.Y, 0)); }
				if (IsButtonPressed(MouseButtons.Middle)) { OnMouseUpWrapped(mapControl, new MouseEventArgs(MouseButtons.Middle, 1, pos.X, pos.Y, 0)); }
				if (IsButtonPressed(MouseButtons.XButton1)) { OnMouseUpWrapped(mapControl, new MouseEventArgs(MouseButtons.XButton1, 1, pos.X, pos.Y, 0)); }
				if (IsButtonPressed(MouseButtons.XButton2)) { OnMouseUpWrapped(mapControl, new MouseEventArgs(MouseButtons.XButton2, 1, pos.X, pos.Y, 0)); }
			}
			OnMouseLeave(mapControl, e);
		}


		/// <summary>
		/// Empty defaults; subclasses override only the handlers they need.
		/// </summary>
		public virtual void OnMouseDown(MapControl mapControl, MouseEventArgs e) { }
		public virtual void OnMouseUp(MapControl mapControl, MouseEventArgs e) { }
		public virtual void OnMouseLeave(MapControl mapControl, EventArgs e) { }
		public virtual void OnMouseMove(MapControl mapControl, MouseEventArgs e) { }

		public virtual void OnMouseWheel(MapControl mapControl, MouseEventArgs e)
		{
			// Wheel zoom is skipped while any button is held, for example during a drag, and for a
			// zero delta.
			if (!AnyButtonPressed && e.Delta != 0)
			{
				main.DoMouseWheelZoom(mapControl, e);
			}
		}

		public virtual void OnMouseDoubleClick(MapControl mapControl, MouseEventArgs e) { }

		public virtual void OnKeyDown(MapControl mapControl, KeyEventArgs e) { }
		public virtual void OnKeyUp(MapControl mapControl, KeyEventArgs e) { }

		/// <summary>
		/// Hooks for the 3D ViewerControl; the defaults report no moving object and do nothing.
		/// </summary>
		public virtual bool IsMovingObject(ViewerControl viewer)        
		{
			return false;
		}

		public virtual void OnMouseHover(ViewerControl viewer, MouseEventArgs e)
		{

		}

		public virtual void OnMainButtonDown(ViewerControl viewer, in DRay ray, in Point? mousePos)
		{

		}

		public virtual void OnMainButtonHeld(ViewerControl viewer, in DRay ray, in Point? mousePos)		
		{

		}

		public virtual void OnMainButtonUp(ViewerControl viewer, in DRay ray, in Point? mousePos)		
		{

		}

		public virtual void OnMainButtonDoubleClick(ViewerControl viewer)
		{

		}

		public virtual void OnSecondaryButtonUp(ViewerControl viewer)
		{

		}

		/// <summary>
		/// Converts a pixel rectangle to map units; pixel Top gives Max.Y and Bottom gives Min.Y,
		/// which flips the vertical axis.
		/// </summary>
		public static DEnvelope RectangleToEnvelope(RasterInformation info, Rectangle rc)
		{
			Extent e = new Extent();
			e.Min.X = info.PixelToMapX(rc.Left);
			e.Max.X = info.PixelToMapX(rc.Right);
			e.Max.Y = info.PixelToMapY(rc.Top);
			e.Min.Y = info.PixelToMapY(rc.Bottom);

			return new DEnvelope(e, null);
		}

		/// <summary>
		/// The extent after zooming in or out by factor around the pixel (mouseX, mouseY); the map
		/// position under that pixel stays in place.
		/// </summary>
		public static Extent ZoomExtent(bool zoomIn, double factor, RasterInformation mapInfo, int mouseX, int mouseY)
		{
			DVector2 center = mapInfo.PixelToMap(mouseX, mouseY);
			// Zooming in shrinks offsets from the mouse point by factor, and zooming out grows
			// them. Example: extent (0,0)-(100,100), mouse at map (20,20), zoomIn with factor 2:
			// scale 0.5 gives (10,10)-(60,60), and (20,20) is still one fifth across.
			double scale = zoomIn ? 1.0 / factor : factor;
			return new Extent(center + (mapInfo.Extent.Min - center) * scale, center + (mapInfo.Extent.Max - center) * scale);
		}

		/// <summary>
		/// Snaps pos to the nearest vertex (before any edge) of the snappable layers within the snap
		/// distance, or else to the vertical and horizontal help lines through the vertices in view.
		/// With useTemporaryDisableKey, holding the temporary-disable-snapping key switches snapping
		/// off. snapElementsHelper, when given, shows the result. Returns whether pos was snapped;
		/// snapPos is pos otherwise.
		/// </summary>
		protected bool SnapPosition(MapControl mapControl, DVector2 pos, SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap,
			SnappingOption allowXHelpLineSnap, SnappingOption allowYHelpLineSnap, bool useTemporaryDisableKey, SnapElementsHelper? snapElementsHelper,
			out DVector2 snapPos, SnappingHelper? snappingHelper = null)
		{
			// Every false return leaves snapPos equal to pos.
			snapPos = pos;
			// The shown snap is reset first, so a stale marker does not remain when nothing snaps.
			snapElementsHelper?.ResetSnap();
			if (useTemporaryDisableKey && main.SpecialKeyControls.TemporaryDisableSnapping.IsAvailable && CurrentKeyState.IsPressed(main.SpecialKeyControls.TemporaryDisableSnapping))
			{
				return false;
			}
			// Each option is evaluated once, against the modifier keys held now.
			bool vertexSnap = IsSnappingEnabled(allowVertexSnap);
			bool edgeSnap = IsSnappingEnabled(allowEdgeSnap);
			bool xHelpLineSnap = IsSnappingEnabled(allowXHelpLineSnap);
			bool yHelpLineSnap = IsSnappingEnabled(allowYHelpLineSnap);
			// Without a given helper, snapping searches all layers.
			snappingHelper ??= new AllLayersSnappingHelper(main);
			// The snap distance is set in pixels and turned into map units: 10 pixels at a cell
			// size of 0.5 gives 5.
			double maxSnapDist = main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;

			if (vertexSnap || edgeSnap)
			{
				var candidates = new List<SnapPosition>();
				snappingHelper.AddSnapPositions(mapControl, pos, maxSnapDist, edgeSnap, candidates);
				SnapPosition? best = null;
				foreach (SnapPosition candidate in candidates)
				{
					bool isVertex = (candidate.Snapped & Snapped.VertexSnap) != 0;
					// Candidates beyond the limit, or of a kind whose snapping is off, are
					// skipped.
					if (candidate.Distance > maxSnapDist || (isVertex ? !vertexSnap : !edgeSnap))
					{
						continue;
					}
					bool bestIsVertex = best != null && (best.Snapped & Snapped.VertexSnap) != 0;
					// A vertex beats any edge whatever its distance; within the same kind the
					// nearer one wins and ties keep the earlier. Example: an edge at 1 and a
					// vertex at 4 with limit 5 picks the vertex.
					if (best == null || (isVertex && !bestIsVertex) || (isVertex == bestIsVertex && candidate.Distance < best.Distance))
					{
						best = candidate;
					}
				}
				if (best != null)
				{
					snapPos = best.Position;
					snapElementsHelper?.UpdateSnap(mapControl, best.SnapInfo, best.Snapped, snapPos, null, null);
					return true;
				}
			}

			if (xHelpLineSnap || yHelpLineSnap)
			{
				Extent extent = mapControl.MapInfo.Extent;
				var vertices = new List<SnapPosition>();
				// Collects vertices within the larger side of the visible extent, without edges,
				// and keeps only those inside the view to form help lines.
				snappingHelper.AddSnapPositions(mapControl, pos, Math.Max(extent.Width, extent.Height), false, vertices);
				var helpLines = new SnapPositions2D();
				foreach (SnapPosition vertex in vertices)
				{
					if (extent.isPointInside(vertex.Position))
					{
						helpLines.AddSnap(vertex.Position);
					}
				}
				// X and Y snap independently, so a position may move along one axis only and keep
				// the other coordinate from pos.
				double? x = xHelpLineSnap ? helpLines.XSnaps.TryToSnap(pos.X, 0, maxSnapDist, out _, out _) : null;
				double? y = yHelpLineSnap ? helpLines.YSnaps.TryToSnap(pos.Y, 0, maxSnapDist, out _, out _) : null;
				if (x.HasValue || y.HasValue)
				{
					snapPos = new DVector2(x ?? pos.X, y ?? pos.Y);
					// Help-line snaps carry no snap info; the snapped coordinates are passed for
					// display.
					snapElementsHelper?.UpdateSnap(mapControl, null, Snapped.HelpLineSnap, snapPos, x, y);
					return true;
				}
			}
			return false;
		}

		public static bool IsSnappingEnabled(SnappingOption option)
		{
			// Reads the modifier keys at call time, so the result can change between calls;
			// unknown options count as off.
			switch (option)
			{
				case SnappingOption.Always:
					return true;
				case SnappingOption.Never:
					return false;
				case SnappingOption.OnlyWhenShiftPressed:
					return CurrentKeyState.IsShiftPressed();
				case SnappingOption.OnlyWhenAltPressed:
					return CurrentKeyState.IsAltPressed();
                case SnappingOption.OnlyWhenControlPressed:
                    return CurrentKeyState.IsControlPressed();
				default:
					return false;
			}
		}
	}



}
