/*
 * Lets the user paint polygons on a map with a circular brush, either by dragging with the left
 * button or, in toggle mode, by clicking once to start and once to finish. Mouse and keyboard
 * handlers drive a stroke kept in the fields: startBrush sets started and seeds the stroke, each
 * move while started calls addPoint to union another buffered piece into resultingPolygonElement,
 * and endBrush simplifies the result and passes it to OnStrokeFinished. updateMode reads Ctrl and
 * Alt to pick create, add, cut or disabled, but only while no stroke is running, so a stroke keeps
 * the mode it began with. The shift-wheel resizes the brush between strokes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;

using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Forms;


namespace QUARONEX.LibViewer.MapTools
{
	public abstract partial class BaseBrushTool : BaseTool
	{
		/// <summary>
		/// Previous stroke position; null means the next addPoint adds a full circle instead of a
		/// buffered segment.
		/// </summary>
		DVector2? lastPoint;
		/// <summary>
		/// True from startBrush until endBrush; it freezes the mode and routes mouse moves into the
		/// stroke.
		/// </summary>
		protected bool started;
		protected bool toggleMode;
		/// <summary>
		/// Holds the stroke as it grows; its geometry is read and cleared by endBrush.
		/// </summary>
		readonly ShapeElement resultingPolygonElement;
		protected readonly BrushElement brushElement;

		private bool showToleranceProblemMessage;

		protected abstract void OnStrokeFinished(DMultiPolygon poly, BrushMode mode);

		public override Cursor MapCursor
		{
			get
			{
				return System.Windows.Forms.Cursors.Cross;
			}
		}

		public abstract bool IsAddingPossible
		{
			get;
		}

		public abstract bool IsCuttingPossible
		{
			get;
		}


		protected BaseBrushTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, bool showToleranceProblemMessage, params string[] requiredExtensions) : base(_main, name, icon, arrangeable, _button, _menuItem, false, requiredExtensions)
		{
			this.showToleranceProblemMessage = showToleranceProblemMessage;
			brushElement = new BrushElement("Brush", main, null, main.FeatureEditingSettings.SketchLineSymbology);
			resultingPolygonElement = new ShapeElement("Resulting Polygon", null, main.FeatureEditingSettings.CombinedSketchSymbology);
		}

		protected override void ActivateInternal()
		{
			base.ActivateInternal();
			main.GraphicElements.Add(resultingPolygonElement);
			main.GraphicElements.Add(brushElement);
			brushElement.BrushSize = brushElement.BrushSize; // Resetting the brush size will cause a recalculation of the plane coordinates for later use (we reset mapcontrol!)
			lastPoint = null;
			resultingPolygonElement.geometry = null;

			// Reset MapControl to prevent the brush from being drawn at a wrong position (last brush start) when moving the mouse over the map
			brushElement.ActiveMapControl = null;
		}

		protected override void DeactivateInternal()
		{
			base.DeactivateInternal();
			brushElement.ActiveMapControl = null;
			main.GraphicElements.Remove(resultingPolygonElement);
			main.GraphicElements.Remove(brushElement);
			lastPoint = null;
			brushElement.Center = null;
			resultingPolygonElement.geometry = null;
			// (Re)draw lasso!
			main.RefreshMaps(MapRefresh.Graphics);
		}

		/// <summary>
		/// In toggle mode a second left click ends the stroke; otherwise the stroke ends on mouse
		/// up. A right click opens the context menu only between strokes.
		/// </summary>
		public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseDown(mapControl, e);
			brushElement.ActiveMapControl = mapControl;
			if (e.Button == MouseButtons.Left)
			{
				if (!started)
				{
					startBrush(mapControl, e);
				}
				else if (toggleMode && started)
				{
					endBrush(mapControl, e);
				}

			}
			else if ((!started) && (e.Button == MouseButtons.Right))
			{
				ShowContextMenu(mapControl, e);
			}
		}

		protected virtual void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
		{

		}

		public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseUp(mapControl, e);
			if (e.Button == MouseButtons.Left)
			{
				if ((!toggleMode) && started)
				{
					endBrush(mapControl, e);
				}
			}
		}

		private void startBrush(MapControl mapControl, MouseEventArgs e)
		{
			// Mode is fixed here from the current keys; if it comes out Disabled, for example Alt
			// held where cutting is not possible, no stroke starts.
			updateMode();
			OnBrushStarting(mapControl, e);
			if (brushElement.BrushMode != BrushMode.Disabled)
			{
				this.lastPoint = null;
				resultingPolygonElement.geometry = null;
				started = true;
				addPoint(mapControl, mapControl.MapInfo.PixelToMap(e.X, e.Y));
				// (Re)draw stroke!
				main.RefreshMaps(MapRefresh.Graphics);
			}
		}

		private void endBrush(MapControl mapControl, MouseEventArgs e)
		{
			// started is cleared before updateMode at the end, since updateMode changes nothing
			// while a stroke runs.
			this.started = false;
			this.lastPoint = null;
			var poly = resultingPolygonElement.geometry as DMultiPolygon;
			resultingPolygonElement.geometry = null;

			if (poly != null)
			{
				// The default tolerance is one map cell in X; with absolute simplify on, the
				// configured value is used instead and is divided by the constant below when the
				// map's reference is geographic.
				var tolerance = mapControl.MapInfo.CellSize.X;
				if (main.FeatureEditingSettings.AbsoluteBrushSimplify)
				{
					tolerance = main.FeatureEditingSettings.AbsoluteBrushSimplifyTolerance;
					if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
						tolerance /= 111319.49079327358;
				}

				// Generalization can return null, for example when the tolerance is too large for
				// the stroke. OnStrokeFinished then receives null, as it does when no stroke
				// geometry exists.
				poly = poly.CreateGeneralizedMultiPolygon(tolerance, new DouglasPeuckerLineSimplifier(false));

				if (showToleranceProblemMessage && poly == null)
				{
					MessageBoxEx.Show(ResLibViewerStrings.Please_check_your_Brush_Simplify_Tolerance_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Hand);
				}


			}

			OnStrokeFinished(poly, brushElement.BrushMode);
			updateMode();
			// (Re)draw stroke!
			main.RefreshMaps(MapRefresh.Graphics);
		}

		/// <summary>
		/// Grows the stroke by the brush: a circle of the brush radius at the first point, then the
		/// segment from the last point buffered by that radius, united with the stroke so far.
		/// </summary>
		private void addPoint(MapControl mapControl, DVector2 pos)
		{
			double radius = brushElement.GetBrushSizeInMap(mapControl.MapInfo);
			// The radius is measured against the current map scale. Consecutive mouse positions
			// are joined by a buffered line, so fast moves still leave a solid stroke.
			DGeometry piece = lastPoint.HasValue
				? new DLine(System.Collections.Immutable.ImmutableArray.Create(lastPoint.Value, pos), main.SpatialReference)
				: new DPoint(pos, main.SpatialReference);
			DMultiPolygon buffered = DGeometry.GetPolygonComponents(GeometryOperator.ComputeBuffered(piece, radius));
			var stroke = resultingPolygonElement.geometry as DMultiPolygon;
			// When either side is null, the other is kept, or null if both are. Otherwise the
			// union is reduced to its polygon parts.
			resultingPolygonElement.geometry = stroke == null || buffered == null
				? stroke ?? buffered
				: DGeometry.GetPolygonComponents(GeometryOperator.ComputeUnion(stroke, buffered));
			lastPoint = pos;
		}

		protected virtual void OnBrushStarting(MapControl mapControl, MouseEventArgs e)
		{
		}

		public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
		{
			base.OnKeyDown(mapControl, e);
			// Ctrl+T switches between drag and click-to-click strokes, but not in the middle of a
			// stroke.
			if ((!started) && (e.Control) && (e.KeyCode == Keys.T))
			{
				toggleMode = !toggleMode;
				e.Handled = true;
			}
			// Runs on every key, so pressing or releasing Ctrl or Alt updates the mode and the
			// preview colour at once.
			updateMode();
			// (Re)draw Brush!
			main.RefreshMaps(MapRefresh.Graphics);
		}

		public override void OnKeyUp(MapControl mapControl, KeyEventArgs e)
		{
			base.OnKeyUp(mapControl, e);
			updateMode();
			// (Re)draw Brush!
			main.RefreshMaps(MapRefresh.Graphics);
		}

		private void updateMode()
		{
			if (!this.started)
			{
				// Ctrl gives AddTo if the subclass allows it, otherwise CreateNew. Alt gives
				// CutFrom or Disabled and switches to the cut symbology. No modifier gives
				// CreateNew.
				if (CurrentKeyState.IsControlPressed())
				{
					if (IsAddingPossible)
					{
						brushElement.BrushMode = BrushMode.AddTo;
					}
					else
					{
						brushElement.BrushMode = BrushMode.CreateNew;
					}
					resultingPolygonElement.Symbology = main.FeatureEditingSettings.CombinedSketchSymbology;
				}
				else if (CurrentKeyState.IsAltPressed())
				{
					if (IsCuttingPossible)
					{
						brushElement.BrushMode = BrushMode.CutFrom;
					}
					else
					{
						brushElement.BrushMode = BrushMode.Disabled;
					}
					resultingPolygonElement.Symbology = main.FeatureEditingSettings.CombinedCutSymbology;
				}
				else
				{
					brushElement.BrushMode = BrushMode.CreateNew;
					resultingPolygonElement.Symbology = main.FeatureEditingSettings.CombinedSketchSymbology;
				}

			}
		}

		public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
		{
			brushElement.ActiveMapControl = mapControl;
			var pixelPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
			// The brush preview follows the cursor even when no stroke is running.
			brushElement.Center = new DPoint(pixelPos, main.SpatialReference);
			if (started)
			{
				addPoint(mapControl, pixelPos);
			}
			else
			{
				updateMode();
			}
			// (Re)draw Brush!
			main.RefreshMaps(MapRefresh.Graphics);
		}

		public override void OnMouseWheel(MapControl mapControl, MouseEventArgs e)
		{
			if (CurrentKeyState.IsShiftPressed() && !started && e.Delta != 0)
			{
				double brushSize = brushElement.BrushSize;
				// The step is the integer part of log10(2 × size), at least 0.1, times whole
				// notches of 120. Size 50 with delta -120 gives (int)2 = 2, so the size grows to
				// 52 before GetNiceNumber. Size 3 gives (int)0.78 = 0, so the step is 0.1. A delta
				// below 120 is truncated to 0 notches and changes nothing.
				double toChange = Math.Max((int)Math.Log10(brushSize * 2), 0.1) * Math.Abs(e.Delta / 120);
				// Wheeling toward the user (negative delta) grows the brush; wheeling away shrinks
				// it.
				if (e.Delta < 0)
					brushSize += toChange;
				else
					brushSize -= toChange;

				brushSize = MiscHelpers.GetNiceNumber(brushSize, 2);
				// Keeps the size positive, so the map radius can never become zero or negative.
				if (brushSize <= 0)
					brushSize = 0.1;

				brushElement.BrushSize = brushSize;

				//draw brush preview!
				main.RefreshMaps(MapRefresh.Graphics);
			}
			else
			{
				base.OnMouseWheel(mapControl, e);
				// The point under the cursor is read again after the base handler, since the base
				// handling may have moved the map under it.
				var newMapCoordinates = mapControl.MapInfo.PixelToMap(e.X, e.Y);
				brushElement.Center = new DPoint(newMapCoordinates, main.SpatialReference);
			}
		}

		public override void OnMouseLeave(MapControl mapControl, EventArgs e)
		{
			base.OnMouseLeave(mapControl, e);

			// A null center hides the brush preview while the cursor is off the map.
			brushElement.Center = null;

			//draw brush preview!
			main.RefreshMaps(MapRefresh.Graphics);

		}

	}

}
