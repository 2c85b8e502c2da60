/*
 * Resolves overlaps between an edited polygon feature and other features of its layer through a
 * dialog. A first pass turns each overlap into its own polygon layer, cuts those areas from a
 * working copy of the edited geometry, and shows the remaining parts along with raster and feature
 * layers for context. The dialog's checkboxes then decide, for each overlap, which feature keeps
 * the shared area. The returned list holds features whose geometry changed; deletions are made
 * directly on the layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.TopoCheck;

public static class TopologyCheck
{
	/// <summary>
	/// Per-thread names of context layers left checked after the previous dialog, so they open
	/// checked again.
	/// </summary>
	[ThreadStatic]
	private static UniqueList<string>? activeLayers;
	/// <summary>
	/// Returns an empty list unless checkFeature has DMultiPolygon geometry. A null oldGeometry
	/// marks a new feature, which rollback deletes instead of restoring. onlyActivateGaps starts
	/// the overlap layers unchecked.
	/// </summary>
	public static UniqueList<FeatureRow> TopoCheck(FeatureRow checkFeature, DMultiPolygon oldGeometry, FeatureLayer layer, Extent? checkExtent = null, bool onlyActivateGaps = false)
	{
		var toSave = new UniqueList<FeatureRow>();
		var geometry = (checkFeature?.Geometry as DMultiPolygon);
		if (geometry == null)
		{
			return toSave;
		}
		// Loses each overlapping feature's area in turn, leaving only the parts the edited feature
		// shares with nothing else.
		DMultiPolygon? newGeometry = geometry;
		// Maps each overlap layer to the other feature that owns it, for use in the second pass.
		var polyLayers = new Dictionary<PolygonLayer, FeatureRow>();
		var clipPolyLayers = new List<PolygonLayer>();
		var viewer = new TopoCheckViewerManager(ResLibViewerStrings.TopoCheck, layer.Main);
		viewer.BeginTreeUpdate();
		if (activeLayers == null)
		{
			activeLayers = [];
		}
		double numFeaturesChecked = 0;
		try
		{
			using (ProcessInfo.Create(out var pi, ResLibViewerStrings.TopoCheck, true))
			{
				using (var pb = pi.Pbc?.Create(ResLibViewerStrings.Searching_for_overlaps))
				{
					foreach (var otherFeature in layer.FeatureTable.ValidFeatures)
					{
						if ((checkFeature == otherFeature) || (otherFeature.Geometry == null))
						{
							continue;
						}
						// A cheap bounding-box test runs before the geometric overlap test.
						if (checkExtent != null)
						{
							var oe = otherFeature.Geometry.Extent;
							var ce = checkExtent.Value;
							if (!Extent.Intersects(ref oe, ref ce))
							{
								continue;
							}
						}
						if (GeometryOperator.Overlaps(otherFeature.Geometry, geometry))
						{
							var g = DGeometry.GetPolygonComponents(
								GeometryOperator.ComputeIntersection(otherFeature.Geometry, geometry));
							// When the intersection yields no polygon components, no layer is made
							// and the working geometry is not cut.
							if (g != null)
							{
								var symb = layer.getSymbology(otherFeature)!.CreateCopy();
								symb.LinePen = layer.Main.FeatureEditingSettings.SketchLineSymbol;
								var l = new PolygonLayer(viewer, otherFeature.ToString(), g, symb);
								polyLayers.Add(l, otherFeature);
								viewer.AddLayers(l);
								if (onlyActivateGaps)
								{
									viewer.MapControl.SetChecked(l, false);
								}
								if (newGeometry != null)
								{
									newGeometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(newGeometry, otherFeature.Geometry));
								}
							}
							numFeaturesChecked++;
							if (pb != null)
							{
								pb.SetProgress(numFeaturesChecked / layer.FeatureCount);
							}
							// Cancelling during the search rolls back the same way as cancelling
							// the dialog.
							if (pi.Canceled)
							{ // undo all changes
								if (oldGeometry == null)
								{
									layer.DeleteFeatures(checkFeature!);
								}
								else
								{
									checkFeature!.Geometry = oldGeometry;
									toSave.Add(checkFeature);
								}
								return toSave;
							}
						}
					}
					// With no overlaps, nothing is shown and the geometry is left as edited.
					if (polyLayers.Count == 0)
					{
						return toSave;
					}
					if (newGeometry != null)
					{
						// Each remaining part is shown checked, using the feature's own symbology
						// if it existed before and the layer's symbology otherwise.
						foreach (var g in newGeometry.ExplodeMultiPart()!)
						{
							var m = g as DMultiPolygon;
							var symb = layer.Symbology;
							if (oldGeometry != null)
							{
								symb = layer.getSymbology(checkFeature);
							}
							var l = new PolygonLayer(viewer, checkFeature?.ToString(), m, symb!.CreateCopy());
							clipPolyLayers.Add(l);
							viewer.AddLayers(l);
							viewer.MapControl.SetChecked(l, true);
						}
					}
					viewer.SetSpatialReference(layer.Main.SpatialReference!);
					viewer.ZoomToFullExtent(viewer.MapControl);
				}
			}

			// Context layers are limited to those intersecting the viewer's extent after the zoom,
			// and layers named in activeLayers start checked.
			var checkExtent2 = viewer.MapControl.MapInfo.Extent;
			var altraster = new List<RasterLayer>();
			foreach (var l in layer.Main.RasterLayers)
			{
				if (Extent.Intersects(in l.ProjectedLevels.FullRasterInfo.Extent, in checkExtent2))
				{
					altraster.Add(l);
				}
			}
			for (var ir = altraster.Count - 1; ir > -1; ir--)
			{
				var layer1 = altraster[ir];
				var clone = RasterLayer.CreateRasterLayer(layer1.GetProjectedLevelsUsageOffer(), viewer, layer1.NameInTOC);
				viewer.AddLayers(clone);
				viewer.MapControl.SetChecked(clone, activeLayers.Contains(clone.Name));
				clone.ApplySymbologyFrom(layer1);
			}
			foreach (var fl in layer.Main.FeatureLayers.Reverse())
			{
				if (fl.FeatureTable != layer.FeatureTable)
				{
					var clone = FeatureLayer.Create(fl.GetSharedUsageOffer(), viewer, fl.NameInTOC);
					viewer.AddLayers(clone);
					viewer.MapControl.SetChecked(clone, activeLayers.Contains(clone.Name));
					clone.ApplySymbologyFrom(fl);
				}
			}
		}
		finally
		{
			// Runs on the early returns too, so the tree update is always ended.
			viewer.EndTreeUpdate();
			viewer.LayerSelection.ClearSelection();
		}

		// user edit of result
		layer.Main.BeginUpdate();
		try
		{
			if (viewer.Form.ShowDialogEx(layer.Main.Form) != System.Windows.Forms.DialogResult.OK)
			{ // undo all changes
				if (oldGeometry == null)
				{
					layer.DeleteFeatures(checkFeature!);
				}
				else
				{
					checkFeature!.Geometry = oldGeometry;
					toSave.Add(checkFeature);
				}
				return toSave;
			}

			// build the result
			newGeometry = geometry;
			numFeaturesChecked = 0;
			using (ProcessInfo.Create(out var pi, ResLibViewerStrings.TopoCheck))
			{
				using (var pb = pi.Pbc?.Create(ResLibViewerStrings.Clippling_Polygon))
				{
					// Remaining parts the user unchecked are cut from the edited feature.
					foreach (var l in clipPolyLayers)
					{
						if (!viewer.CheckedPolyLayers.Contains(l))
						{
							newGeometry = DGeometry.GetPolygonComponents(
								GeometryOperator.ComputeDifference(newGeometry, l.Geometry));
							toSave.Add(checkFeature!);
						}
					}
					foreach (var l in polyLayers.Keys)
					{
						var otherFeature = polyLayers[l];
						// For edited A overlapping B: if B's overlap layer is checked, B becomes B
						// minus A and is deleted when nothing is left; otherwise A becomes A minus
						// B.
						if (viewer.CheckedPolyLayers.Contains(l))
						{
							var g = DGeometry.GetPolygonComponents(
							GeometryOperator.ComputeDifference(otherFeature.Geometry, geometry));
							if (g == null)
							{
								layer.DeleteFeatures(otherFeature);
							}
							else
							{
								otherFeature.Geometry = g;
								toSave.Add(otherFeature);
							}
						}
						else if (newGeometry != null)
						{
							newGeometry = DGeometry.GetPolygonComponents(
								GeometryOperator.ComputeDifference(newGeometry, otherFeature.Geometry));
							toSave.Add(checkFeature!);
						}
						numFeaturesChecked++;
						if (pb != null)
						{
							pb.SetProgress(numFeaturesChecked / polyLayers.Count);
						}
					}
				}
			}
			// A result with no geometry or zero area deletes the edited feature.
			if ((newGeometry == null) || (newGeometry.Area <= 0.0))
			{
				layer.DeleteFeatures(checkFeature!);
			}
			else
			{
				checkFeature!.Geometry = newGeometry;
			}
			// Names checked in this dialog are added and unchecked ones are removed for the next
			// call on this thread.
			activeLayers.AddRange(viewer.CheckedLayers);
			foreach (var u in viewer.UnCheckedLayers)
			{
				activeLayers.Remove(u);
			}
		}
		finally
		{
			layer.Main.EndUpdate();
		}
		return toSave;
	}
}
