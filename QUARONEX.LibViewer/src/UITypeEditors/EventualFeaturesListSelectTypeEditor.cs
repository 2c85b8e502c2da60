/*
 * Lets the user pick several layers from the viewer's layer tree and turns each one into an
 * EventualFeatures. A check option decides whether to take only each layer's selected features.
 * The tree is built from the main layer group, filtered by the attribute's node classifier. A
 * cancelled dialog, or a property without a LayerSelectAttribute, keeps the old value.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using WrappedObjectNodes = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class EventualFeaturesListSelectTypeEditor : UITypeEditor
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
				// Multiple mode with bounds 0 and int.MaxValue lets the user confirm with no
				// layers or with any number; the option box starts unchecked.
				SelectFromTreeWithOptionForm formSelect = new SelectFromTreeWithOptionForm(ResLibViewerStrings.Select_Layer, tree, SelectFromTreeMode.Multiple, 0, int.MaxValue, ResLibViewerStrings.Selected_features_only, false);
				if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
				{
					// ToList runs the projection while the form is still at hand, so OptionChecked
					// is read for every layer; a null selection list returns null.
					return formSelect.SelectedObjects?.Cast<FeatureLayer>().Select(delegate(FeatureLayer s)
					{
						SharedUsageOffer<FeatureTable> sharedUsageOffer = s.GetSharedUsageOffer();
						IEnumerable<FeatureRow> features = (formSelect.OptionChecked ? s.SelectedFeatures : s);
						return new EventualFeatures(sharedUsageOffer, features);
					}).ToList();
				}
			}
			return value;
		}
	}
}
