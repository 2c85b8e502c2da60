/*
 * Lets the user pick several feature layers and starts editing on all of them with one call. A
 * predicate trims the layer tree shown in the selection dialog. Each picked feature layer is
 * collected, and so is every feature layer under a picked group that is not editing yet and can
 * open a session. The collected layers go to StartFeatureEditingCommand.StartEditing, which
 * handles the reloads, the working-unit prompt and the warnings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers.WrappedLayerClassifiers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapCommands
{
	public class StartMultipleFeatureEditingCommand : ButtonBaseCommand
	{
		
		public StartMultipleFeatureEditingCommand (MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
			base (_main, ResLibViewerStrings.Start_Editing_for_Multiple_Layers, ResLibViewerImages.StartMultipleEditing,
				arrangeable, _button, _menuItem, true, "BasicFeatureEditTools")
		{
			Category = ResLibViewerStrings.Feature_Editing;
		}
		
		public override void OnClick(object sender, EventArgs e)
		{
			try
			{
				// The tree lists editable feature layers, and group layers only when they hold at
				// least one editable feature layer.
				var rootNode = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(main.LayerGroup, new PredicateLayerAndGroupLayerClassifier(
					l =>
					{
						FeatureLayer fl = l as FeatureLayer;
						// A layer that is already being edited or cannot open a session is kept
						// only if it is a group with such a layer somewhere below it.
						if (fl == null || fl.Editing || ! fl.IsEditSessionPossible)
						{
							GroupLayer gl = l as GroupLayer;
							return gl != null && gl.NodeAndSubNodesRecursive.Any(sl =>
							{
								FeatureLayer subFl = sl as FeatureLayer;
								return subFl != null && ! subFl.Editing && subFl.IsEditSessionPossible;
							});
						}
						return true;
					}
				));
				
				// UniqueList drops a layer picked both directly and through its group.
				UniqueList<FeatureLayer> layers = new UniqueList<FeatureLayer>();
				// This count decides between a dialog, a direct pick or nothing; the tree above is
				// built in every case, even when no dialog follows.
				var visibleFeatureLayers = main.FeatureLayers.Where(l => ! l.Editing && l.IsEditSessionPossible).ToList();
				// With no editable layer an empty array is passed on, and StartEditing returns at
				// once.
				if (visibleFeatureLayers.Count > 0)
				{
					// A single candidate is taken without a dialog.
					if (visibleFeatureLayers.Count > 1)
					{
						// Cancelling leaves the list empty, so StartEditing gets an empty array
						// and returns at once.
						SelectFromTreeForm f = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, rootNode, SelectFromTreeMode.Selection, 1, int.MaxValue);
						if (f.ShowDialogEx() == DialogResult.OK)
						{
							foreach (object obj in f.SelectedObjects)
							{
								var featureLayer = obj as FeatureLayer;
								if (featureLayer != null)
									layers.Add(featureLayer);
								else
								{
									var groupLayer = obj as GroupLayer;
									// The same test as the tree filter is applied again, because a
									// picked group may also hold layers that are already editing
									// or cannot open a session.
									if (groupLayer != null)
										layers.AddRange(groupLayer.NodeAndSubNodesRecursive.OfType<FeatureLayer>().Where(l => ! l.Editing && l.IsEditSessionPossible));
								}
							}
						}
					}
					else
					{
						layers.Add(visibleFeatureLayers[0]);
					}
				}
				
				// StartEditing reads the manager from the first layer and handles each layer
				// separately, so one failing layer does not stop the rest.
				StartFeatureEditingCommand.StartEditing(layers.ToArray());
			}
			catch (Exception ex)
			{
				GlobalLog.LogError(ex);
			}
		}
		
	}
}
