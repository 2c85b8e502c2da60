/*
 * Lets the user choose one raster layer from the viewer's layer tree and wraps that layer's
 * raster-levels usage offer in an EventualRasterLevels. A property without a LayerSelectAttribute,
 * or a cancelled dialog, keeps the old value.
 */
using QUARONEX.LibGo.Data.Raster;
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
	public class EventualRasterLevelsSelectTypeEditor : UITypeEditor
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
				RasterLayer rasterLayer = null;
				// Bounds 0 and 1 let the user confirm with no layer or with exactly one.
				SelectFromTreeForm formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, tree, SelectFromTreeMode.Single, 0, 1, rasterLayer);
				if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
				{
					EventualRasterLevels result = null;
					if (formSelect.SelectedObject != null)
					{
						// The chosen object is cast to RasterLayer to get its offer; confirming
						// with nothing selected returns null, which clears the property.
						result = new EventualRasterLevels(((RasterLayer)formSelect.SelectedObject).GetRasterLevelsUsageOffer());
					}
					return result;
				}
			}
			return value;
		}
	}
}
