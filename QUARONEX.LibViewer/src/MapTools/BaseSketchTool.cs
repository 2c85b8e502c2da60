/*
 * Base class for map tools that build a geometry from points the user places. It works in the 2D
 * map and, if the tool allows it, in the 3D viewer. On mouse move, the cursor position is snapped,
 * any pending constraint is applied, and the result is appended to the sketch for a moment so the
 * preview can be redrawn. A left click runs the same pipeline and keeps the step. The finish key
 * or a double-click builds the final geometry from the steps and passes it to the subclass through
 * GeometrySketched. Point tools skip the sketch: each click becomes a point geometry at once. The
 * sketch, the preview elements and the current constraint are shared by every handler, and the
 * elements are on the map only while the tool is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Drawing.Vector;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Helpers.AddPointConstraints;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Forms;
using System.Data.SqlTypes;
using System.Drawing;

namespace QUARONEX.LibViewer.MapTools
{
	public abstract partial class BaseSketchTool:BaseTool
	{
		/// <summary>
		/// Stores the shape settings and creates the sketch and its preview elements, which
		/// ActivateInternal later puts on the map. getLineSymbology and getFillSymbology are
		/// virtual and called here, so an override runs before the derived constructor body and
		/// cannot rely on fields set there.
		/// </summary>
		protected BaseSketchTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem,
			bool alsoWorksIn3D, GeometryType shapeType, bool zAware, bool sketchZAware, bool useFilledPolygon, SnappingOption allowVertexSnap,
			SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, bool? overrideShowMeasurement, params string[] requiredExtensions)
			: base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, requiredExtensions)
		{
			ShapeType = shapeType;
			ZAware = zAware;
			SketchZAware = sketchZAware;
			UseFilledPolygon = useFilledPolygon;

			this.sketch = new SketchStepManager();
			this.lineElement = new ShapeElement("EditSketch Line", null, getLineSymbology());
			this.polyElement = new ShapeElement("EditSketch Polygon", null, getFillSymbology());
			// The label starts with no position; updateShapeElement gives it one only when a
			// measurement text was produced.
			this.labelElement = new LabelElement("Measurement Label", string.Empty, null, main.FeatureEditingSettings.CombinedSketchSymbology);
			// In this class only DeactivateInternal touches this hint's point, clearing it.
			this.isTracingElement = new LabelElement("Is Tracing Hint Label", "t", null, main.FeatureEditingSettings.TracingHintSymbology);

			this.overrideShowMeasurement = overrideShowMeasurement;
			this.allowVertexSnap = allowVertexSnap;
			this.allowEdgeSnap = allowEdgeSnap;
			this.allowHelpLineSnap = allowHelpLineSnap;
			this.snapElementsHelper = new SnapElementsHelper(main);
		}
		/// <summary>
		/// Each of these three options is turned into a flag by IsSnappingEnabled on every snap;
		/// the help-line option feeds two of the flags.
		/// </summary>
		protected readonly SnappingOption allowVertexSnap;
		protected readonly SnappingOption allowEdgeSnap;
		protected readonly SnappingOption allowHelpLineSnap;
		/// <summary>
		/// True always shows the measurement label, false never does, and null defers to
		/// FeatureEditingSettings.ShowMeasurement.
		/// </summary>
		protected readonly bool? overrideShowMeasurement;
		protected readonly SnapElementsHelper snapElementsHelper;

		public readonly ShapeElement lineElement;
		public readonly ShapeElement polyElement;
		protected readonly LabelElement labelElement;
		protected readonly LabelElement isTracingElement;
		/// <summary>
		/// Holds only committed steps outside CheckMouseMove; the preview step is added and removed
		/// again inside AddTemporaryMouseMovePoint.
		/// </summary>
		public readonly SketchStepManager sketch;
		/// <summary>
		/// While true, a constraint is dropped after each click, removal or abort
		/// (ResetConstraint(false)); the keep-last-constraint key flips it so a constraint
		/// survives.
		/// </summary>
		protected bool resetConstraint = true;
		/// <summary>
		/// Set just before GeometrySketched: the single step's source for point tools, otherwise
		/// all step sources OR-ed together.
		/// </summary>
		protected SketchSource sketchSource;
		/// <summary>
		/// Last previewed map position; key handlers replay CheckMouseMove here so the preview
		/// reacts to key changes without a mouse move. Set to null on mouse leave and deactivation.
		/// </summary>
		protected DVector2? lastMouseMovePos;

		protected bool isTracingEnabledLocal;
		/// <summary>
		/// With ToggleTracingForAllTools on, reads and writes the flag shared on main so all tools
		/// switch together; otherwise the per-tool field. Changing that setting does not copy one
		/// value into the other.
		/// </summary>
		protected bool isTracingEnabled
		{
			get
			{
				if (main.FeatureEditingSettings.ToggleTracingForAllTools)
				{
					return main.IsAllToolsTracingEnabled;
        }
				else
				{
					return isTracingEnabledLocal;
        }
      }
			set
			{
				if (main.FeatureEditingSettings.ToggleTracingForAllTools)
				{
					main.IsAllToolsTracingEnabled = value;
        }
				else
				{
					isTracingEnabledLocal = value;
        }
      }
		}

		/// <summary>
		/// Applied to every preview and clicked step after snapping; null means unconstrained.
		/// </summary>
		protected IAddPointConstraint currentConstraint = null;
		public void SetConstraint(IAddPointConstraint constraint)
		{
			currentConstraint = constraint;
		}
		/// <summary>
		/// Without force it obeys the resetConstraint toggle. Force is used when the steps become
		/// invalid or the constraint dialog is not confirmed, so the constraint goes regardless.
		/// </summary>
		public void ResetConstraint(bool force = false)
		{
			if (resetConstraint || force)
			{
				currentConstraint = null;
            }
        }
		/// <summary>
		/// Decided once per sketch, on its first step, by DetermineMode.
		/// </summary>
		protected SketchToolMode CurrentMode { get; private set; }
		/// <summary>
		/// Receives the finished geometry: from AddPoint for point tools, from FinishSketch for all
		/// other shape types.
		/// </summary>
		protected abstract void GeometrySketched(DGeometry geometry);
		public GeometryType ShapeType { get; private set; }
		public bool ZAware { get; private set; }
		public bool SketchZAware { get; private set; }
		protected bool UseFilledPolygon { get; private set; }
		/// <summary>
		/// Line, Polyline, SinglePolygon and Polygon are interchangeable, since FinishSketch builds
		/// both lines and rings from the same steps. Any other type matches only itself. Example:
		/// Polyline to Polygon gives true; Point to MultiPoint gives false.
		/// </summary>
		public static bool IsSketchCompatible(GeometryType oldType, GeometryType newType)
		{
			if (oldType == newType)
				return true;

			switch (oldType)
			{
				case GeometryType.Line:
				case GeometryType.Polyline:
				case GeometryType.SinglePolygon:
				case GeometryType.Polygon:
					switch (newType)
					{
						case GeometryType.Line:
						case GeometryType.Polyline:
						case GeometryType.SinglePolygon:
						case GeometryType.Polygon:
							return true;
						default:
							return false;
					}
				default:
					return false;
			}
		}
		/// <summary>
		/// Returns whether any of the four settings changed. The steps are discarded only when the
		/// types are incompatible or SketchZAware flips. Example: Polyline to Polygon with the same
		/// SketchZAware returns true and keeps the steps; a change in ZAware alone never clears.
		/// </summary>
		protected bool UpdateShapeType(GeometryType shapeType, bool zAware, bool sketchZAware, bool useFilledPolygon)
		{
			bool changed = shapeType != ShapeType || zAware != ZAware || sketchZAware != SketchZAware || useFilledPolygon != UseFilledPolygon;
			bool clear = !IsSketchCompatible(ShapeType, shapeType) || sketchZAware != SketchZAware;

			ShapeType = shapeType;
			ZAware = zAware;
			SketchZAware = sketchZAware;
			UseFilledPolygon = useFilledPolygon;

			if (clear)
			{
				sketch.Clear();
				ResetConstraint(true);
			}

			return changed;
		}

		/// <summary>
		/// Used only by the constructor; once a sketch gets its first step, SetCurrentMode replaces
		/// these symbologies with settings values directly.
		/// </summary>
		protected virtual Symbology getFillSymbology()
		{
			return main.FeatureEditingSettings.SketchFillSymbology;
		}
		protected virtual Symbology getLineSymbology()
		{
			return main.FeatureEditingSettings.SketchLineSymbology;
		}

		#region events
		/// <summary>
		/// Keys are tested in a fixed order, and the first match is handled and returns. Only
		/// unmatched keys reach the base tool.
		/// </summary>
		public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
		{
			// Escape throws away the whole sketch and its graphics, lets the subclass react, and
			// keeps the constraint only if the keep toggle is on.
			if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;

				labelElement.point = null;
				lineElement.ClearGeometry();
				polyElement.ClearGeometry();
				sketch.Clear();
				this.SketchWasAborted();
				ResetConstraint(false);

				RefreshGraphics();
				return;
			}

			// Unlike the constraint keys below, finishing does not need a map control.
			if (CurrentKeyState.WasPressed(main.SpecialKeyControls.BeginEndSketch, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				FinishSketch();
				return;
			}

			if (mapControl != null && CurrentKeyState.WasPressed(main.SpecialKeyControls.SetSketchConstraint, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				OnAddConstraint(mapControl);
				return;
			}
			if (mapControl != null && CurrentKeyState.WasPressed(main.SpecialKeyControls.ToggleKeepLastSketchConstraint, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				// The message reports the keep state, so resetConstraint true is shown as Off.
				resetConstraint = !resetConstraint;
				main.ShowMessage(string.Format(ResLibViewerStrings.Keep_last_constraint_is__0_, resetConstraint ? ResLibViewerStrings.Off : ResLibViewerStrings.On), 2000);
				return;
			}
			if (mapControl != null && CurrentKeyState.WasPressed(main.SpecialKeyControls.Set90SketchConstraint, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				// The 90 and 180 keys install an angle constraint directly, without the dialog; it
				// then applies from the next preview on.
				SetConstraint(new AddPointAngleConstraint(QUARONEX.LibGo.Vector.Helpers.GeometryHelpers.DegreeToRadian(90f), true));
				return;
			}
			if (mapControl != null && CurrentKeyState.WasPressed(main.SpecialKeyControls.Set180SketchConstraint, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				SetConstraint(new AddPointAngleConstraint(QUARONEX.LibGo.Vector.Helpers.GeometryHelpers.DegreeToRadian(180f), true));
				return;
			}

			// Only for shape types where isTracingAllowed is true. The preview is replayed at once
			// so the new tracing state is visible without moving the mouse.
			if (isTracingAllowed && CurrentKeyState.WasPressed(main.SpecialKeyControls.ToggleSketchTracing, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				if (isTracingEnabled)
				{
					isTracingEnabled = false;
					main.ShowMessage(ResLibViewerStrings.Disabled_Sketch_Tracing, 2000);
				}
				else
				{
					isTracingEnabled = true;
					main.ShowMessage(ResLibViewerStrings.Enabled_Sketch_Tracing, 2000);
				}
				if (lastMouseMovePos != null && mapControl != null)
				{
					CheckMouseMove(mapControl, lastMouseMovePos.Value, out _);
                }
				return;
			}
			// These keys are only read through IsPressed inside the snapping code; pressing them
			// just replays the preview so it takes effect now, and OnKeyUp replays it again on
			// release.
			if (isTracingAllowed && 
				(CurrentKeyState.WasPressed(main.SpecialKeyControls.TemporaryDisableSnapping, CurrentKeyState.GetPressedKeyCode(e)) ||
					CurrentKeyState.WasPressed(main.SpecialKeyControls.TemporaryDisableTracing, CurrentKeyState.GetPressedKeyCode(e))))
			{
				e.Handled = true;
				if (lastMouseMovePos != null && mapControl != null)
				{
					CheckMouseMove(mapControl, lastMouseMovePos.Value, out _);
				}
				return;
			}

			// After the steps are reversed, the preview is redrawn and the constraint is reset
			// subject to the toggle.
			if (CurrentKeyState.WasPressed(main.SpecialKeyControls.ReverseSketch, CurrentKeyState.GetPressedKeyCode(e)))
			{
				e.Handled = true;
				this.sketch.Reverse();
				ResetConstraint(false);
				this.updateShapeElement();
				return;
			}

			// Any other key goes to the base tool, and the preview is then recomputed at the last
			// cursor position.
			base.OnKeyDown(mapControl, e);

			if (lastMouseMovePos != null && mapControl != null)
			{
				CheckMouseMove(mapControl, lastMouseMovePos.Value, out _);
            }
		}

		protected virtual void SketchWasAborted()
		{

		}

		/// <summary>
		/// Opens the constraint dialog modally for this tool and map; any result other than OK
		/// clears the constraint even when keep-last is on.
		/// </summary>
		protected virtual void OnAddConstraint(MapControl mapControl)
		{
			if (GuiHelpers.ShowDialogEx(new AddPointConstraintForm(this, mapControl.MapInfo)) != DialogResult.OK)
			{
				ResetConstraint(true);
            }
		}

		/// <summary>
		/// Replaying the preview on release makes a released temporary-disable key restore snapping
		/// or tracing immediately.
		/// </summary>
		public override void OnKeyUp(MapControl mapControl, KeyEventArgs e)
		{
			base.OnKeyUp(mapControl, e);

			if (lastMouseMovePos != null && mapControl != null)
			{
				CheckMouseMove(mapControl, lastMouseMovePos.Value, out _);
			}
		}

		/// <summary>
		/// The default always starts a new geometry; overrides can choose AddTo, CutFrom or
		/// Disabled from the first position.
		/// </summary>
		protected virtual SketchToolMode DetermineMode(DrawMapInfo mapInfo, DVector3 pos)
		{
			return SketchToolMode.CreateNew;
		}
		/// <summary>
		/// CutFrom gets the cut symbology; AddTo, CreateNew and any other mode get the sketch
		/// symbology.
		/// </summary>
		private void SetCurrentMode(SketchToolMode mode)
		{
			CurrentMode = mode;
			// set symbology
			switch (CurrentMode)
			{
				case SketchToolMode.AddTo:
					polyElement.Symbology = main.FeatureEditingSettings.SketchFillSymbology;
					lineElement.Symbology = main.FeatureEditingSettings.SketchLineSymbology;
					break;
				case SketchToolMode.CutFrom:
					polyElement.Symbology = main.FeatureEditingSettings.CutFillSymbology;
					lineElement.Symbology = main.FeatureEditingSettings.CutLineSymbology;
					break;
				default:
					polyElement.Symbology = main.FeatureEditingSettings.SketchFillSymbology;
					lineElement.Symbology = main.FeatureEditingSettings.SketchLineSymbology;
					break;
			}
		}
		public void AddPoint(DrawMapInfo mapInfo, DVector3 pos, SketchSource sketchSource)
		{
			this.AddPoint(mapInfo, new SketchStep(pos, sketchSource));
		}
		/// <summary>
		/// The mode is chosen from the first step's snapped position. A Disabled mode drops the
		/// step, so the sketch stays empty and the next click chooses again. Point tools emit a
		/// geometry immediately and store nothing.
		/// </summary>
		public virtual void AddPoint(DrawMapInfo mapInfo, SketchStep step)
		{
			if (this.sketch.StepCount == 0)
			{
				SetCurrentMode(DetermineMode(mapInfo, step.BestSnapPosition));
			}
			if (this.CurrentMode == SketchToolMode.Disabled)
				return;

			if (this.ShapeType == GeometryType.Point)
			{
				DGeometry geometry = new DPoint(step.BestSnapPosition, main.SpatialReference, ZAware);
				this.sketchSource = step.SketchSource;
				this.GeometrySketched(geometry);
			}
			else
			{
				this.sketch.AddStep(step);
				this.updateShapeElement();
			}
		}

		/// <summary>
		/// Does nothing for point tools or an empty sketch.
		/// </summary>
		public void RemoveLastPoint()
		{
			if (this.ShapeType != GeometryType.Point && this.sketch.StepCount > 0)
			{
				this.sketch.RemoveLastStep();
				ResetConstraint(false);
				updateShapeElement();
			}
		}
		/// <summary>
		/// When true, FinishSketch may fall back to a point if no line or polygon could be built
		/// from a single step.
		/// </summary>
		public virtual bool AllowFallbackPointGeometry => false;
		/// <summary>
		/// Only MultiPoint, Polyline and Polygon produce a geometry; other non-point types leave it
		/// null. A Polyline needs ConstructLine to return a line, and a Polygon needs the closed
		/// line to have more than three points, with both cleaned afterwards. For point tools only
		/// the snap marker is reset.
		/// </summary>
		public virtual void FinishSketch()
		{
			this.snapElementsHelper.ResetSnap();
			if (ShapeType != GeometryType.Point)
			{
				labelElement.point = null;
				lineElement.ClearGeometry();
				polyElement.ClearGeometry();

				DGeometry geometry = null;
				switch (ShapeType)
				{
					case GeometryType.MultiPoint:
						geometry = this.sketch.ConstructMultiPoint(main.SpatialReference, ZAware);
						break;
					case GeometryType.Polyline:
						DLine line = this.sketch.ConstructLine(false, main.SpatialReference, ZAware);
						if (line != null)
						{
							geometry = GeometryOperator.CleanGeometry(new DPolyline(line), true)?.GetLineComponents();
						}
						break;
					case GeometryType.Polygon:
						DLine ring = this.sketch.ConstructLine(true, main.SpatialReference, ZAware);
						if (ring != null && ring.PointCount > 3)
						{
							geometry = GeometryOperator.CleanGeometry(new DMultiPolygon(new DSinglePolygon(new DRing(ring.Points, ring.PointHeights, ring.SpatRef))), true)?.GetPolygonComponents();
						}
						break;
				}
				// Requires exactly one step whose LinePart is null.
				if (geometry == null && AllowFallbackPointGeometry && this.sketch.StepCount == 1 && this.sketch.Steps[0].LinePart == null)
				{
					geometry = new DPoint(this.sketch.Steps[0].BestSnapPosition, main.SpatialReference, ZAware);
				}

				sketchSource = SketchSource.None;
				if (this.sketch.StepCount > 0)
				{
					// Aggregate without a seed throws on an empty sequence, which the StepCount
					// check prevents.
					sketchSource = this.sketch.Steps.Select(s => s.SketchSource).Aggregate((a, b) => a | b);
				}

				// A veto keeps the steps, but the elements were already cleared above, so they
				// stay empty until the next preview or update redraws them.
				if (!this.CanFinishSketch(geometry))
					return;

				// The steps are cleared before GeometrySketched runs, so the subclass sees an
				// empty sketch. A null geometry still clears the sketch, with no callback.
				sketch.Clear();
				ResetConstraint(false);

				RefreshGraphics();

				if (geometry != null)
				{
					GeometrySketched(geometry);
				}
			}
		}
		/// <summary>
		/// Receives the built geometry, which may be null; returning false keeps the sketch open.
		/// </summary>
		protected virtual bool CanFinishSketch(DGeometry newGeometry)
		{
			return true;
		}
		/// <summary>
		/// Rebuilds all preview graphics from the current steps, using SketchZAware where
		/// FinishSketch uses ZAware. One step is drawn as a multipoint. For Polygon with two or
		/// more steps, the closed line is drawn, and a cleaned fill is added when UseFilledPolygon
		/// is set and the line has at least four points. Errors while cleaning are swallowed and
		/// leave no fill.
		/// </summary>
		protected virtual void updateShapeElement()
		{
			labelElement.point = null;
			lineElement.ClearGeometry();
			polyElement.ClearGeometry();

			string labelText = null;

			if (ShapeType == GeometryType.Polygon && sketch.StepCount > 0)
			{
				if (sketch.StepCount > 1)
				{
					var line = sketch.ConstructLine(true, main.SpatialReference, SketchZAware);
					lineElement.geometry = line;

					if (UseFilledPolygon)
					{
						try
						{
							if (line != null && line.PointCount >= 4)
							{
								var cleanPoly = GeometryOperator.CleanGeometry(new DMultiPolygon(new DSinglePolygon(line.Points, main.SpatialReference)), true)?.GetPolygonComponents();
								polyElement.geometry = cleanPoly;
							}
						}
						catch { }
					}

					// The label shows the area when a fill exists, otherwise only the length
					// between the line's first two points. Example: two polygon clicks give no
					// fill, so the first segment's length is shown.
					if ((overrideShowMeasurement == true) || (overrideShowMeasurement == null && this.main.FeatureEditingSettings.ShowMeasurement))
					{
						if (polyElement.geometry != null)
						{
							labelText = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricAreaString(polyElement.geometry, main.FeatureEditingSettings.AreaUnit);
						}
						else if (line != null)
						{
							labelText = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricLengthString(new DPolyline(new DLine(new List<DVector3>() { line.getV3(0), line.getV3(1) }, main.SpatialReference, SketchZAware)), main.FeatureEditingSettings.LengthUnit);
						}
					}
				}
				else
				{
					lineElement.geometry = sketch.ConstructMultiPoint(main.SpatialReference, SketchZAware);
				}

			}
			else if (ShapeType == GeometryType.Polyline && sketch.StepCount > 0)
			{
				if (sketch.StepCount > 1)
				{
					lineElement.geometry = sketch.ConstructLine(false, main.SpatialReference, SketchZAware);

					if ((overrideShowMeasurement == true) || (overrideShowMeasurement == null && this.main.FeatureEditingSettings.ShowMeasurement))
					{
						DGeometry measureGeometry = lineElement.geometry;
						// When the tool is not Z-aware, the measured geometry first goes through
						// CreateAdjusted with false, so the length follows ZAware rather than
						// SketchZAware.
						if (measureGeometry != null && !ZAware)
						{
							measureGeometry = measureGeometry.CreateAdjusted(measureGeometry.SpatRef, false);
						}
						labelText = QUARONEX.LibGo.CoordinateSystems.SpatRefHelpers.GetMetricLengthString(measureGeometry, main.FeatureEditingSettings.LengthUnit);
					}
				}
				else
				{
					lineElement.geometry = sketch.ConstructMultiPoint(main.SpatialReference, SketchZAware);
				}
			}
			else if (ShapeType == GeometryType.MultiPoint && sketch.StepCount > 0)
			{
				lineElement.geometry = sketch.ConstructMultiPoint(main.SpatialReference, SketchZAware);
			}

			// The label sits at the last position, which during a mouse move is the temporarily
			// added cursor step.
			if (!String.IsNullOrEmpty(labelText) && sketch.StepCount > 0)
			{
				labelElement.Text = labelText;
				labelElement.point = new DPoint(sketch.GetLastPosition(), main.SpatialReference, false);
			}

			RefreshGraphics();
		}

		public override Cursor MapCursor => Cursors.Cross;

		/// <summary>
		/// Does nothing unless the tool is enabled. The elements are added, then updateShapeElement
		/// draws any steps still in the sketch.
		/// </summary>
		protected override void ActivateInternal()
		{
			if (IsEnabled)
			{
				base.ActivateInternal();
				snapElementsHelper.AddElements();
				main.GraphicElements.Add(polyElement);
				main.GraphicElements.Add(lineElement);
				main.GraphicElements.Add(labelElement);
				main.GraphicElements.Add(isTracingElement);
				updateShapeElement();
			}
		}

		/// <summary>
		/// Removes and clears every element and discards the steps and the last cursor position;
		/// the constraint survives only if keep-last is on.
		/// </summary>
		protected override void DeactivateInternal()
		{
			base.DeactivateInternal();
			main.GraphicElements.Remove(isTracingElement);
			main.GraphicElements.Remove(labelElement);
			main.GraphicElements.Remove(lineElement);
			main.GraphicElements.Remove(polyElement);
			snapElementsHelper.RemoveElements();
			isTracingElement.point = null;
			labelElement.point = null;
			lineElement.ClearGeometry();
			polyElement.ClearGeometry();
			lastMouseMovePos = null;
			sketch.Clear();
			ResetConstraint(false);
			RefreshGraphics();
		}
		/// <summary>
		/// Forgetting the position stops key handlers from replaying the preview; the redraw then
		/// shows only the committed steps.
		/// </summary>
		public override void OnMouseLeave(MapControl mapControl, EventArgs e)
		{
			base.OnMouseLeave(mapControl, e);
			lastMouseMovePos = null;
			updateShapeElement();
		}
		/// <summary>
		/// Tracing is offered only for Polyline and Polygon unless an override says otherwise.
		/// </summary>
		protected virtual bool isTracingAllowed
		{
			get
			{
				switch (this.ShapeType)
				{
					case GeometryType.Polyline:
					case GeometryType.Polygon:
						return true;
					default:
						return false;
				}
			}
		}
		/// <summary>
		/// Called for every preview and click, so each snap gets a new helper built with the
		/// sketch's cached work layer.
		/// </summary>
		public virtual SnappingHelper GetSnappingHelper()
		{
			return new AllLayersSnappingHelper(main, sketch.CachedWorkLayer);
		}
		/// <summary>
		/// A left click runs the same snap-and-constraint pipeline as CheckMouseMove but shows no
		/// snap marker. Snapping is skipped only when the disable key is both available and
		/// pressed.
		/// </summary>
		public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseDown(mapControl, e);

			if (e.Button == MouseButtons.Left)
			{
				DVector2 mousePos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
				// Z is 0 unless the sketch is Z-aware, in which case it comes from GetPointHeight.
				DVector3 point = new DVector3(ref mousePos, 0d);
				if (SketchZAware)
				{
					point.Z = GetPointHeight(mousePos);
				}

				SketchStep finalStep;
				if (!mapControl.Main.SpecialKeyControls.TemporaryDisableSnapping.IsAvailable || !CurrentKeyState.IsPressed(mapControl.Main.SpecialKeyControls.TemporaryDisableSnapping))
				{
					var addSnapGeometries = (currentConstraint as AddPointAngleConstraint)?.GetAdditionalSnapGeometries(mapControl.MapInfo, sketch);
					// Tracing is used only when no constraint is set, it is enabled and allowed,
					// and the temporary-disable-tracing key is not held.
					bool tracing = currentConstraint == null && isTracingEnabled && isTracingAllowed &&
							(!mapControl.Main.SpecialKeyControls.TemporaryDisableTracing.IsAvailable || !CurrentKeyState.IsPressed(mapControl.Main.SpecialKeyControls.TemporaryDisableTracing));
					finalStep = SketchStepManager.DetermineSketchStep(mapControl, point, sketch.Steps, sketch.SketchSnapInfo, tracing,
						main.FeatureEditingSettings.SnapSketch,
						IsSnappingEnabled(allowVertexSnap),
						IsSnappingEnabled(allowEdgeSnap),
						true,
						IsSnappingEnabled(allowHelpLineSnap),
						IsSnappingEnabled(allowHelpLineSnap),
						true,
						addSnapGeometries,
						this.SketchZAware, GetPointHeight, out _, out ISnapInfo best, out Snapped bestGeomSnapped, out _, out _,
						GetSnappingHelper()
					);
				}
				else
				{
					finalStep = new SketchStep(point, SketchSource.Viewer2D);
				}

				// The constraint may rewrite the snapped step; it is then reset subject to the
				// toggle before the step is added.
				currentConstraint?.ApplyConstraint(mapControl.MapInfo, this.SketchZAware ? GetPointHeight : null, sketch, ref finalStep);
				ResetConstraint(false);

				this.AddPoint(mapControl.MapInfo, finalStep);
			}
			else if (e.Button == MouseButtons.Right)
			{
				// A right click on a non-empty sketch removes the last step and redraws the
				// preview from the new end. If that leaves the sketch empty, CheckMouseMove does
				// not redraw, so updateShapeElement clears the graphics. A right click on an empty
				// sketch opens the context menu.
				if (this.ShapeType != GeometryType.Point && this.sketch.StepCount > 0)
				{
					this.sketch.RemoveLastStep();
					ResetConstraint(false);
					CheckMouseMove(mapControl, mapControl.MapInfo.PixelToMap(e.X, e.Y), out bool redrawDone);
					if (!redrawDone)
					{
						updateShapeElement();
					}
				}
				else
				{
					ShowContextMenu(mapControl, e);
				}
			}
		}
		protected virtual void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
		{

		}
		/// <summary>
		/// The preview runs between SuspendDrawing and ResumeDrawing; the finally ensures drawing
		/// resumes even if snapping throws.
		/// </summary>
		public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
		{
			main.SuspendDrawing();
			try
			{
				DVector2 mousePos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
				CheckMouseMove(mapControl, mousePos, out _);
			}
			finally
			{
				main.ResumeDrawing();
			}
		}
		/// <summary>
		/// Previews the next step at the cursor: the position is snapped as a click would snap it
		/// (see OnMouseDown), the snap is shown, and the rubber band is drawn to it once the sketch
		/// has a step. redrawDone tells whether the shape was redrawn.
		/// </summary>
		protected virtual void CheckMouseMove(MapControl mapControl, DVector2 mousePos, out bool redrawDone)
		{
			lastMouseMovePos = mousePos;
			redrawDone = false;
			DVector3 point = new DVector3(mousePos, SketchZAware ? GetPointHeight(mousePos) : 0d);

			SketchStep step;
			if (!mapControl.Main.SpecialKeyControls.TemporaryDisableSnapping.IsAvailable || !CurrentKeyState.IsPressed(mapControl.Main.SpecialKeyControls.TemporaryDisableSnapping))
			{
				var addSnapGeometries = (currentConstraint as AddPointAngleConstraint)?.GetAdditionalSnapGeometries(mapControl.MapInfo, sketch);
				bool tracing = currentConstraint == null && isTracingEnabled && isTracingAllowed &&
						(!mapControl.Main.SpecialKeyControls.TemporaryDisableTracing.IsAvailable || !CurrentKeyState.IsPressed(mapControl.Main.SpecialKeyControls.TemporaryDisableTracing));
				step = SketchStepManager.DetermineSketchStep(mapControl, point, sketch.Steps, sketch.SketchSnapInfo, tracing,
					main.FeatureEditingSettings.SnapSketch,
					IsSnappingEnabled(allowVertexSnap),
					IsSnappingEnabled(allowEdgeSnap),
					true,
					IsSnappingEnabled(allowHelpLineSnap),
					IsSnappingEnabled(allowHelpLineSnap),
					true,
					addSnapGeometries,
					this.SketchZAware, GetPointHeight, out _, out ISnapInfo best, out Snapped bestGeomSnapped, out _, out _,
					GetSnappingHelper()
				);
				// Only the preview shows where the position snapped; OnMouseDown computes the same
				// snap without displaying it.
				snapElementsHelper.UpdatePointSnap(mapControl, best, bestGeomSnapped, step.BestSnapPosition.getVec2());
			}
			else
			{
				step = new SketchStep(point, SketchSource.Viewer2D);
				snapElementsHelper.ResetSnap();
			}
			// The constraint is applied after snapping, as on a click, so the previewed point
			// matches what a click would add.
			currentConstraint?.ApplyConstraint(mapControl.MapInfo, this.SketchZAware ? GetPointHeight : null, sketch, ref step);

			// Point tools and empty sketches get only the snap marker and no rubber band.
			if (this.ShapeType != GeometryType.Point && this.sketch.StepCount > 0)
			{
				AddTemporaryMouseMovePoint(mapControl.MapInfo, step);
				redrawDone = true;
			}
			RefreshGraphics();
		}

		/// <summary>
		/// Adds the preview step, redraws, and removes it again, so the sketch is unchanged
		/// afterwards; overrides must keep that balance.
		/// </summary>
		protected virtual void AddTemporaryMouseMovePoint(DrawMapInfo mapInfo, SketchStep step)
		{
			this.sketch.AddStep(step);
			this.updateShapeElement();
			this.sketch.RemoveLastStep();
		}
		#endregion events

		/// <summary>
		/// The double-click's own click already added a step through OnMouseDown, so it is removed
		/// before finishing.
		/// </summary>
		public override void OnMouseDoubleClick(MapControl mapControl, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.sketch.RemoveLastStep();
				this.FinishSketch();
			}
		}
		#region 3d events
		/// <summary>
		/// 3D points skip snapping and constraints and are added at the ray's intersection. The map
		/// info passed is null, so DetermineMode overrides receive null here.
		/// </summary>
		public override void OnMainButtonDown(ViewerControl viewer, in DRay ray, in Point? mousePos)
		{
			if (this.AlsoWorksIn3D && viewer.Session.UserInput.getObjectAt(IntersectMode.Normal, in ray, out var ii) != null)
			{
				this.AddPoint(null, ii.isec, SketchSource.Viewer3D);
			}
		}

		public override void OnMainButtonDoubleClick(ViewerControl viewer)
		{
			if (this.AlsoWorksIn3D)
			{
				this.FinishAddingPoints();
			}
		}

		/// <summary>
		/// Removing a point from 3D goes through RemoveLastPoint, which also resets the constraint
		/// subject to the toggle.
		/// </summary>
		public override void OnSecondaryButtonUp(ViewerControl viewer)
		{
			if (this.AlsoWorksIn3D)
			{
				this.RemoveLastPoint();
			}
		}

		#endregion

		public virtual bool SetHeightsToDem
		{
			get
			{
				return main.FeatureEditingSettings.SetHeightsToDem;
			}
		}
		/// <summary>
		/// Uses the DEM height when SetHeightsToDem is on and main returns a height; otherwise
		/// DefaultHeight.
		/// </summary>
		public virtual double GetPointHeight(DVector2 pos)
		{
			if (SetHeightsToDem && main.TryGetPointHeight(pos, out double z))
			{
				return z;
			}
			else
			{
				return main.FeatureEditingSettings.DefaultHeight;
			}
		}

		public void FinishAddingPoints()
		{
			FinishSketch();
		}

		/// <summary>
		/// Only the graphics layer of the maps is refreshed.
		/// </summary>
		protected void RefreshGraphics()
		{
			main.RefreshMaps(MapRefresh.Graphics);
		}
	}
}
