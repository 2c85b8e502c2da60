/*
 * Builds a context menu of editing commands for the layers that have a selection, and runs the
 * chosen command on those layers. FillContextMenu stores the filtered layers in a field, and every
 * handler reads that field. The handlers therefore act on the layers from the most recent
 * FillContextMenu call. An item appears only when all stored layers meet its conditions on
 * permissions, geometry type, Z awareness, work layer, overlap checking and selection count.
 * AskAndDeleteSelectedFeatures is static and can be called with any layers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.Helpers
{
	public class FeatureEditToolContext
	{
		/// <summary>
		/// Set only by FillContextMenu; the handlers read it and index its first element without
		/// checking.
		/// </summary>
		private FeatureLayer[] featureLayers;

        public void FillContextMenu(ContextMenuStrip cms, params FeatureLayer[] featureLayers)
        {
            // Layers without selected features are dropped, and if none remain, no item is added.
            this.featureLayers = featureLayers.Where(l => l.SelectedFeaturesCount > 0).ToArray();
            if (this.featureLayers.Length != 0)
            {
                if (this.featureLayers.All(l => l.AllowDeleteFeatures))
                {
                    cms.Items.Add(ResLibViewerStrings.Delete_Features, ResLibViewerImages.selected_delete, this.OnDeleteFeatures);
                    if (this.featureLayers.Length == 1)
                    {
                        // Merging needs a single layer with at least two selected features that is
                        // not a work layer, not Z-aware and not point-typed.
                        if (this.featureLayers.All(l => l.SelectedFeatures.Count > 1 &&
                                                        !l.IsWorkLayer &&
                                                        !l.ZAware &&
                                                        l.ShapeType != GeometryType.Point))
                        {
                            cms.Items.Add(ResLibViewerStrings.Merge, ResLibViewerImages.merge_select,
                                          this.OnMergeFeatures);
                            cms.Items.Add(ResLibViewerStrings.MergeToBigger, ResLibViewerImages.merge,
                                          this.OnMergeFeaturesToBigger);
                        }
                    }
                }
                // Moving is offered when every layer has exactly one selected feature, or is
                // neither a work layer nor checked for overlaps.
                if (this.featureLayers.All(l => l.SelectedFeatures.Count == 1 || (!l.IsWorkLayer && !l.CheckOverlaps)))
                {
                    cms.Items.Add(ResLibViewerStrings.Move, ResLibViewerImages.move, this.OnMoveFeatures);
                }
                if (this.featureLayers.All(l => l.AllowCreateFeatures))
                {
                    // One multipart feature in any layer's selection is enough to offer exploding.
                    if (this.featureLayers.SelectMany(l => l.SelectedFeatures).Any(f => f.Geometry.IsMultiPart()))
                    {
                        cms.Items.Add(ResLibViewerStrings.Explode_Multipart, ResLibViewerImages.split, this.OnExplodeMultipart);
                    }
                    if (this.featureLayers.Length == 1)
                    {
                        // The overlap test runs while the menu is built, so the item appears only
                        // for two selected polygons that actually overlap.
                        if (this.featureLayers.All(l => !l.ZAware && l.ShapeType == GeometryType.Polygon && l.SelectedFeatures.Count == 2 && !l.CheckOverlaps))
                        {
                            var feats = this.featureLayers[0].SelectedFeatures.ToArray();
                            var geom = feats[0].Geometry;
                            if (geom != null && geom.Overlaps(feats[1].Geometry, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                cms.Items.Add(ResLibViewerStrings.Create_Intersection, ResLibViewerImages.intersect,
                                          this.OnCreateIntersection);
                            }
                        }
                    }
                }
                if (this.featureLayers.Length == 1)
                {
					// Both clip items need one polygon layer, without Z values, that allows
					// deleting features.
					if (this.featureLayers.All(l => l.AllowDeleteFeatures && l.ShapeType == GeometryType.Polygon && !l.ZAware))
					{
	                    cms.Items.Add(ResLibViewerStrings.ClipOtherFeatures, ResLibViewerImages.cut_other, this.OnClipOtherWithSelection);
	                    cms.Items.Add(ResLibViewerStrings.ClipSelection, ResLibViewerImages.cut_selection, this.OnClipSelectionWithOther);
					}
                }
            }
        }

        public void OnMoveFeatures(object sender, EventArgs e)
        {
            // The dialog starts at a zero shift, and cancelling leaves the features unchanged.
            var form = new GetDVector2Form(ResLibViewerStrings.Shift, new DVector2(0, 0), null);
            if (form.ShowDialogEx() != DialogResult.OK)
            {
                return;
            }

            BaseFeatureEditTool.OffsetSelectedFeatures(featureLayers, form.Vector);
        }

		public void OnClipOtherWithSelection(object sender, EventArgs e)
		{
			featureLayers.ForEach(CutTool.ClipOtherWithSelection);
		}

		public void OnClipSelectionWithOther(object sender, EventArgs e)
		{
			featureLayers.ForEach(CutTool.ClipSelectionWithOther);
		}

		public void OnExplodeMultipart(object sender, EventArgs args)
		{
			// Drawing stays suspended across all layers and is resumed in finally. Errors are
			// logged, not rethrown, so the message may not appear.
			featureLayers[0].Main.SuspendDrawing();
			try
			{
				var count =0;
				foreach (var layer in featureLayers)
				{
					FeatureRow[] exploded = BaseFeatureEditTool.ExplodeMultipartFeatures(layer, layer.SelectedFeatures, out var numBefore);
					// numBefore is added per layer, so the message shows the total over all
					// layers.
					count += numBefore;
					layer.SetFeatureSelection(layer.Main.FeatureEditingSettings.SelectionAfterExplodeDissolveRemoveInnerRings == SelectionAfterExplodeDissolveRemoveInnerRings.KeepAll, false, exploded);
				}
				featureLayers[0].Main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__exploded_, count), 2000);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
			finally
			{
				featureLayers[0].Main.ResumeDrawing();
			}
		}

		public void OnCreateIntersection(object sender, EventArgs args)
		{
			foreach (var f in featureLayers)
			{
				// Layers whose selection no longer has exactly two features are skipped. A null
				// result shows a message that the intersection isn't a polygon; otherwise the new
				// feature is selected.
				if (f.SelectedFeatures.Count == 2)
				{
					var feats = f.SelectedFeatures.ToArray();
					var created = BaseFeatureEditTool.CreateIntersectionFeature(f, feats[0], feats[1]);
					if (created == null)
					{
						MessageBoxEx.Show(ResLibViewerStrings.Intersection_Geometry_is_not_a_Polygon,ResLibViewerStrings.Create_Intersection, MessageBoxExButtons.OK, MessageBoxExIcon.Information);
					}
					else
					{
						f.SetFeatureSelection(true, false, created);
					}
				}
			}
		}

		public void OnMergeFeatures(object sender, EventArgs args)
		{
			featureLayers.ForEach(MergeCommand.MergeSelectedFeatures);
		}

		public void OnMergeFeaturesToBigger(object sender, EventArgs args)
		{
			featureLayers.ForEach(MergeToBiggerCommand.MergeSelectedFeatures);
		}

		public void OnDeleteFeatures(object sender, EventArgs args)
		{
			AskAndDeleteSelectedFeatures(featureLayers);
		}

		/// <summary>
		/// An empty call returns before any dialog. The prompt gives the total selected count over
		/// all layers, and a multipart in any selection adds a warning line and switches to the
		/// warning icon.
		/// </summary>
		public static void AskAndDeleteSelectedFeatures(params FeatureLayer[] featureLayers)
		{
			if (featureLayers.Length == 0)
			{
				return;
			}
			var message = string.Format(ResLibViewerStrings.Delete_the__0__selected_features_, featureLayers.Sum(l => l.SelectedFeaturesCount));
			var icon = MessageBoxExIcon.Question;
			if (featureLayers.SelectMany(l => l.SelectedFeatures).Any(f => f.Geometry != null && f.Geometry.IsMultiPart()))
			{
				message = ResLibViewerStrings.The_selected_features_contain_multiparts_ + Environment.NewLine + message;
				icon = MessageBoxExIcon.Warning;
			}
			// Only a No answer stops the delete.
			if (MessageBoxEx.Show(message, ResLibViewerStrings.Delete,MessageBoxExButtons.YesNo , icon) ==
				MessageBoxExResult.No)
			{
				return;
			}
			// All deletions share one BeginUpdate/EndUpdate pair on the first layer's manager, and
			// EndUpdate runs even if a delete throws.
			featureLayers[0].Main.BeginUpdate();
			try
			{
				featureLayers.ForEach(l => l.FeatureTable.DeleteFeatures(l.SelectedFeatures.ToArray()));
			}
			finally
			{
				featureLayers[0].Main.EndUpdate();
			}
		}
	}
}
