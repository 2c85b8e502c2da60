/*
 * A map tool that moves, or deletes, one vertex at the same position in several selected features
 * of editable, fully checked layers at once. A left click either reuses the marked vertex or snaps
 * the cursor and, with nothing selected, selects the features that have a vertex there. It then
 * resolves a vertex id in every selected row and refuses to continue unless each row has one.
 * Mouse moves preview the moved geometries through per-row shape elements, and mouse up writes
 * them back. A right click changes the selection, or on the marker offers to delete the vertex.
 * The fields selectedFeatures, startMovePosition, vertexElement and useStickyMove carry state
 * between these handlers.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

#endregion

namespace QUARONEX.LibViewer.MapTools
{
	public class MultiMoveVertexTool : BaseTool
	{
		private readonly SnapElementsHelper snapElementsHelper;
		private readonly ShapeElement vertexElement;
		private DPoint startMovePosition;

		/// <summary>
		/// While true, a cursor within StickyMoveTolerance pixels of startMovePosition is pinned to
		/// that position instead of snapping. Leaving the tolerance clears it until the next pick
		/// or drop sets it again.
		/// </summary>
		private bool useStickyMove;

		/// <summary>
		/// Per layer, each row with its vertex id, its preview element and the geometry captured at
		/// pick time. Non-null only after a left click resolved a vertex in every selected row. Its
		/// preview elements are then in main.GraphicElements until ResetSelectedFeatures removes
		/// them.
		/// </summary>
		private List<(FeatureLayer lyr, List<(FeatureRow row, VertexId id, ShapeElement shapeElement, DGeometry vertexPos)> rowsNId)> selectedFeatures;
		/// <summary>
		/// Last pointer position in map units, replayed by the key handlers so the preview and snap
		/// marker refresh without a mouse move.
		/// </summary>
		private DVector2? lastMouseMovePos;

		public MultiMoveVertexTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.Move_Common_Vertex, ResLibViewerImages.MultiMoveVertex, arrangeable, _button, _menuItem, false, new[] { "AdvancedFeatureEditTools" })
		{
			Category = ResLibViewerStrings.Feature_Editing;
			snapElementsHelper = new SnapElementsHelper(main);
			// Marker of the picked vertex; its geometry and startMovePosition are set and cleared
			// together throughout the tool.
			vertexElement = new ShapeElement("Vertex Element", null, main.FeatureEditingSettings.DeleteVertexSymbology);
		}

		protected override void ActivateInternal()
		{
			base.ActivateInternal();
			main.GraphicElements.Add(vertexElement);
			snapElementsHelper.AddElements();
			main.RefreshMaps(MapRefresh.Graphics);
		}

		protected override void DeactivateInternal()
		{
			base.DeactivateInternal();
			// Preview elements are removed before the marker itself, so nothing of the tool stays
			// drawn after deactivation.
			ResetSelectedFeatures();
			vertexElement.geometry = null;
			startMovePosition = null;
			main.GraphicElements.Remove(vertexElement);
			snapElementsHelper.RemoveElements();
			main.RefreshMaps(MapRefresh.Graphics);
		}

		private List<FeatureLayer> GetLayers(MapControl mapControl)
		{
			// Uses the combined check states when the multi-cursor is shown, otherwise the map's
			// own layer tree; only layers in editing mode qualify.
			return main.FeatureLayers.Where(l => (main.ShowMultiCursor ? main.CombinedLayerCheckStates.IsFullyChecked(l) : mapControl.LayerNodeStates.IsFullyChecked(l)) && l.Editing).ToList();
		}

		private List<(FeatureLayer, List<FeatureRow>)> GetAllSelectedFeatures(List<FeatureLayer> layers)
		{
			// Layers without a selection are dropped, so an empty result means nothing is selected
			// in any of them. Rows come in reverse order of SelectedFeatures.
			return layers.Where(l => l.SelectedFeaturesCount > 0).Select(fl => (fl, fl.SelectedFeatures.Reverse().ToList())).ToList();
		}

		public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
		{
			main.SuspendDrawing();
			try
			{
				var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
				if (e.Button == MouseButtons.Right)
				{
					// The pixel snap distance is scaled by MinCellSize into map units, e.g. 5 px
					// at 0.5 units per cell gives a 2.5 unit hit radius.
					if (vertexElement.geometry is DPoint && vertexElement.geometry.HitTest(pos, main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize))
					{
						var contextMenu = new LargeIconContextMenuStrip
						{
							Items =
							{
								{ResLibViewerStrings.Delete_Point, ResLibViewerImages.point_delete, OnDeletePoint},
							},
						};
						contextMenu.Show(mapControl, e.X, e.Y);
						GuiHelpers.DisposeContextMenuWhenClosed(contextMenu);
						return;
					}
					else
					{
						// Away from the marker, a right click reselects features; if none end up
						// selected, the marker is dropped too.
						var nr = SelectEditedFeatures(mapControl, pos);
						if (nr == 0)
						{
							vertexElement.geometry = null;
							startMovePosition = null;
						}
						return;
					}
				}

				if (e.Button == MouseButtons.Left)
				{
					// Any preview left over from an earlier pick is removed before a new one is
					// built.
					ResetSelectedFeatures();
					var featureLayers = GetLayers(mapControl);
					var selectedFeatures = GetAllSelectedFeatures(featureLayers);
					// Clicking on the existing marker skips snapping and reuses startMovePosition
					// as the vertex to pick up.
					if (!(vertexElement.geometry is DPoint && vertexElement.geometry.HitTest(pos, main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize)))
					{
						vertexElement.geometry = null;
						startMovePosition = null;
						var found = false;

						// A pick happens only if snapping yields hitPos; otherwise found stays
						// false and the marker stays cleared.
						if (SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always, SnappingOption.Never,
						                 SnappingOption.Never,
						                 false, snapElementsHelper, out var hitPos))
						{
							if (selectedFeatures.Count == 0)
							{
								// The variable holds the Alt state. With Alt held, only the last
								// matching row of the first layer with matches is selected and the
								// loop stops; otherwise every matching row in every layer is
								// selected.
								var ctrl = CurrentKeyState.IsAltPressed();

								//No selected features: Select only if _all_ handles of a selected feature are hit.
								foreach (var l in featureLayers)
								{
									var ok = new List<FeatureRow>();
									foreach (var pf in l.GetFeatures(mapControl.MapInfo, pos, main.FeatureEditingSettings.SnapDistPixel))
									{
										// Non-null when the geometry has a vertex within
										// PointsIdenticalTol of hitPos.
										if (BaseEditTool.GetDragPointEx(pf.Geometry, hitPos, main.CoordinatePrecision.PointsIdenticalTol) != null)
											ok.Add(pf);
									}
									if (ok.Count > 0)
									{
										found = true;
										if (ctrl)
										{
											var row = ok.Last();
											l.SetFeatureSelection(false, false, row);
											break;
										}
										l.SetFeatureSelection(false, false, ok);
									}
								}
								if (found)
									selectedFeatures = GetAllSelectedFeatures(featureLayers);
								else
									MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, icon: MessageBoxExIcon.Warning);
							}
							else
							{
								// With a selection present, every selected row must have a vertex
								// at hitPos, or nothing is picked.
								found = GetWithVertexId(selectedFeatures, hitPos) != null;
								if (!found)
									MessageBoxEx.Show(ResLibViewerStrings.Not_all_selected_features_were_hit_, Text, icon: MessageBoxExIcon.Warning);
							}
						}
						if (found)
						{
							// Marker and start position share one DPoint instance.
							vertexElement.geometry = startMovePosition = new DPoint(hitPos, main.SpatialReference);
							useStickyMove = true;
						}
					}

					if (startMovePosition != null)
					{
						if (selectedFeatures.Count > 0)
						{
							// Vertex ids are resolved at the start position. Assigning the field
							// enables the move preview and the commit in OnMouseUp.
							var features = GetWithVertexId(selectedFeatures, startMovePosition.Vec2);
							if (features != null)
							{
								features.SelectMany(l =>l.rowsNId).ForEach(f => main.GraphicElements.Add(f.shapeElement));
								this.selectedFeatures = features;
							}
							else
								MessageBoxEx.Show(ResLibViewerStrings.Not_all_selected_features_were_hit_, Text, icon: MessageBoxExIcon.Warning);
						}
						else
						{
							// Reached when a marker exists but no feature is selected any more,
							// for example after the selection was cleared.
							MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, icon: MessageBoxExIcon.Warning);
							vertexElement.geometry = null;
							startMovePosition = null;
						}
					}
					main.RefreshMaps(MapRefresh.Graphics);
				}
			}
			finally
			{
				main.ResumeDrawing();
			}
		}

		protected void OnDeletePoint(object sender, EventArgs args)
		{
			if (vertexElement.geometry is DPoint point)
			{
				// The selection is rebuilt from the active or first linked map, independent of any
				// pick in progress.
				var layers = GetLayers(main.GetActiveOrFirstLinkedMapControl());
				var selectedFeatures = GetAllSelectedFeatures(layers);
				if (selectedFeatures.Count > 0)
				{

					var selected = GetWithVertexId(selectedFeatures, point.Vec2)?.SelectMany(f => f.rowsNId).ToList();
					if (selected != null)
					{
						var newGeometries = new List<(FeatureRow row, DGeometry vertexPos)>();
						var problems = new List<string>();

						//First we must build all geometries BEFORE settings them, otherwise it ends up ALWAYS in an error state
						selected.ForEach(f =>
						{
							// Rows whose geometry does not compare equal to the geometry captured
							// by GetWithVertexId are skipped without a message.
							if (f.row.Geometry == f.vertexPos)
							{
								try
								{
									newGeometries.Add((f.row, BaseEditTool.DeleteVertex(f.vertexPos, f.id)));
								}
								catch (Exception e)
								{
									// Failures are collected per row; any problem aborts the whole
									// delete, so no row is changed.
									problems.Add(f.row + ": " + e.Message);
								}
							}
						});

						if (problems.Count > 0)
							MessageBoxEx.Show(string.Join(Environment.NewLine, problems), Text, icon: MessageBoxExIcon.Error);
						else if (newGeometries.Count > 0)
						{
							main.SuspendDrawing();
							main.BeginUpdate();
							try
                            {
								// Same two-pass write as in OnMouseUp: every geometry is nulled
								// first, then the new ones are assigned.
								foreach (var f in newGeometries)
									f.row.Geometry = null;
								foreach (var f in newGeometries)
									f.row.Geometry = f.vertexPos?.GetValid();
								vertexElement.geometry = null;
								startMovePosition = null;
								main.RefreshMaps(MapRefresh.Graphics);
							}
							finally
							{
								main.EndUpdate();
								main.ResumeDrawing();
							}
						}
					}
					else
						MessageBoxEx.Show(ResLibViewerStrings.Not_all_selected_features_were_hit_, Text, icon: MessageBoxExIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Selects at pos in editing layers and returns the resulting selection count, 0 when the
		/// group reports none. add is true when exactly one of Control and Shift is held. With Alt,
		/// only the first editing layer with a top-most hit is used; without Control, selections in
		/// all other feature layers are cleared first.
		/// </summary>
		public static int SelectEditedFeatures(MapControl mapControl, DVector2 pos)
		{
			var ctrl = CurrentKeyState.IsControlPressed();
			var add = ctrl ^ CurrentKeyState.IsShiftPressed();
			if (CurrentKeyState.IsAltPressed())
			{


				//UnCheck selected exept for first layer with edit features found on snap position
				object featureInfo = null;
				var selectFLayer = mapControl.Main.GetFirstLayer<FeatureLayer>(p => p.Editing && p.GetTopMostLayer(mapControl.Main.ShowMultiCursor ? mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, out featureInfo) != null);

				if (!ctrl)
					mapControl.Main.FeatureLayers.Where(p => p != selectFLayer).ForEach(p => p.ClearFeatureSelection());

				// Only the last row of the hit list is passed to SetFeatureSelection.
				if (selectFLayer != null && featureInfo is List<FeatureRow> features)
					selectFLayer.SetFeatureSelection(ctrl, add, features.Last());
			}
			else
			{
				foreach (var l in mapControl.Main.FeatureLayers)
				{
					if (l.Editing)
						l.SelectFeatures(mapControl.Main.ShowMultiCursor ? mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, mapControl.Main.FeatureEditingSettings.SnapDistPixel, ctrl, add);
				}
			}

			var nr = mapControl.Main.LayerGroup.SelectionCount;
			// The count is shown as a status message for 2000 ms.
			mapControl.Main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, nr), 2000);
			return nr.GetValueOrDefault();
		}

		/// <summary>
		/// All-or-nothing: the first row without a vertex within PointsIdenticalTol of pos makes
		/// the result null. An empty input yields an empty, non-null list. Each row gets a new
		/// preview element with SketchLineSymbology that is not yet added to the graphics.
		/// </summary>
		private List<(FeatureLayer lyr, List<(FeatureRow row, VertexId id, ShapeElement shapeElement, DGeometry vertexPos)> rowsNId)> GetWithVertexId(List<(FeatureLayer lyr, List<FeatureRow> rows)> features, DVector2 pos)
		{
			var found = true;

			var selFeatures = new List<(FeatureLayer lyr, List<(FeatureRow row, VertexId id, ShapeElement shapeElement, DGeometry vertexPos)> rowsNId)>();
			foreach (var rows in features)
			{
				var selFeature = new List<(FeatureRow row, VertexId id, ShapeElement shapeElement, DGeometry vertexPos)>();
				foreach (var row in rows.rows)
				{
					var id = BaseEditTool.GetDragPointEx(row.Geometry, pos, main.CoordinatePrecision.PointsIdenticalTol);
					if (id != null)
						selFeature.Add((row, id.Value.id, new ShapeElement("", id.Value.pos, main.FeatureEditingSettings.SketchLineSymbology), id.Value.pos));
					else
					{
						found = false;
						break;
					}
				}
				if (!found)
					break;
				selFeatures.Add((rows.lyr, selFeature));
			}
			return found ? selFeatures : null;
		}

		public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseMove(mapControl, e);
			var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
			CheckMouseMove(mapControl, pos);
		}

		private void CheckMouseMove(MapControl mapControl, DVector2 pos)
        {
			lastMouseMovePos = pos;
			main.SuspendDrawing();
			try
			{
				DVector2 snapPos;
				// Example: a tolerance of 3 px at MinCellSize 2 keeps the position pinned within 6
				// map units of the start.
				if (useStickyMove && startMovePosition != null && startMovePosition.HitTest(pos, main.FeatureEditingSettings.StickyMoveTolerance * mapControl.MapInfo.MinCellSize))
				{
					snapPos = startMovePosition.Vec2;
					snapElementsHelper.UpdateSnap(mapControl, null, Snapped.None, snapPos, null, null);
				}
				else
				{
					useStickyMove = false;
					SnapPosition(mapControl, pos, SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, SnappingOption.Never,
				                   false, snapElementsHelper, out snapPos);
				}
				// The marker follows the cursor only while a pick is active; without one, only the
				// snap elements update.
				if(selectedFeatures != null) //Only when there are features to move
				{
					vertexElement.geometry = new DPoint(snapPos, main.SpatialReference);
					// Each preview moves the vertex in the geometry captured at pick time, so
					// successive moves do not accumulate.
					selectedFeatures.SelectMany(l => l.rowsNId).ForEach(f => f.shapeElement.geometry = BaseEditTool.MoveVertex(f.vertexPos, f.id, snapPos, false, 0));
				}
				main.RefreshMaps(MapRefresh.Graphics);
			}
			finally
			{
				main.ResumeDrawing();
			}
		}

		public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
		{
			// Without an active pick, releasing the button does nothing.
			if (selectedFeatures != null)
			{
				main.BeginUpdate();
				main.SuspendDrawing();
				var toMove = selectedFeatures.SelectMany(l => l.rowsNId).ToList();
				var newDGeometries = new List<DGeometry>();
				try
				{
					DVector2 pos;
					var vPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
					// Same sticky rule as CheckMouseMove, so a release near the start leaves the
					// vertex where it was.
					if (useStickyMove && startMovePosition != null && startMovePosition.HitTest(vPos, main.FeatureEditingSettings.StickyMoveTolerance * mapControl.MapInfo.MinCellSize))
					{
						pos = startMovePosition.Vec2;
					}
					else
					{
						useStickyMove = false;
						SnapPosition(mapControl, mapControl.MapInfo.PixelToMap(e.X, e.Y), SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, SnappingOption.Never,
						                   false, snapElementsHelper, out pos);
					}

					// newDGeometries[i] belongs to toMove[i]; the assignment loop below relies on
					// this order.
					foreach (var f in toMove)
					{
						newDGeometries.Add(BaseEditTool.MoveVertex(f.vertexPos, f.id, pos, false, 0)?.GetValid()); //Do not build yet! get all first we mutate the geometry which leads to errors
					}

					//Set geometries to null to avoid index errors due to inconsistent states while setting
					foreach (var f in toMove)
					{
						f.row.Geometry = null;
					}
					for (var i = 0; i < toMove.Count; i++)
					{
						toMove[i].row.Geometry = newDGeometries[i];
					}
					// After the commit, the preview is cleared and the marker moves to the drop
					// point with sticky mode on, so a click on it picks the same vertex up again.
					ResetSelectedFeatures();
					vertexElement.geometry = startMovePosition = new DPoint(pos, main.SpatialReference);
					useStickyMove = true;
					main.RefreshMaps(MapRefresh.Graphics);
				}
				catch (Exception ex)
				{
					// Errors are only logged; EndUpdate and ResumeDrawing still run in the finally
					// block.
					GlobalLog.LogError(ex);
				}
				finally
				{
					main.EndUpdate();
					main.ResumeDrawing();
				}
			}
		}

		private void ResetSelectedFeatures()
		{
			if (selectedFeatures == null)
				return;
			// Every preview element is taken off the map before the list is dropped.
			selectedFeatures.SelectMany(l=>l.rowsNId).ForEach(f => main.GraphicElements.Remove(f.shapeElement)); ;
			selectedFeatures = null;
		}

		public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
		{
			// Delete removes the selected features themselves through FeatureSelectTool, not a
			// vertex, and skips the base key handling.
			if (e.KeyCode == Keys.Delete)
			{
				e.Handled = true;
				FeatureSelectTool.DeleteSelectedFeatures(main);
				return;
			}
			base.OnKeyDown(mapControl, e);
			// Replays the last pointer position so the preview refreshes when a key changes.
			if (lastMouseMovePos != null && mapControl != null)
			{
				CheckMouseMove(mapControl, lastMouseMovePos.Value);
			}
		}

		public override void OnKeyUp(MapControl mapControl, KeyEventArgs e)
		{
			base.OnKeyUp(mapControl, e);
			// The same replay as in OnKeyDown, run after the base handling of the key release.
			if (lastMouseMovePos != null && mapControl != null)
			{
				CheckMouseMove(mapControl, lastMouseMovePos.Value);
			}
		}

		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);
			// The tool is enabled only while some feature layer is in editing mode; otherwise it
			// deactivates itself.
			bool eEnabled = main.FeatureLayers.Where(l => l.Editing).Any();
			if (!eEnabled) 
				Deactivate(); //Avoid empty clicks
			enabled = eEnabled;
		}
	}
}
