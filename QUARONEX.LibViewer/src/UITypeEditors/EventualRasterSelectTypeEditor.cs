/*
 * Fills a single-raster property either from one file on disk or from one raster layer in the
 * viewer's layer tree. A property without a LayerSelectAttribute keeps its value. File browsing is
 * chosen when the tree holds only its root or Control is held; otherwise a single-select layer
 * dialog is shown.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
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
	public class EventualRasterSelectTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (!(context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] is LayerSelectAttribute layerSelectAttribute))
			{
				return value;
			}
			RootWrappedObjectNode root = WrappedObjectNodes.BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(layerSelectAttribute.Main.LayerGroup, layerSelectAttribute.NodeClassifier);
			// Control is checked only for non-root nodes, so with no layers the file path is taken
			// whatever the key state.
			if (root.NodeAndSubNodesRecursive.All((WrappedObjectNode n) => n == root || CurrentKeyState.IsControlPressed()))
			{
				string file = GuiHelpers.BrowseFile(FileFilterHelper.GetFileFilter("<RASTER>", false) + "|Raster (*.*)|*.*", 0, null, "RasterInput");
				if (string.IsNullOrEmpty(file))
				{
					// A null or empty path from the browser clears the property instead of keeping
					// the old raster.
					return null;
				}
				return new EventualRaster(file);
			}
			RasterLayer rasterLayer = null;
			SelectFromTreeForm formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.Single, 0, 1, rasterLayer);
			if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
			{
				EventualRaster result = null;
				if (formSelect.SelectedObject != null)
				{
					result = new EventualRaster(((RasterLayer)formSelect.SelectedObject).RasterLevels.GetFullRasterOffer());
				}
				// Confirming the layer dialog with nothing chosen returns null; cancelling it
				// falls through and keeps the old value.
				return result;
			}
			return value;
		}
	}
}
