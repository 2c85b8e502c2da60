/*
 * Fills a list-of-rasters property either from files on disk or from raster layers in the viewer's
 * layer tree. When the tree has no nodes besides its root, or Control is held, a multi-file
 * browser is shown. Otherwise a multi-select layer dialog wraps each chosen layer's full raster
 * offer in an EventualRaster.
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
	public class EventualRasterListSelectTypeEditor : UITypeEditor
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
			// All is true when every node is the root, so an empty layer tree always goes to file
			// browsing; with, say, three layers under the root, it is true only while Control is
			// pressed.
			if (root.NodeAndSubNodesRecursive.All((WrappedObjectNode n) => n == root || CurrentKeyState.IsControlPressed()))
			{
				string[] files = GuiHelpers.BrowseFiles(FileFilterHelper.GetFileFilter("<RASTER>", false) + "|Raster (*.*)|*.*", 0, null, "RasterInput");
				if (files == null)
				{
					// A cancelled browse returns null, which clears the property rather than
					// keeping the old list.
					return null;
				}
				return files.Select((string f) => new EventualRaster(f)).ToList();
			}
			RasterLayer[] RasterLayers = null;
			SelectFromTreeForm formSelect = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.Multiple, 0, int.MaxValue, RasterLayers);
			if (GuiHelpers.ShowDialogEx(formSelect) == DialogResult.OK)
			{
				// A confirmed dialog with a null selection list returns null; cancelling falls
				// through and keeps the old value.
				return formSelect.SelectedObjects?.Select((object s) => new EventualRaster(((RasterLayer)s).RasterLevels.GetFullRasterOffer())).ToList();
			}
			return value;
		}
	}
}
