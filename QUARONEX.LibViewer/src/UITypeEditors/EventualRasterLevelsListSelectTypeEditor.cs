/*
 * Lets the user pick any number of raster layers from the layer tree and wraps each layer's raster
 * levels usage offer in an EventualRasterLevels. The tree is built from the main layer group and
 * node classifier of the property's LayerSelectAttribute.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using WrappedObjectNodes = QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibViewer.UITypeEditors
{
	/// <summary>
	/// Multi-select version of EventualRasterLevelsSelectTypeEditor.
	/// </summary>
	public class EventualRasterLevelsListSelectTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Always Modal, with no read-only check, so every property using this editor gets the
		/// button.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] is LayerSelectAttribute layerSelectAttribute)
			{
				RootWrappedObjectNode tree = WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(layerSelectAttribute.Main.LayerGroup, layerSelectAttribute.NodeClassifier);
				RasterLayer[] RasterLayers = null;
				// The null RasterLayer array sets the type of object to pick without any
				// preselection.
				SelectFromTreeForm formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, tree, SelectFromTreeMode.Multiple, 0, int.MaxValue, RasterLayers);
				// Only OK replaces the value; an empty but non-null selection gives an empty list,
				// not the old value.
				if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
				{
					// Each pick is cast to RasterLayer; a null selection returns null.
					return formSelect.SelectedObjects?.Select((object s) => new EventualRasterLevels(((RasterLayer)s).GetRasterLevelsUsageOffer())).ToList();
				}
			}
			// Cancel, or a property without LayerSelectAttribute, hands back the untouched value,
			// so the grid records no change.
			return value;
		}
	}
}
