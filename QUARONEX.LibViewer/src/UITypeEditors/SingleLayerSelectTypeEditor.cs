/*
 * Lets a property grid user pick one layer, while the property stores a LayerGuid instead of the
 * layer object. The current guid is resolved to a layer through the attribute's Main object so the
 * dialog can preselect it. On OK, the chosen layer is wrapped in a new LayerGuid. Read-only
 * properties get no editor button.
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
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.UITypeEditors
{
    public class SingleLayerSelectTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context?.PropertyDescriptor?.IsReadOnly != true)
                return UITypeEditorEditStyle.Modal;
            else
                return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A value of any other type becomes null here, and null is returned when the dialog is
            // cancelled or the attribute is missing.
            var guid = value as LayerGuid;
            var lsa = context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] as LayerSelectAttribute;
            if (lsa != null)
            {
                var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(lsa.Main.LayerGroup,
                    lsa.NodeClassifier, null);

                // A null guid gives a one-element array holding null, which means no preselection.
                var sa = new object[] { guid?.GetLayer(lsa.Main) };
                var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.SingleSelect, 0, 1, sa);
                if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
                {
                    // OK with an empty selection or a non-BaseLayer object stores LayerGuid.Empty,
                    // so the property is cleared rather than left as it was.
                    var layer = form.SelectedObject as BaseLayer;
                    if (layer != null)
                        return new LayerGuid(layer);
                    else
                        return LayerGuid.Empty;
                }
            }
            return guid;
        }
    }
}
