/*
 * Builds a new polyline feature along the centre line of the polygons a sketch runs through. Each
 * left click without Ctrl selects, from checked selectable polygon layers, the features that
 * contain the latest sketch point; a right click drops selected polygons that no sketch step lies
 * in. After each click GetCenterLine redraws the preview element. When the sketch ends,
 * GeometrySketched computes a finer line from the same selection, adds heights for Z-aware layers,
 * and creates, selects and optionally opens the feature in the edited layer. GetStatus disables
 * and deactivates the tool unless that layer is an editable polyline layer that allows new
 * features.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer;

namespace QUARONEX.LibViewer.MapTools
{
	public class CenterLineTool : BaseSketchTool
	{

		private readonly ShapeElement centerLineElement;
		/// <summary>
		/// Layer and feature pairs picked during the current sketch; GetCenterLine joins their
		/// geometries.
		/// </summary>
		private UniqueList<(FeatureLayer, FeatureRow)> selectedFeatures = new UniqueList<(FeatureLayer, FeatureRow)>();

		public CenterLineTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.CreateCenterLine, ResLibViewerImages.CenterLine, arrangeable, _button, _menuItem, false, GeometryType.Polyline, false, false, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, false, "AdvancedFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
			centerLineElement = new ShapeElement("CenterLine", null, main.FeatureEditingSettings.HelpLineSnapSymbology);
		}

		public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseDown(mapControl, e);
			// Drawing is suspended for all changes and resumed in finally; exceptions are logged,
			// not rethrown.
			main.SuspendDrawing();
			try
			{
				if (e.Button == MouseButtons.Left)
				{
					// Choose polygon
					if (sketch.StepCount == 1)
					{
						// Runs only on the first sketch step, so the selection from an earlier
						// sketch does not carry over.
						main.ClearFeatureSelection();
						selectedFeatures.Clear();
					}
					// With Ctrl held, the click adds a step without picking polygons.
					if (!CurrentKeyState.IsControlPressed())
					{
						// A layer is searched when it is checked (in the combined states with a
						// multi cursor, else in this map's tree), holds polygons and allows
						// feature selection.
						Func<FeatureLayer, bool> selectableLayers = l => (main.ShowMultiCursor ? main.CombinedLayerCheckStates.IsFullyChecked(l) : mapControl.LayerNodeStates.IsFullyChecked(l)) && l.ShapeType == GeometryType.Polygon && l.FeatureSelectable;
						// Do not allow multiple selection while sketching
						var layers = (selectedFeatures.Count == 0 || CurrentKeyState.IsShiftPressed()) ? main.FeatureLayers.Where(selectableLayers).ToList() : selectedFeatures.Select(s => s.Item1).ToList();
						// With nothing selected yet, or with Shift held, every such layer is
						// searched; otherwise only the layers that already hold selected polygons.
						foreach (var layer in layers)
						{
							// Picks the features whose polygon contains the latest sketch point.
							var features = layer.Where(f => f.Geometry is DMultiPolygon g && g.IsInsideSimple(sketch.GetLastPosition().getVec2())).ToList();
							layer.SetFeatureSelection(true, false, features);
							selectedFeatures.AddRange(features.Select(f => (layer, f)));
						}
					}
				}
				else if (e.Button == MouseButtons.Right)
				{
					// Unselect polygons
					var selected = selectedFeatures.ToArray();
					for (int i = 0; i < selected.Length; i++)
					{
						var selectedFeature = selected[i];
						// Drops each selected polygon that no remaining step lies in.
						if (!sketch.Steps.Any(p => selectedFeature.Item2.Geometry is DMultiPolygon g && g.IsInsideSimple(p.BestSnapPosition.getVec2())))
						{
							selectedFeatures.Remove(selectedFeature);
							selectedFeature.Item1.SetFeatureSelection(true, true, selectedFeature.Item2);
						}
					}
				}

				// The preview uses final false, the coarser densification; with fewer than two
				// points or no selection it becomes null.
				centerLineElement.geometry = GetCenterLine(sketch.ConstructLine(false, main.SpatialReference, SketchZAware), false);

				main.RefreshMaps(MapRefresh.Graphics);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				main.ResumeDrawing();
			}
		}

		protected override void ActivateInternal()
		{
			base.ActivateInternal();

			main.GraphicElements.Add(centerLineElement);

			main.RefreshMaps(MapRefresh.Graphics);
		}
		/// <summary>
		/// Keeps the sketch, the selection and the preview instead of running the base
		/// deactivate-and-activate cycle.
		/// </summary>
		protected override void ReactivateInternal()
		{
			updateShapeElement();
		}

		protected override void DeactivateInternal()
		{
			base.DeactivateInternal();

			centerLineElement.geometry = null;

			main.GraphicElements.Remove(centerLineElement);

			main.RefreshMaps(MapRefresh.Graphics);
		}

		public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
		{
			base.OnKeyDown(mapControl, e);

			// Delete is marked handled whenever the edited layer has a selection, even if that
			// layer forbids deleting.
			if (e.KeyCode == Keys.Delete && main.EditedFeatureLayer.SelectedFeatures.Count > 0)
			{
				e.Handled = true;
				if (main.EditedFeatureLayer.AllowDeleteFeatures)
				{
					main.EditedFeatureLayer.AskAndDeleteFeatures(main.EditedFeatureLayer.SelectedFeatures.ToArray());
				}
			}

		}

		protected override void SketchWasAborted()
		{
			// Only the preview is cleared; the polygon selection stays.
			centerLineElement.geometry = null;
		}

		protected override void GeometrySketched(DGeometry geometry)
		{
			main.SuspendDrawing();
			try
			{
				centerLineElement.geometry = null;

				main.RefreshMaps(MapRefresh.Graphics);

				// Only the first line of the sketch is used, with the finer densification; a
				// non-polyline geometry gives null and the message below.
				var centerLine = GetCenterLine((geometry as DPolyline)?.Lines[0], true);
				if (centerLine != null)
				{
					// For Z-aware layers each vertex gets either a height from the DEM or the
					// default height, depending on SetHeightsToDem.
					if (main.EditedFeatureLayer.ZAware)
					{
						// Slightly (but careless) modified copy of FeatureLayerManager.GetSketchGeometriesWithHeights()
						var newLines = new List<DLine>();
						foreach (var line in centerLine.Lines)
						{
							newLines.Add(new DLine(line.Points,
								SetHeightsToDem ? main.GetPointHeights(line.Points, main.FeatureEditingSettings.DefaultHeight)
									: ImmutableArrayEx.CreateRepeated(line.Points.Length, main.FeatureEditingSettings.DefaultHeight), centerLine.SpatRef));
						}
						centerLine = DPolyline.Create(newLines.ToImmutableArray());
					}

					main.ClearFeatureSelection();

					// BeginUpdate is matched by EndUpdate in finally, even if creating the feature
					// throws.
					main.BeginUpdate();

					try
					{
						// May return null; then nothing is selected and no form opens.
						var feature = main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
						if (feature != null)
						{
							feature.Geometry = centerLine;
							main.EditedFeatureLayer.SetFeatureSelection(true, false, feature);
						}

						if (feature?.IsValid() == true)
						{
							// The attributes form opens when the setting asks for it or when Alt
							// is held.
							if (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed())
							{
								if (!main.EditedFeatureLayer.IsWorkLayer)
								{
									// Do not display the form for Work layers, since their attributes don't go to the target layer
									// so any edits to it would be pretty useless
									main.EditedFeatureLayer.ShowAttributesForm(feature);
								}
							}
						}
					}
					finally
					{
						main.EndUpdate();
					}
				}
				else
				{
					MessageBoxEx.Show(ResLibViewerStrings.The_center_line_could_not_be_created_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
				}
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				main.ResumeDrawing();
			}
		}

		/// <summary>
		/// The centre line from the first to the last point of the sketch through the selected
		/// polygons (joined into one), or null without such a line. The preview (final false) is
		/// densified more coarsely than the line that is created.
		/// </summary>
		private DPolyline? GetCenterLine(DLine? sketchLine, bool final)
		{
			if (sketchLine == null || sketchLine.PointCount < 2 || selectedFeatures.Count == 0)
			{
				return null;
			}
			List<DMultiPolygon> polygons = selectedFeatures.Select(s => s.Item2.Geometry).OfType<DMultiPolygon>().ToList();
			// A single polygon is used as it is; several are merged by a cascaded union.
			DMultiPolygon? union = polygons.Count == 1 ? polygons[0] : GeometryOperator.ComputeUnionCascaded(polygons);
			// Prefers the part of the union that contains the sketch start, else its first part.
			DSinglePolygon? polygon = union?.Polygons.FirstOrDefault(p => p.IsInsideSimple(sketchLine.StartPoint)) ?? union?.Polygons.FirstOrDefault();
			if (polygon == null)
			{
				return null;
			}
			// Step length relative to the outer ring: a ring 5000 long gives 5 for the created
			// line and 50 for the preview.
			double maxL = polygon.ExRing.Length / (final ? 1000 : 100);
			DLine? line = QUARONEX.LibGo.Vector.Helpers.CenterLine.Create(polygon.ExRing, sketchLine.StartPoint, sketchLine.EndPoint, maxL);
			return line == null ? null : DPolyline.Create(line);
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);

			// Requires an edited layer that is in edit mode, allows new features and holds
			// polylines.
			enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowCreateFeatures && main.EditedFeatureLayer.ShapeType == GeometryType.Polyline;

			if (!enabled)
			{
				// Being disabled also switches the tool off if it is active.
				Deactivate();
			}
		}
	}
}
