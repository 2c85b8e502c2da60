/*
 * Lets a property grid user tick several layers in a tree and stores their file paths as a string
 * array. The tree starts at the attribute's LayerGroup, and the dialog opens in checkable
 * multi-select mode with an empty initial selection, so the current paths are not shown as ticked.
 * Cancel keeps the old value, and a missing attribute yields null.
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
    public class MultiLayerPathSelectTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var lsa = context.PropertyDescriptor.Attributes[typeof(LayerSelectAttribute)] as LayerSelectAttribute;
            if (lsa != null)
            {
                var root = BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(lsa.Main.LayerGroup,
                    lsa.NodeClassifier, null);

                var form = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.CheckableMultiSelect, 0, int.MaxValue, Array.Empty<object>());
                if (GuiHelpers.ShowDialogEx(form) == System.Windows.Forms.DialogResult.OK)
                {
                    // The array has one slot per selected object, in the order the dialog returns
                    // them.
                    var result = new string[form.SelectedObjects.Length];

                    for (int i = 0; i < result.Length; i++)
                    {
                        var node = form.SelectedObjects[i] as DataLayer;
                        // A selection that is not a DataLayer, or has an empty path, leaves its
                        // slot null rather than shrinking the array. For three picks where the
                        // second has no path, the result is { path1, null, path3 }.
                        if (node != null && !string.IsNullOrEmpty(node.FilePath))
                            result[i] = node.FilePath;
                    }
                    return result;
                }
                return value;
            }
            return null;
        }
    }
}
