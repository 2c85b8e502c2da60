/*
 * Lets a property grid fill a list of eventual tables by picking layers from a tree in a modal
 * dialog. The layer group and node classifier come from a LayerSelectAttribute on the edited
 * property. Each picked object is cast to FeatureLayer and wrapped in a new EventualTable built
 * from its shared usage offer.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.UITypeEditors
{
	public class EventualTableListSelectTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			// Without the attribute there is no layer tree to show, so the value comes back
			// unchanged.
			if (context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] is LayerSelectAttribute a)
			{
				RootWrappedObjectNode root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(a.Main.LayerGroup, a.NodeClassifier, null);

				var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.Multiple,
												  0, int.MaxValue, null);

				if (GuiHelpers.ShowDialogEx(form) == DialogResult.OK)
				{
					var selectedObjects = form.SelectedObjects;

					// A null selection clears the property, unlike a cancelled dialog, which keeps
					// it.
					if (selectedObjects == null)
						return null;

					// A fresh list replaces the old one rather than changing it. A selected object
					// that is not a FeatureLayer makes the cast throw.
					return selectedObjects.Select(s => {
						return new EventualTable(((FeatureLayer) s).GetSharedUsageOffer());
					}).ToList();
				}
			}

			// Reached on cancel or when the attribute is missing.
			return value;
		}
	}
}
