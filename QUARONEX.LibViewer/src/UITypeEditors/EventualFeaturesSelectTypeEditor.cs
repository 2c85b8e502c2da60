/*
 * Lets the user pick one layer from the viewer's layer tree and wraps it as an EventualFeatures
 * built from the layer's shared usage offer. A check option chooses between the layer's selected
 * features and all its rows. Cancelling, or a property without a LayerSelectAttribute, keeps the
 * old value.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using WrappedObjectNodes = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class EventualFeaturesSelectTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] is LayerSelectAttribute layerSelectAttribute)
			{
				RootWrappedObjectNode tree = WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(layerSelectAttribute.Main.LayerGroup, layerSelectAttribute.NodeClassifier);
				SelectFromTreeWithOptionForm formSelect = new SelectFromTreeWithOptionForm(ResLibViewerStrings.Select_Layer, tree, SelectFromTreeMode.Single, 0, 1, ResLibViewerStrings.Selected_features_only, false);
				if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
				{
					// Confirming with nothing chosen, or with a layer that is not a FeatureLayer,
					// yields null and so clears the property.
					EventualFeatures result = null;
					if (formSelect.SelectedObject != null)
					{
						FeatureLayer featureLayer = formSelect.SelectedObject as FeatureLayer;
						if (featureLayer != null)
						{
							// With the option checked only SelectedFeatures is passed; otherwise
							// the layer itself serves as the full row sequence.
							result = new EventualFeatures(featureLayer.GetSharedUsageOffer(), formSelect.OptionChecked ? featureLayer.SelectedFeatures : featureLayer);
						}
					}
					return result;
				}
			}
			return value;
		}
	}
}
