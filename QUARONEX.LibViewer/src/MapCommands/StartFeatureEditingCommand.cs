/*
 * Starts edit sessions on one or more feature layers and warns about conditions found while doing
 * so. One pass sets aside layers whose working-unit filter has no unit chosen. It starts each
 * remaining layer that is not yet editing, reloading it first if the settings allow. It also
 * collects layers with a different spatial reference and layers under a query filter. Afterwards
 * the set-aside layers are confirmed with one question. At most one message of each warning kind
 * follows. A failure on one layer is logged and the other layers still proceed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
	public class StartFeatureEditingCommand : ButtonBaseCommand
	{
		
		public StartFeatureEditingCommand (MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base (_main, ResLibViewerStrings.StartEditing, ResLibViewerImages.StartEditing, arrangeable, _button, _menuItem, true, "BasicFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}
		
		public override void OnClick(object sender, EventArgs e)
		{
			try
			{
				// The button handles only the current edited layer, and only when it is not yet
				// editing.
				if (main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing == false)
					StartEditing(main.EditedFeatureLayer);
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}
		
		public static void StartEditing (params FeatureLayer[] layers)
		{
			if (layers.Length == 0) return;
			// The first layer's manager is used for all layers in the batch.
			MapViewerManager main = layers[0].Main;
			List<FeatureLayer> layersWithoutWUFilter = new List<FeatureLayer>();
			List<FeatureLayer> layersWithDifferentSpatRef = new List<FeatureLayer>();
			List<FeatureLayer> filteredLayers = new List<FeatureLayer>();
			// The finally makes sure EndUpdate runs. The two warning boxes are shown only after
			// updates have ended.
			main.BeginUpdate();
			try
			{
				foreach (FeatureLayer layer in layers)
				{
					try
					{
						// The ?. treats a missing CreationInfo as no filter, so such a layer is
						// started normally.
						if (layer.FeatureTable.CreationInfo?.WorkingUnitFilter != null && layer.FeatureTable.CreationInfo.WorkingUnitFilter.WorkingUnit == null)
						{
							layersWithoutWUFilter.Add (layer);
						}
						else if (! layer.Editing)
						{
							if (main.FeatureEditingSettings.ReloadBeforeStartEditingActivated && layer.AllowReloadData)
								layer.ReloadData();
							
							layer.StartEditing(true);
						}
						
						// This also checks the set-aside layers, which is why they are removed
						// from the warning lists below if they never get started.
						if (layer.ShapeType != GeometryType.None && ! main.DataLayerSpatialReference.IsEqualOrCannotTransform (layer.SpatialReference))
							layersWithDifferentSpatRef.Add (layer);
						
						if (layer.IsCurrentlyFiltered)
							filteredLayers.Add (layer);
					}
					catch (Exception ex)
					{
						GlobalLog.LogError (ex);
					}
				}
				
				// One question covers all set-aside layers. Yes starts each one that is not yet
				// editing and drops any that fail from both warning lists. No drops them all,
				// because they stay out of editing.
				if (layersWithoutWUFilter.Count > 0)
				{
					if (MessageBoxEx.Show (ResLibViewerStrings.You_have_not_selected_a_Working_Unit__Are_you_sure_you_want_to_start_editing_, ResLibViewerStrings.StartEditing, MessageBoxExButtons.YesNo, MessageBoxExIcon.Information) == MessageBoxExResult.Yes)
					{
						foreach (FeatureLayer layer in layersWithoutWUFilter)
						{
							try
							{
								if (! layer.Editing)
									layer.StartEditing(true);
							}
							catch (Exception ex)
							{
								GlobalLog.LogError (new Exception ("Could not start editing on " + layer.Name, ex));
								layersWithDifferentSpatRef.Remove (layer);
								filteredLayers.Remove (layer);
							}
						}
					}
					else
					{
						layersWithDifferentSpatRef.RemoveAll((l) => layersWithoutWUFilter.Contains(l));
						filteredLayers.RemoveAll((l) => layersWithoutWUFilter.Contains(l));
					}
				}
			}
			finally
			{
				main.EndUpdate();
			}
			
			if (layersWithDifferentSpatRef.Count > 0)
			{
				// Both warnings use message boxes that can remember a saved response, so the user
				// can stop them from appearing again.
				WinFormsMessageBox mb = WinFormsMessageBoxManager.CreateMessageBox (ResLibViewerStrings.TopologyInDifferentSpatRefWarning);
				mb.AllowSaveResponse = true;
				mb.UseSavedResponse = true;
				mb.Text = ResLibViewerStrings.TopologyInDifferentSpatRefWarning;
				mb.Icon = MessageBoxExIcon.Information;
				mb.Caption = ResLibViewerStrings.StartEditing;
				mb.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
				mb.ShowDialog();
			}
			
			if (filteredLayers.Count > 0)
			{
				WinFormsMessageBox mb = WinFormsMessageBoxManager.CreateMessageBox (ResLibViewerStrings.There_is_a_query_condition_on_this_layer__so_you_might_not_see_all_features_);
				mb.AllowSaveResponse = true;
				mb.UseSavedResponse = true;
				mb.Text = ResLibViewerStrings.There_is_a_query_condition_on_this_layer__so_you_might_not_see_all_features_;
				mb.Icon = MessageBoxExIcon.Information;
				mb.Caption = ResLibViewerStrings.StartEditing;
				mb.SaveResponseText = ResLibViewerStrings.Do_not_show_again_;
				mb.ShowDialog();
			}
		}
		
		public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
		{
			base.GetStatus(out licensed, out available, out visible, out enabled);
			enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.IsEditSessionPossible && ! main.EditedFeatureLayer.Editing;
		}
	}
}
