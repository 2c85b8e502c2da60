/*
 * Lets a property grid user pick a layer from a tree and stores that layer's file path as a
 * string. EditValue reads the LayerSelectAttribute on the property to get the layer group and node
 * classifier, builds a wrapped tree from them, and shows it in a modal selection dialog. The edit
 * style is always modal, even for read-only properties.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Forms;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class LayerPathSelectTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // context and its PropertyDescriptor are dereferenced without checks, so this editor
            // needs a property grid context.
            var lsa = context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] as LayerSelectAttribute;
            if (lsa != null)
            {
                var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(lsa.Main.LayerGroup,
                    lsa.NodeClassifier, null);

                var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, null);
                // On OK, a DataLayer with a non-empty FilePath yields that path. Any other
                // selection, including none or a non-data layer, clears the property to an empty
                // string. Cancel keeps the old value.
                if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
                {
                    var layer = form.SelectedObject as DataLayer;
                    if (layer != null && !string.IsNullOrEmpty(layer.FilePath))
                        return layer.FilePath;

                    return string.Empty;
                }
                return value;
            }
            // Without the attribute there is no tree to show, so the property is set to an empty
            // string.
            return string.Empty;
        }
    }
}
