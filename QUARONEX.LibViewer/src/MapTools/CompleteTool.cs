/*
 * Fills gaps between polygon features: the user sketches a polyline, which is split together with
 * the outlines of edited-layer features in the visible map extent, and polygons are built from the
 * resulting lines. Area already covered by existing features is subtracted, and each remaining
 * polygon becomes a new, selected feature of the edited layer. Activation and reactivation store
 * the edited layer in a field that GeometrySketched and OnKeyDown read afterwards. GetStatus
 * deactivates the tool unless the edited layer is an editing, non-Z multipolygon layer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using static QUARONEX.LibGo.Vector.GeometryOperator;
using static QUARONEX.LibGo.Vector.Helpers.LinesToPolygonsHelpers;
using GlobalLog = QUARONEX.LibGo.Helpers.GlobalLog;
using MessageBoxEx = QUARONEX.LibGo.Helpers.MessageBoxEx;
using MessageBoxExButtons = QUARONEX.LibGo.Helpers.MessageBoxExButtons;
using MessageBoxExIcon = QUARONEX.LibGo.Helpers.MessageBoxExIcon;

// ReSharper disable once CheckNamespace
namespace QUARONEX.LibViewer.MapTools;

public class CompleteTool : BaseSketchTool
{
	/// <summary>
	/// Set on activation and reactivation; it is null until one of them has run.
	/// </summary>
	private FeatureLayer layer;

	public CompleteTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
		: base(_main,
			ResLibViewerStrings.Complete,
			ResLibViewerImages.CompletePolygon,
			arrangeable,
			_button, _menuItem,
			false,
			GeometryType.Polyline,
			false, false,
			true,
			SnappingOption.Always,
			SnappingOption.Always,
			SnappingOption.Never,
			false,
			"AdvancedFeatureEditTools")
	{
		Category = ResLibViewerStrings.Feature_Editing;
	}

	protected override void ActivateInternal()
	{
		// When disabled, the field keeps its earlier value and base activation is skipped.
		if (IsEnabled)
		{
			layer = main.EditedFeatureLayer;

			base.ActivateInternal();
		}
	}

	protected override void ReactivateInternal()
	{
		layer = main.EditedFeatureLayer;

		updateShapeElement();
	}

	protected override void GeometrySketched(DGeometry geometry)
	{
		DPolyline polyLine = (DPolyline)geometry;

		var pointTol = layer.FeatureTable.CoordinatePrecision;
		bool zAware = layer.FeatureTable.ZAware;
		var mapExtent = main.GetActiveOrFirstLinkedMapControl().MapInfo.Extent;

		// Only features returned for the visible extent take part, so features outside the view do
		// not bound the new polygons.
		List<FeatureRow> features = layer.FeatureTable.GetFeatures(mapExtent);

		List<DMultiPolygon> polygons;
		var geometries = new List<DPolyline>();
		geometries.Add(polyLine);

		// Starts as the sketch extent and grows with each feature, so the split and both indexes
		// cover every line.
		var extent = polyLine.Extent;
		using (ProcessInfo.Create(out var pi, Text, true))
		{
			using (pi.Pbc?.Create(Text, ProgressStyle.Marquee))
			{
				foreach (var feature in features)
				{
					var geom = feature.Geometry;
					if (geom == null) continue;

					var currentExtent = geom.Extent;
					extent.Include(currentExtent);

					// The sketch stays the first line in the list, ahead of the feature outlines.
					geometries.Add(geom.ToPolyline(false, false));
				}

				try
				{
					var splittedLines = SplitInfo.GetSplittedLines(pi, geometries, true, extent);

					// Both indexes use the layer's duplicate tolerance, so endpoints closer than
					// it are treated as the same point.
					var index = CreatePointSpatialIndex(extent, pointTol.PointsDuplicateTol, splittedLines);
					var extentsIndex = CreateExtentSpatialIndex(extent, pointTol.PointsDuplicateTol, splittedLines);

					polygons = GetPolygons(pi, zAware, polyLine, extentsIndex, index);
					if (polygons.Count > 0)
					{
						{
							List<DMultiPolygon> newPolygons = new List<DMultiPolygon>(polygons.Count);
							Extent newPolygonsExtent = Extent.Empty;
							foreach (var mp in polygons)
							{
								var currentExtent = mp.Extent;
								newPolygonsExtent.Union(currentExtent);
							}

							// Each overlapping feature is subtracted from every remaining polygon
							// in turn. If the difference returns the same instance, the polygon is
							// kept whole. A null result drops it. Otherwise only the pieces
							// overlapping the sketch are kept.
							foreach (var feature in layer.FeatureTable.GetFeatures(newPolygonsExtent))
							{
								pi.ThrowIfCancellationRequested();

								foreach (var mp in polygons)
								{
									DMultiPolygon res = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(mp, feature.Geometry));
									if (ReferenceEquals(res, mp))
										newPolygons.Add(mp);
									else if (res != null)
										AddPolygonsOverlappingLine(newPolygons, res, polyLine);
								}

								// Clearing before the swap lets the old list serve as the empty
								// output buffer for the next feature.
								polygons.Clear();
								MiscHelpers.Swap(ref polygons, ref newPolygons);

								if (polygons.Count == 0)
									break;
							}
						}
					}

					pi.ThrowIfCancellationRequested();
				}
				catch (OperationCanceledException)
				{
					// On cancellation no features are created and no message is shown.
					return;
				}
			}
		}

		if (polygons.Count > 0)
		{
			List<FeatureRow> newFeatures = new List<FeatureRow>();
			main.BeginUpdate();
			try
			{
				switch (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature)
				{
					case ClearSelectionBeforeSketch.EditedLayer:
						layer.ClearFeatureSelection();
						break;
					case ClearSelectionBeforeSketch.AllLayers:
						main.ClearFeatureSelection();
						break;
				}

				foreach (var pl in polygons)
				{
					// A null result is skipped, so newFeatures may end up shorter than polygons.
					FeatureRow newFeature = layer.CreateAndAttachNewFeature(true);
					if (newFeature != null)
					{
						newFeature.Geometry = pl;
						newFeatures.Add(newFeature);
					}
				}

				if (newFeatures.Count > 0)
				{
					layer.SetFeatureSelection(true, false, newFeatures);
					main.RefreshMaps(MapRefresh.Graphics | layer.UsedDrawPhasesEx);
				}
			}
			catch (Exception ex)
			{
				// Errors are logged rather than shown, and EndUpdate still runs in finally.
				GlobalLog.LogError(ex);
			}
			finally
			{
				main.EndUpdate();
			}

			// open attributes if added feature
			if (newFeatures.Count == 1 && newFeatures[0].IsValid() && (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed()))
			{
				// Opens only when exactly one valid feature was added and either the setting is on
				// or Alt is held.
				main.EditedFeatureLayer.ShowAttributesForm(newFeatures[0]);
			}
		}
		else
		{
			// Shown when nothing is left after subtraction, for example when the sketch lies
			// inside an area that is already filled.
			MessageBoxEx.Show(ResLibViewerStrings.Nothing_found_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
		}
	}

	public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Delete && layer.SelectedFeatures.Count > 0)
		{
			// The key is consumed even when the layer forbids deletion, so the base handler never
			// sees it.
			e.Handled = true;

			if (layer.AllowDeleteFeatures)
				layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());
		}
		else
		{
			base.OnKeyDown(mapControl, e);
		}
	}

	public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
	{
		base.GetStatus(out licensed, out available, out visible, out enabled);
		// Z-aware layers are excluded, and only editing multipolygon layers qualify.
		enabled = enabled &&
		          main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing &&
		          !main.EditedFeatureLayer.ZAware &&
		          main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon;
		if (!enabled)
		{
			// Turning disabled also deactivates the tool if it is running.
			Deactivate();
		}
	}
}
