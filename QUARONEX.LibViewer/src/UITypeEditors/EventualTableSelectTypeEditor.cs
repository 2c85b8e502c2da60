/*
 * Lets the user choose one feature layer from the viewer's layer tree and wraps that layer's
 * shared usage offer in an EventualTable. Without a LayerSelectAttribute, or when the dialog is
 * cancelled, the old value is returned.
 */
using QUARONEX.LibGo.Data.Feature;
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
	public class EventualTableSelectTypeEditor : UITypeEditor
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
				FeatureLayer featureLayer = null;
				// Bounds 0 and 1 let the user confirm with no layer or with exactly one.
				SelectFromTreeForm formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, tree, SelectFromTreeMode.Single, 0, 1, featureLayer);
				if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
				{
					EventualTable result = null;
					if (formSelect.SelectedObject != null)
					{
						// The chosen object is cast to FeatureLayer; confirming with nothing
						// chosen returns null, which clears the property.
						result = new EventualTable(((FeatureLayer)formSelect.SelectedObject).GetSharedUsageOffer());
					}
					return result;
				}
			}
			return value;
		}
	}
}
